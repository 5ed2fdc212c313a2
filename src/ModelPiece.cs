/*
 * Represents one playing piece on a square tile grid, such as a hero, enemy, furniture or token.
 * It holds the piece's stats, the floor tiles it covers, its spells, items and feats (copied as
 * child objects from prefab lists) and its per-turn counters. SpawnModelSetup runs once: it finds
 * GameControl and calls ResetGame, which puts the piece on the tiles under it and rebuilds every
 * instance list. ResetTurn clears the turn counters and counts down durations and cooldowns.
 * Movement searches explore the grid through GetValidMoveAdjacentTiles and isTileAvailable, and
 * MoveAlongPath animates the piece and updates tile occupancy. Combat, shooting and casting checks
 * combine the turn counters with item, spell, feat and ability lookups.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Start, Update and AddWounds are virtual so that derived piece types can extend setup, per-frame
/// animation and wound handling.
/// </summary>
public class ModelPiece : MonoBehaviour {
    public string modelName;
    public string modelInternalName;
    /// <summary>
    /// Rotation about the Y axis in degrees. ResetGame reads it from the transform and
    /// ChangeFacingDirection keeps it in 0..359. GetFacingDirectionText maps 0, 90, 180 and 270 to
    /// North, East, South and West.
    /// </summary>
    public int facingDirection;
    public int movement;
    public int combatDice;
    public int defenceDice;
    public int mindPoints;
    public int shootingDice;
    public int armour;
    public int hitPoints;
    public int injuredThreshold;
    public int woundCounters;
    public int level;
    public int wardStrength;
    /// <summary>
    /// Prefab lists. ResetGame instantiates the starting spells, items and feats as children. The
    /// abilities list is never instantiated: GetAbilityOfType reads the Ability component straight
    /// off these prefabs.
    /// </summary>
    public List<GameObject> startingSpells = new List<GameObject>();
    public List<GameObject> startingItems = new List<GameObject>();
    public List<GameObject> startingFeats = new List<GameObject>();
    public List<GameObject> abilities = new List<GameObject>();
    /// <summary>
    /// Live spell instances that this piece can cast. ResetGame rebuilds them from startingSpells,
    /// and ResetTurn counts down their roundsToCooldown.
    /// </summary>
    public List<Spell> spellList;
    /// <summary>
    /// References to spells cast during the current turn. The list blocks moving, shooting and
    /// further casting, and ResetTurn clears it.
    /// </summary>
    public List<Spell> spellsCastThisTurn;
    /// <summary>
    /// Active effect instances placed on this piece by AddSpellEffect. ResetTurn destroys them when
    /// their duration expires.
    /// </summary>
    public List<Spell> spellsInEffect;
    public List<Item> currentItems;
    public List<Item> itemsInEffect;
    public List<Feat> feats;
    public List<Feat> featsInEffect;
    /// <summary>
    /// Base attacks allowed per turn. CanFight adds one while a HeroicBrew effect is active.
    /// </summary>
    public int attacksPerTurn;
    public ShootingRange shootingRange = ShootingRange.None;
    /// <summary>
    /// Any value above zero blocks movement (unless a HastePotion effect is active) and blocks
    /// spell casting. Shooting is blocked too, unless HailOfArrows allows up to three attacks.
    /// </summary>
    public int attacksThisTurn;
    public Sprite spriteImage;
    /// <summary>
    /// Grows by the number of steps in each path passed to MoveAlongPath. ResetTurn sets it back to
    /// zero.
    /// </summary>
    public int movesTakenThisTurn;
    /// <summary>
    /// Starts true so a new piece cannot move, fight, shoot or cast until its first ResetTurn.
    /// </summary>
    public bool summoningSick = true;
    public ModelPieceType modelPieceType;
    public bool winConditionIfDestroyed;
    /// <summary>
    /// Index 0 is the anchor tile that pathfinding starts from and GetTileInFront reads. For a
    /// four-tile piece MoveTopLeftTileToFirst puts the anchor first.
    /// </summary>
    public List<FloorTile> currentTiles = new List<FloorTile>(); //list because able to take up 4 at once
    public bool blocksLOS = true;
    public bool hidden;
    /// <summary>
    /// ResetGame places pieces of size 1, 2 or 4. GetValidMoveAdjacentTiles returns moves only for
    /// sizes 1 and 4, so a piece of any other size gets an empty move list.
    /// </summary>
    public int tileSize = 1;
    public GameControl gc;
    /// <summary>
    /// Id of the running rotation tween, kept so ChangeFacingDirection can cancel it before
    /// starting another.
    /// </summary>
    private int rotationTween;
    public Animator anim;
    public AudioClip audioHurt;
    public AudioClip audioSelected;
    public List<MagicSchool> magicSchools;
    /// <summary>
    /// Guard so the setup runs once, whether another script calls SpawnModelSetup first or Start
    /// does.
    /// </summary>
    private bool spawnSetup;

    public virtual void Start () {
        SpawnModelSetup();
    }

    /// <summary>
    /// Must run before the turn and move queries. ResetGame depends on gc, and ResetTurn and the
    /// checks depend on the lists created here.
    /// </summary>
    public void SpawnModelSetup() {
        if (!spawnSetup) {
            spawnSetup = true;
            // gc has to be assigned before ResetGame, which reads gc.heroShop, gc.currentMap and
            // gc.worldScale.
            gc = FindObjectOfType<GameControl>();
            spellList = new List<Spell>();
            spellsInEffect = new List<Spell>();
            currentItems = new List<Item>();
            itemsInEffect = new List<Item>();
            // spellsCastThisTurn, feats and featsInEffect are not created here, yet ResetGame
            // clears them, so they must already exist from their serialized values.
            ResetGame();
            // TriggerAction components on the same GameObject are notified only after ResetGame.
            // By then the piece sits on its tiles and holds its starting items.
            TriggerAction[] triggerActions = GetComponents<TriggerAction>();
            foreach (TriggerAction action in triggerActions) {
                action.TriggerCreateAction();
            }
        }
    }

    /// <summary>
    /// Drives the animator's "move" flag from tweens. LeanTween.isTweening(gameObject) also counts
    /// rotation tweens on this object, so turning during the Moving stage also plays the move
    /// animation.
    /// </summary>
    public virtual void Update () {
        if (anim) {
            if (gc.gameStage == GameStage.Moving && LeanTween.isTweening(gameObject)) {
                anim.SetBool("move", true);
            } else {
                anim.SetBool("move", false);
            }
        }
    }

    /// <summary>
    /// The base piece ignores wounds and always reports WoundEffects.Nothing.
    /// </summary>
    public virtual WoundEffects AddWounds(int hits) {
        return WoundEffects.Nothing;
    }

    /// <summary>
    /// Restores the piece to its starting state in this order: tile placement, then the spell list,
    /// then effects, items and feats. Old instances are destroyed before new ones are made, so
    /// repeated calls do not pile up child objects.
    /// </summary>
    public void ResetGame() {
        // eulerAngles.y lies in [0, 360), and rounding turns a float such as 89.9997 into 90, so
        // the facing text mapping matches.
        facingDirection = Mathf.RoundToInt(transform.rotation.eulerAngles.y);
        currentTiles.Clear();
        if (tileSize == 1) {
            FloorTile currentTile = FindCurrentTile();
            currentTiles.Add(currentTile);
            currentTile.occupyingModelPieces.Add(this);
        } else if (tileSize == 4) {
            // With tiles one worldScale apart and the piece centred on the corner its four tiles
            // share, each tile centre is about 0.707 × worldScale away. That is under the 0.75
            // threshold, while the next ring of tiles is about 1.58 × worldScale away.
            foreach (FloorTile tile in FindCurrentTiles4()) {
                currentTiles.Add(tile);
                tile.occupyingModelPieces.Add(this);
            } //because need to know facing direction and other knowns
            // The tiles are found in map order, so the anchor corner is moved to index 0 using the
            // facing direction read above.
            MoveTopLeftTileToFirst();
        } else if (tileSize == 2) {
            // A two-tile piece centred on the edge its tiles share is 0.5 × worldScale from both
            // tile centres. That is within 0.55, and the next tiles lie about 1.12 × worldScale
            // away.
            foreach (FloorTile tile in FindCurrentTiles2()) {
                currentTiles.Add(tile);
                tile.occupyingModelPieces.Add(this);
            } //because need to know facing direction and other knowns
        }

        //generate hero spells
        foreach (Spell spell in gc.heroShop.allHeroSpells) {
            // Every hero-shop spell from one of this piece's magic schools is added to
            // startingSpells once, so a later ResetGame does not add the same spells again.
            if (magicSchools.Contains(spell.magicSchool) && !startingSpells.Contains(spell.gameObject)) {
                startingSpells.Add(spell.gameObject);
            }
        }
        //delete leftover spells
        foreach (Spell spell in spellList) {
            // Spell instances are children of this piece, so each one is destroyed before the list
            // is emptied and rebuilt.
            Destroy(spell.gameObject);
        }
        spellList.Clear();
        //add starting spells
        foreach (GameObject spell in startingSpells) {
            // Each starting spell becomes a child instance, so cooldowns are tracked per piece
            // rather than on the shared prefab.
            GameObject spellObject = Instantiate(spell, transform);
            spellList.Add(spellObject.GetComponent<Spell>());
        }

        //clear lists
        spellsCastThisTurn.Clear();
        // Active spell effects do not survive a reset. Each instance is destroyed before the list
        // is cleared.
        foreach (Spell spell in spellsInEffect) {
            Destroy(spell.gameObject);
        }
        spellsInEffect.Clear();
        foreach (Item item in currentItems) {
            Destroy(item.gameObject);
        }
        currentItems.Clear();
        foreach (GameObject item in startingItems) {
            // AddItemToInventory also writes one game log line for each starting item.
            AddItemToInventory(item);
        }
        foreach (Item item in itemsInEffect) {
            Destroy(item.gameObject);
        }
        itemsInEffect.Clear();
        foreach (Feat feat in feats) {
            Destroy(feat.gameObject);
        }
        feats.Clear();
        foreach (GameObject feat in startingFeats) {
            // Feats are instantiated under this piece in the same way as spells, so per-piece
            // state stays off the prefab.
            GameObject featObject = Instantiate(feat, transform);
            feats.Add(featObject.GetComponent<Feat>());
        }
        foreach (Feat feat in featsInEffect) {
            Destroy(feat.gameObject);
        }
        featsInEffect.Clear();
    }

    /// <summary>
    /// On the first call it fills the map's tile list from the scene. It then returns the first
    /// tile within 0.1 × worldScale of the piece's position, or null if none is that close.
    /// </summary>
    private FloorTile FindCurrentTile() {
        if (gc.currentMap.allFloorTiles.Count == 0) {
            gc.currentMap.allFloorTiles.AddRange(FindObjectsOfType<FloorTile>());
        }
        foreach (FloorTile floorTile in gc.currentMap.allFloorTiles) {
            if (Vector3.Distance(floorTile.transform.position, transform.position) < 0.1f * gc.worldScale) {
                return floorTile;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Same lazy tile-list fill as FindCurrentTile. Collects every tile whose centre lies within
    /// 0.55 × worldScale of the piece.
    /// </summary>
    private List<FloorTile> FindCurrentTiles2() {
        if (gc.currentMap.allFloorTiles.Count == 0) {
            gc.currentMap.allFloorTiles.AddRange(FindObjectsOfType<FloorTile>());
        }
        List<FloorTile> foundTiles = new List<FloorTile>();
        foreach (FloorTile floorTile in gc.currentMap.allFloorTiles) {
            if (Vector3.Distance(floorTile.transform.position, transform.position) <= 0.55f * gc.worldScale) {
                foundTiles.Add(floorTile);
            }
        }
        return foundTiles;
    }

    /// <summary>
    /// Same lazy tile-list fill. Collects every tile whose centre lies within 0.75 × worldScale,
    /// which covers the four tiles around a shared corner.
    /// </summary>
    private List<FloorTile> FindCurrentTiles4() {
        if (gc.currentMap.allFloorTiles.Count == 0) {
            gc.currentMap.allFloorTiles.AddRange(FindObjectsOfType<FloorTile>());
        }
        List<FloorTile> foundTiles = new List<FloorTile>();
        foreach (FloorTile floorTile in gc.currentMap.allFloorTiles) {
            if (Vector3.Distance(floorTile.transform.position, transform.position) < 0.75f * gc.worldScale) {
                foundTiles.Add(floorTile);
            }
        }
        return foundTiles;
    }

    /// <summary>
    /// Averages the four tile positions to find the block centre, then picks the tile within 0.1 ×
    /// worldScale of centre + 0.5 forward + 0.5 along Cross(forward, up), all scaled by worldScale.
    /// For facing 0, forward is +Z and Cross(+Z, up) is −X, so the anchor is the tile at centre +
    /// (−0.5, 0, +0.5) × worldScale.
    /// </summary>
    private void MoveTopLeftTileToFirst() {
        if (tileSize == 4) {
            Vector3 totalPosition = Vector3.zero;
            foreach (FloorTile tile in currentTiles) {
                totalPosition += tile.transform.position;
            }
            // Dividing by 4 assumes currentTiles holds exactly the four block tiles.
            totalPosition /= 4;
            FloorTile topLeftTile = null;
            foreach (FloorTile tile in currentTiles) {
                // Rotating Vector3.forward by the facing gives the forward direction: (0,0,1) at 0
                // and (1,0,0) at 90.
                Vector3 direction = Quaternion.Euler(0, facingDirection, 0) * Vector3.forward;
                if (Vector3.Distance(tile.transform.position, totalPosition +
                    direction * 0.5f * gc.worldScale +
                    Vector3.Cross(direction, new Vector3(0, 1, 0)) * 0.5f * gc.worldScale) < 0.1f * gc.worldScale) {
                    topLeftTile = tile;
                }
            }
            // Remove followed by Insert moves the anchor to index 0 and keeps the other three in
            // order.
            currentTiles.Remove(topLeftTile);
            currentTiles.Insert(0, topLeftTile);
        }
    }

    /// <summary>
    /// Runs at the start of a new turn. It clears the turn counters and the summoning sickness,
    /// then counts down spell effect rounds, spell cooldowns and feat turns. Expired effects are
    /// gathered first and removed afterwards, because removing from a List while iterating it with
    /// foreach throws an exception.
    /// </summary>
    public void ResetTurn() {
        summoningSick = false;
        movesTakenThisTurn = 0;
        attacksThisTurn = 0;
        spellsCastThisTurn.Clear();
        List<Spell> toRemove = new List<Spell>();
        //heal model of spells that have runout
        foreach (Spell spell in spellsInEffect) {
            // roundsInEffect of 0 means permanent. A spell with 1 drops to 0 now and is removed in
            // this same pass.
            if (spell.roundsInEffect > 0) { //0 is permanent
                spell.roundsInEffect -= 1;
                if (spell.roundsInEffect == 0) {
                    toRemove.Add(spell);
                }
            }
        }
        // Each expired effect writes a log line, leaves spellsInEffect and has its child object
        // destroyed.
        foreach (Spell spell in toRemove) {
            gc.overlayMenu.AddGameLogText(spell.spellName + " effect removed from " + modelName);
            spellsInEffect.Remove(spell);
            Destroy(spell.gameObject);
        }
        //reduce cooldown on spells
        foreach (Spell spell in spellList) {
            // Cooldowns stop at zero. Without Focus, CanCastThisSpellThisTurn allows casting only
            // at zero.
            if (spell.roundsToCooldown > 0) {
                spell.roundsToCooldown -= 1;
            }
        }
        List<Feat> toRemoveFeat = new List<Feat>();
        //heal model of feats that have runout
        foreach (Feat feat in featsInEffect) {
            // Same rule as spell effects: 0 means the feat lasts, and a feat with 1 turn left
            // expires in this same pass.
            if (feat.turnsInEffect > 0) { //0 is permanent
                feat.turnsInEffect -= 1;
                if (feat.turnsInEffect == 0) {
                    toRemoveFeat.Add(feat);
                }
            }
        }
        foreach (Feat feat in toRemoveFeat) {
            gc.overlayMenu.AddGameLogText(feat.featName + " effect removed from " + modelName);
            featsInEffect.Remove(feat);
            Destroy(feat.gameObject);
        }
    }
    
    /// <summary>
    /// True only while GetRemainingMovesThisTurn is above zero, so every blocking rule applies here
    /// too.
    /// </summary>
    public bool CanMoveThisTurn() {
        return GetRemainingMovesThisTurn() > 0;
    }

    /// <summary>
    /// The path from GetShortestPathToTile excludes the starting tile, so its Count equals the
    /// steps needed. For example, 3 moves left and a 3-tile path is allowed, while a 4-tile path is
    /// refused.
    /// </summary>
    public bool CanMoveToTile(FloorTile targetTile) {
        int movesRemaining = GetRemainingMovesThisTurn();
        if (movesRemaining <= 0) return false;
        List<FloorTile> shortestPath = GetShortestPathToTile(targetTile);
        if (shortestPath != null) {
            return movesRemaining >= shortestPath.Count;
        }
        return false;
    }

    public string GetFacingDirectionText() {
        if (facingDirection == 0) return "North";
        if (facingDirection == 90) return "East";
        if (facingDirection == 180) return "South";
        if (facingDirection == 270) return "West";
        return facingDirection.ToString();
    }

    /// <summary>
    /// The stored facing is normalized, so that −90 becomes (−90 + 360) % 360 = 270 and 450 becomes
    /// (90 + 360) % 360 = 90. The tween is given the raw value. Cancelling the previous tween stops
    /// two rotations from fighting, and the tile order is recomputed for the new facing.
    /// </summary>
    public void ChangeFacingDirection(int newDirection) {
        facingDirection = (newDirection % 360 + 360) % 360;
        if (LeanTween.isTweening(rotationTween)) {
            LeanTween.cancel(rotationTween);
        }
        rotationTween = LeanTween.rotateY(gameObject, newDirection, 0.5f).setEase(LeanTweenType.easeInOutSine).id;
        MoveTopLeftTileToFirst();
    }

    /// <summary>
    /// Collects the four diagonal neighbours of every occupied tile, without duplicates. Ethereal
    /// pieces get an empty list unless noCheck is set. For multi-tile pieces it also drops the
    /// piece's own tiles and any unoccupied tile directly to the left or right (facing ±90) of an
    /// occupied tile. Those tiles touch an edge of the piece and are left to the orthogonal
    /// adjacency list.
    /// </summary>
    public List<FloorTile> GetTilesOnDiagonals(bool noCheck = false) {
        if (!noCheck) {
            if (GetAbilityOfType(AbilityType.Ethereal)) {
                return new List<FloorTile>();
            }
        }
        List<FloorTile> tilesOnDiagonals = new List<FloorTile>();
        foreach (FloorTile tile in currentTiles) {
            FloorTile tileInDirection = tile.GetTileInDirection(facingDirection + 45);
            if (tileInDirection && !tilesOnDiagonals.Contains(tileInDirection)) tilesOnDiagonals.Add(tileInDirection);
            tileInDirection = tile.GetTileInDirection(facingDirection + 315);
            if (tileInDirection && !tilesOnDiagonals.Contains(tileInDirection)) tilesOnDiagonals.Add(tileInDirection);
            tileInDirection = tile.GetTileInDirection(facingDirection + 135);
            if (tileInDirection && !tilesOnDiagonals.Contains(tileInDirection)) tilesOnDiagonals.Add(tileInDirection);
            tileInDirection = tile.GetTileInDirection(facingDirection + 225);
            if (tileInDirection && !tilesOnDiagonals.Contains(tileInDirection)) tilesOnDiagonals.Add(tileInDirection);
        }
        if (tileSize > 1) {
            foreach (FloorTile tile in currentTiles) {
                // A piece's own tiles are never diagonal targets, so every copy is removed.
                while (tilesOnDiagonals.Contains(tile)) {
                    tilesOnDiagonals.Remove(tile);
                }
                FloorTile tileLeft = tile.GetTileInDirection(facingDirection + 90);
                if (tileLeft && !currentTiles.Contains(tileLeft) && tilesOnDiagonals.Contains(tileLeft)) {
                    tilesOnDiagonals.Remove(tileLeft);
                }
                FloorTile tileRight = tile.GetTileInDirection(facingDirection + 270);
                if (tileRight && !currentTiles.Contains(tileRight) && tilesOnDiagonals.Contains(tileRight)) {
                    tilesOnDiagonals.Remove(tileRight);
                }
            }
        }
        return tilesOnDiagonals;
    }

    /// <summary>
    /// The four orthogonal neighbours of each occupied tile, relative to the facing, without
    /// duplicates. For multi-tile pieces the piece's own tiles are removed, so an open 2x2 block
    /// gets its 8 edge neighbours. Ethereal pieces get none unless noCheck is set.
    /// </summary>
    public List<FloorTile> GetTilesAdjacentNormal(bool noCheck = false) {
        if (!noCheck) {
            if (GetAbilityOfType(AbilityType.Ethereal)) {
                return new List<FloorTile>();
            }
        }
        List<FloorTile> adjacentTiles = new List<FloorTile>();
        foreach (FloorTile tile in currentTiles) {
            FloorTile tileInFront = tile.GetTileInDirection(facingDirection);
            if (tileInFront && !adjacentTiles.Contains(tileInFront)) adjacentTiles.Add(tileInFront);
            FloorTile tileRight = tile.GetTileInDirection(facingDirection + 270);
            if (tileRight && !adjacentTiles.Contains(tileRight)) adjacentTiles.Add(tileRight);
            FloorTile tileLeft = tile.GetTileInDirection(facingDirection + 90);
            if (tileLeft && !adjacentTiles.Contains(tileLeft)) adjacentTiles.Add(tileLeft);
            FloorTile tileBehind = tile.GetTileInDirection(facingDirection + 180);
            if (tileBehind && !adjacentTiles.Contains(tileBehind)) adjacentTiles.Add(tileBehind);
        }
        if (tileSize > 1) {
            foreach (FloorTile tile in currentTiles) {
                while (adjacentTiles.Contains(tile)) {
                    adjacentTiles.Remove(tile);
                }
            }
        }
        return adjacentTiles;
    }

    /// <summary>
    /// Reads the tile ahead of the anchor tile, so for a multi-tile piece the result depends on
    /// which tile is at index 0.
    /// </summary>
    public FloorTile GetTileInFront() {
        return currentTiles[0].GetTileInDirection(facingDirection);
    }

    /// <summary>
    /// Melee reach ignores Ethereal (noCheck is true). It is the orthogonal neighbours, plus the
    /// diagonals when the piece holds a spear, staff or short sword.
    /// </summary>
    public List<FloorTile> GetTilesForAttack() {
        List<FloorTile> allTiles = new List<FloorTile>();
        allTiles.AddRange(GetTilesAdjacentNormal(true));
        if (GetItemOfType(ItemType.Spear) || GetItemOfType(ItemType.Staff) || GetItemOfType(ItemType.ShortSword)) {
            allTiles.AddRange(GetTilesOnDiagonals(true));
        }
        return allTiles;
    }

    /// <summary>
    /// All eight surrounding tiles of a single-tile piece, ignoring Ethereal.
    /// </summary>
    public List<FloorTile> GetTilesSurrounding() {
        List<FloorTile> allTiles = new List<FloorTile>();
        allTiles.AddRange(GetTilesAdjacentNormal(true));
        allTiles.AddRange(GetTilesOnDiagonals(true));
        return allTiles;
    }

    /// <summary>
    /// Returns the anchor positions one step away. A single-tile piece uses the fixed directions 0,
    /// 270, 90 and 180, so grid steps do not depend on facing. A four-tile piece takes the anchor
    /// plus the tiles at facing+180, +90 and +135 from it, the same offsets MoveAlongPath uses to
    /// rebuild currentTiles. A direction is allowed only if all four shifted tiles pass
    /// isTileAvailable. Cells the piece already covers pass because isTileAvailable skips this
    /// piece.
    /// </summary>
    public List<FloorTile> GetValidMoveAdjacentTiles(FloorTile currentTile) {
        List<FloorTile> validMoveTiles = new List<FloorTile>();
        if (tileSize == 1) {
            FloorTile tileInFront = currentTile.GetTileInDirection(0);
            if (isTileAvailable(tileInFront)) validMoveTiles.Add(tileInFront);
            FloorTile tileRight = currentTile.GetTileInDirection(270);
            if (isTileAvailable(tileRight)) validMoveTiles.Add(tileRight);
            FloorTile tileLeft = currentTile.GetTileInDirection(90);
            if (isTileAvailable(tileLeft)) validMoveTiles.Add(tileLeft);
            FloorTile tileBehind = currentTile.GetTileInDirection(180);
            if (isTileAvailable(tileBehind)) validMoveTiles.Add(tileBehind);
        } else if (tileSize == 4) {
            //top left
            List<FloorTile> neededTiles = new List<FloorTile>();
            neededTiles.Add(currentTile);
            //top right
            neededTiles.Add(currentTile.GetTileInDirection(facingDirection + 180));
            //bottom left
            neededTiles.Add(currentTile.GetTileInDirection(facingDirection + 90));
            //bottom right
            neededTiles.Add(currentTile.GetTileInDirection(facingDirection + 135));
            //test north
            List<FloorTile> tilesInDirection = new List<FloorTile>();
            foreach (FloorTile neededTile in neededTiles) {
                FloorTile neededTileInDirection = neededTile.GetTileInDirection(0);
                if (isTileAvailable(neededTileInDirection)) tilesInDirection.Add(neededTileInDirection);
            }
            // A count of 4 means none of the shifted tiles was off the map or blocked. The new
            // anchor is the current anchor's neighbour in that direction.
            if (tilesInDirection.Count == 4) {
                validMoveTiles.Add(currentTile.GetTileInDirection(0));
            }
            //test west
            tilesInDirection = new List<FloorTile>();
            foreach (FloorTile neededTile in neededTiles) {
                FloorTile neededTileInDirection = neededTile.GetTileInDirection(270);
                if (isTileAvailable(neededTileInDirection)) tilesInDirection.Add(neededTileInDirection);
            }
            if (tilesInDirection.Count == 4) {
                validMoveTiles.Add(currentTile.GetTileInDirection(270));
            }
            //test east
            tilesInDirection = new List<FloorTile>();
            foreach (FloorTile neededTile in neededTiles) {
                FloorTile neededTileInDirection = neededTile.GetTileInDirection(90);
                if (isTileAvailable(neededTileInDirection)) tilesInDirection.Add(neededTileInDirection);
            }
            if (tilesInDirection.Count == 4) {
                validMoveTiles.Add(currentTile.GetTileInDirection(90));
            }
            //test south
            tilesInDirection = new List<FloorTile>();
            foreach (FloorTile neededTile in neededTiles) {
                FloorTile neededTileInDirection = neededTile.GetTileInDirection(180);
                if (isTileAvailable(neededTileInDirection)) tilesInDirection.Add(neededTileInDirection);
            }
            if (tilesInDirection.Count == 4) {
                validMoveTiles.Add(currentTile.GetTileInDirection(180));
            }
        }
        return validMoveTiles;
    }

    /// <summary>
    /// Rules in order: a missing tile is refused. Veil of Mist or Ethereal on this piece allows any
    /// tile. Furniture blocks unless this piece can walk through walls. Any other non-token piece
    /// blocks unless it is Ethereal. This piece never blocks itself. By the time the occupant loop
    /// runs this piece is known not to be Ethereal, so only the occupant's Ethereal ability matters
    /// there.
    /// </summary>
    bool isTileAvailable(FloorTile floorTile) {
        if (!floorTile) return false; //off the map
        if (IsAffectedBySpell(SpellType.VeilOfMist)) return true; //ignore everything that would block if the model was affected by veil of mist
        if (GetAbilityOfType(AbilityType.Ethereal)) return true;  //ignore everything that would block if the model was ethereal
        foreach (ModelPiece model in floorTile.occupyingModelPieces) {
            if (model.modelPieceType == ModelPieceType.furniture && !GetAbilityOfType(AbilityType.WalkThroughWalls)) return false;
            if (!model.GetAbilityOfType(AbilityType.Ethereal) && !GetAbilityOfType(AbilityType.Ethereal) &&
                model.modelPieceType != ModelPieceType.token && model != this) return false;
        }
        return true;
    }

    /// <summary>
    /// A piece loses its turn while it is caught in a trap effect, under Sleep or Tempest, or
    /// performing a search or disarm feat. Moving, fighting, shooting and casting all check this.
    /// </summary>
    public bool IsAffectedByThingsThatTakeAwayATurn() {
        if (GetItemEffectType(ItemType.Trap)) return true;
        if (IsAffectedBySpell(SpellType.Sleep) || 
            IsAffectedBySpell(SpellType.Tempest)) return true;
        if (IsAffectedByFeat(FeatType.SearchForTrapsAndDoors) ||
            IsAffectedByFeat(FeatType.SearchForTreasure) ||
            IsAffectedByFeat(FeatType.DisarmTraps)) return true;
        return false;
    }

    /// <summary>
    /// Attacking, casting or summoning sickness removes all movement unless a HastePotion effect is
    /// active. A lost turn removes it regardless. Otherwise: movement − moves taken + modifiers,
    /// never below 0. For example, movement 8, 3 taken, Platemail −4 and SwiftWind +8 gives 9.
    /// Movement 6, 4 taken, with both Platemail and the Royal Treasure Chest gives −6, which
    /// becomes 0.
    /// </summary>
    public int GetRemainingMovesThisTurn() {
        if (attacksThisTurn > 0 || summoningSick || spellsCastThisTurn.Count > 0) {
            if (!GetItemEffectType(ItemType.HastePotion)) {
                return 0;
            }
        }
        if (IsAffectedByThingsThatTakeAwayATurn()) return 0;
        int alteredMovement = 0;
        if (GetItemOfType(ItemType.RoyalTreasureChest)) alteredMovement += -4;
        if (GetItemOfType(ItemType.Platemail)) alteredMovement += -4;
        if (IsAffectedBySpell(SpellType.SwiftWind)) alteredMovement += 8;
        return Mathf.Max(movement - movesTakenThisTurn + alteredMovement,0);
    }

    /// <summary>
    /// Picks the reachable tile nearest the target by straight-line distance. Only tiles in the
    /// target's room, other than the target itself, are candidates. Returns null if none are left.
    /// </summary>
    public FloorTile GetClosestValidMoveTowardTile(FloorTile targetTile) {
        // Candidates come from every anchor tile reachable this turn, not just the path toward the
        // target.
        List<FloorTile> validMoveTiles = GetListOfValidMoveTiles();
        List<FloorTile> candidateTiles = new List<FloorTile>();
        // Filtering works on a copy, because removing entries from validMoveTiles while iterating
        // it would throw.
        candidateTiles.AddRange(validMoveTiles);
        foreach (FloorTile tile in validMoveTiles) {
            if (tile == targetTile || tile.GetRoom() != targetTile.GetRoom()) { //we are not in the same room (door/corridor are technically seperate, not doing targets on these)
                candidateTiles.Remove(tile);
            }
        }

        FloorTile closestTile = null;
        foreach (FloorTile tile in candidateTiles) {
            if (closestTile == null) {
                closestTile = tile;
            } else {
                if (Vector3.Distance(targetTile.transform.position, tile.transform.position) < 
                    Vector3.Distance(targetTile.transform.position, closestTile.transform.position)) {
                    closestTile = tile;
                }
            }
        }
        return closestTile;
    }

    /// <summary>
    /// Depth-first search from the anchor, limited by the moves remaining. The best path found
    /// includes the start tile, which is dropped so that Count equals the number of steps. Returns
    /// null when the target cannot be reached this turn.
    /// </summary>
    public List<FloorTile> GetShortestPathToTile(FloorTile targetTile) {
        int movesRemaining = GetRemainingMovesThisTurn();
        List<FloorTile> validTiles = new List<FloorTile>();
        validTiles.Add(currentTiles[0]);
        List<FloorTile> bestSolution = null;
        MakeValidMoveToward(targetTile, movesRemaining, validTiles, currentTiles[0], ref bestSolution);
        if (bestSolution != null) {
            bestSolution.RemoveAt(0);
            return bestSolution;
        }
        return null;
    }

    /// <summary>
    /// Recursive search: every branch copies the path and extends it by one valid neighbour, and a
    /// tile never appears twice in the same path. bestSolution keeps the shortest complete path
    /// found so far.
    /// </summary>
    void MakeValidMoveToward(FloorTile targetTile, int movesRemaining, List<FloorTile> tiles, FloorTile previousTile, ref List<FloorTile> bestSolution) {
        //test to end the path
        if (bestSolution != null && tiles.Count > bestSolution.Count) return;
        if (tileSize == 1) {
            // A single-tile piece succeeds when the last step reaches the target. A shorter path
            // replaces the current best.
            if (tiles[tiles.Count - 1] == targetTile) {
                if (bestSolution == null || bestSolution.Count > tiles.Count) {
                    bestSolution = tiles;
                    return;
                }
            }
        }
        // A four-tile piece succeeds when the target is any of the four cells covered with the
        // last tile as anchor. The same offsets are used as in GetValidMoveAdjacentTiles.
        if (tileSize == 4) {
            //allow standing on the target but not moving past it
            if (tiles[tiles.Count - 1] == targetTile ||
                tiles[tiles.Count - 1].GetTileInDirection(facingDirection + 90) == targetTile ||
                tiles[tiles.Count - 1].GetTileInDirection(facingDirection + 180) == targetTile ||
                tiles[tiles.Count - 1].GetTileInDirection(facingDirection + 135) == targetTile) {
                if (bestSolution == null || bestSolution.Count > tiles.Count) {
                    bestSolution = tiles;
                    return;
                }
            }
        }
        // Depth limit: each recursion spends one move, so paths never exceed the moves remaining.
        if (movesRemaining == 0) return; //ran out of moves, can't find path that makes sense
        //don't continue the loop if we are on a "stop" tile
        if (isStopTile(previousTile) && (previousTile != tiles[0] || movesRemaining < movement)) return;
        //foreach adjacent tile, if move is allowed, go one level deeper
        foreach (FloorTile adjacentTile in GetValidMoveAdjacentTiles(previousTile)) {
            if (!tiles.Contains(adjacentTile)){
                //don't go through stop tiles immediately, wastes move but allows ending on them for movement = 1 allows all spaces, is good
                if (isStopTile(adjacentTile) && isStopTile(tiles[0]) && movesRemaining == movement) continue;
                List<FloorTile> newTiles = new List<FloorTile>();
                newTiles.AddRange(tiles);
                newTiles.Add(adjacentTile);
                MakeValidMoveToward(targetTile, movesRemaining - 1, newTiles, adjacentTile, ref bestSolution);
            }
        }
    }

    /// <summary>
    /// Breadth-first flood from the anchor, one ring per remaining move. The start tile is then
    /// removed. For a single-tile piece on open floor with 2 moves, ring one adds 4 tiles and ring
    /// two adds 8, giving 12 tiles.
    /// </summary>
    public List<FloorTile> GetListOfValidMoveTiles() {
        int movesRemaining = GetRemainingMovesThisTurn();
        List<FloorTile> tiles = new List<FloorTile>();
        List<FloorTile> stopTiles = new List<FloorTile>();
        List<FloorTile> tilesToLookAt = new List<FloorTile>();
        tiles.Add(currentTiles[0]);
        tilesToLookAt.Add(currentTiles[0]);
        if (movesRemaining == movement || !isStopTile(currentTiles[0])) {
            AddValidMovesToList(movesRemaining, ref tiles, ref stopTiles, tilesToLookAt);
        }
        // The tile the piece already stands on is not offered as a move.
        tiles.RemoveAt(0);
        tiles.AddRange(stopTiles);
        return tiles;
    }

    bool isStopTile(FloorTile tile) {
        return false; //can pass through everything, who cares
    }

    /// <summary>
    /// Expands the frontier newTiles by one step. A tile is added to tiles only the first time it
    /// is reached, so tiles always holds the visited set and allNewTiles becomes the next frontier.
    /// Recursion ends once movesRemaining reaches 0.
    /// </summary>
    void AddValidMovesToList(int movesRemaining, ref List<FloorTile> tiles, ref List<FloorTile> stopTiles, List<FloorTile> newTiles) {
        if (movesRemaining == 0) return;
        List<FloorTile> allNewTiles = new List<FloorTile>();
        //foreach new tile in list, if added, add only unique new tiles to all new list. do this for each tile in new list
        foreach (FloorTile newTile in newTiles) {
            foreach (FloorTile adjacentTile in GetValidMoveAdjacentTiles(newTile)) {
                if (!tiles.Contains(adjacentTile)) {
                    if (movesRemaining == movement && isStopTile(adjacentTile) && isStopTile(tiles[0])) continue;
                    if (isStopTile(adjacentTile)) {
                        stopTiles.Add(adjacentTile);
                    }
                    if (!stopTiles.Contains(adjacentTile)){
                        tiles.Add(adjacentTile);
                        allNewTiles.Add(adjacentTile);
                    }
                }
            }
        }
        AddValidMovesToList(movesRemaining - 1, ref tiles, ref stopTiles, allNewTiles);
    }

    /// <summary>
    /// Expects a path that excludes the current tile, as GetShortestPathToTile returns. Step i
    /// tweens for 0.5 s starting at 0.5 × i, so a 3-step path starts its steps at 0, 0.5 and 1.0 s
    /// and ends at 1.5 s. Tile occupancy and movesTakenThisTurn change at once, before the
    /// animation plays.
    /// </summary>
    public void MoveAlongPath(List<FloorTile> path) {
        // The forward direction is taken once, from the facing before any turn this move causes.
        Vector3 direction = Quaternion.Euler(0, facingDirection, 0) * Vector3.forward;
        if (path.Count > 0) {
            for (int i = 0; i < path.Count; i++) {
                Vector3 vector = path[i].transform.position;
                if (tileSize == 4) {
                    // The offset is the reverse of the anchor offset in MoveTopLeftTileToFirst, so
                    // the piece's position is the centre of its 2x2 block.
                    vector += direction * -0.5f * gc.worldScale +
                    Vector3.Cross(direction, new Vector3(0, 1, 0)) * -0.5f * gc.worldScale;
                } else {
                    // A single-tile piece turns to face each step. The first step is measured from
                    // its current position, the rest from the previous path tile.
                    Vector3 vectorPrevious = transform.position;
                    if (i >= 1) vectorPrevious = path[i - 1].transform.position;
                    // LookRotation's yaw gives the step direction: a step toward +X gives 90. Only
                    // multiples of 90 cause a turn, so a diagonal step keeps the current facing.
                    int newAngle = Mathf.RoundToInt(Quaternion.LookRotation(vector - vectorPrevious).eulerAngles.y);
                    if (newAngle > 360) newAngle -= 360;
                    if (newAngle < 0) newAngle += 360;
                    if (newAngle % 90 == 0) {
                        // newAngle is declared inside the loop, so each delayed call captures its
                        // own value and runs as its step starts.
                        LeanTween.delayedCall(0.5f * i, () => {
                            if (facingDirection != newAngle) {
                                ChangeFacingDirection(newAngle);
                                gc.overlayMenu.AddGameLogText(modelName + " changed facing direction to " + GetFacingDirectionText());
                            }
                        });
                    }
                }
                LeanTween.move(gameObject, vector, 0.5f).setDelay(0.5f * i);
                //open doors and fire trigger points on this tile
                if (modelPieceType == ModelPieceType.hero) {
                    foreach (ModelPiece model in path[i].occupyingModelPieces) {
                        if (model is AutoOpeningDoor) {
                            AutoOpeningDoor door = (AutoOpeningDoor)model;
                            // A hidden door is not opened by walking over its tile.
                            if (!door.hidden) {
                                LeanTween.delayedCall(0.5f * i, () => {
                                    door.OpenAndRevealRoom();
                                });
                            }
                        }
                        if (model is TriggerPoint) {
                            LeanTween.delayedCall(0.5f * i, () => {
                                TriggerPoint triggerPoint = (TriggerPoint)model;
                                // If a trigger lists specific models, only those models fire it.
                                // An empty list lets any hero fire it.
                                if (triggerPoint.specificModelsTriggerOnly.Count > 0) {
                                    if (triggerPoint.specificModelsTriggerOnly.Contains(this)) {
                                        triggerPoint.FireTrigger();
                                    }
                                } else {
                                    triggerPoint.FireTrigger();
                                }
                                // A trigger may have set the winning state, so the win is checked
                                // right after firing.
                                if (gc.gameState == GameState.PlayerWonEndGame) {
                                    gc.PlayerWinsGame();
                                }
                                return;
                            });
                        }
                    }
                }
            }
            // A four-tile piece does not turn per step. Its final facing comes from the whole
            // displacement, snapped to the nearest 90. For example, 130 gives round(1.44)=1, which
            // is 90, and 140 gives round(1.56)=2, which is 180. 315 gives 3.5, which RoundToInt
            // rounds to the even 4, giving 360, and ChangeFacingDirection stores that as 0.
            if (tileSize == 4) {
                int index = path.Count - 1;
                Vector3 vector = path[index].transform.position;
                vector += direction * -0.5f * gc.worldScale +
                Vector3.Cross(direction, new Vector3(0, 1, 0)) * -0.5f * gc.worldScale;
                // Movement has not started yet, so the current position is the start of the whole
                // move.
                Vector3 vectorPrevious = transform.position;
                int newAngle = Mathf.RoundToInt(Quaternion.LookRotation(vector - vectorPrevious).eulerAngles.y);
                if (newAngle > 360) newAngle -= 360;
                if (newAngle < 0) newAngle += 360;
                newAngle = Mathf.RoundToInt((float)newAngle / 90);
                newAngle *= 90;
                LeanTween.delayedCall(0.5f * index, () => {
                    if (facingDirection != newAngle) {
                        ChangeFacingDirection(newAngle);
                        gc.overlayMenu.AddGameLogText(modelName + " changed facing direction to " + GetFacingDirectionText());
                    }
                });
            }
            // Occupancy is released on every old tile before the final tiles are claimed.
            foreach (FloorTile tile in currentTiles) {
                tile.occupyingModelPieces.Remove(this);
            }
            currentTiles.Clear();
            FloorTile pathLastTile = path[path.Count - 1];
            pathLastTile.occupyingModelPieces.Add(this);
            currentTiles.Add(pathLastTile);
            if (tileSize == 4) {
                // The block is rebuilt with the facing that applies now. The delayed turn has not
                // run yet, and when it does, ChangeFacingDirection reorders the anchor again.
                FloorTile secondTile = pathLastTile.GetTileInDirection(facingDirection + 90);
                secondTile.occupyingModelPieces.Add(this);
                currentTiles.Add(secondTile);
                FloorTile thirdTile = pathLastTile.GetTileInDirection(facingDirection + 180);
                thirdTile.occupyingModelPieces.Add(this);
                currentTiles.Add(thirdTile);
                FloorTile fourthTile = pathLastTile.GetTileInDirection(facingDirection + 135);
                fourthTile.occupyingModelPieces.Add(this);
                currentTiles.Add(fourthTile);
                MoveTopLeftTileToFirst();
            }
            movesTakenThisTurn += path.Count;
        }
    }

    /// <summary>
    /// Fighting is refused when the attack limit is used up (one more with HeroicBrew), the piece
    /// is summoning sick, the turn is lost, or the defender is furniture with no combat dice.
    /// Against a defender, both pieces must be of different types and the defender must not be a
    /// token. The defender must also stand on a tile in GetTilesForAttack, unless noRangeCheck is
    /// set. With no defender, only the general limits apply.
    /// </summary>
    public bool CanFight(ModelPiece defender = null, bool noRangeCheck = false) { //check for general fight, and fight vs defender
        if (attacksThisTurn >= (attacksPerTurn + ((GetItemEffectType(ItemType.HeroicBrew)) ? 1 : 0)) || summoningSick) return false;
        if (defender != null && defender.modelPieceType == ModelPieceType.furniture && defender.combatDice == 0) return false;
        if (IsAffectedByThingsThatTakeAwayATurn()) return false;
        if (defender != null) {
            if (modelPieceType != defender.modelPieceType && defender.modelPieceType != ModelPieceType.token) {
                if (noRangeCheck) return true;
                foreach (FloorTile tile in defender.currentTiles) {
                    if (GetTilesForAttack().Contains(tile)) return true;
                }
                return false;
            } else return false;
        }
        return true;
    }

    /// <summary>
    /// Larger pieces need unspent base movement to turn. This uses the raw movement stat, not
    /// GetRemainingMovesThisTurn.
    /// </summary>
    public bool CanRotate() {
        if (tileSize == 1) return true; //1 size models can always rotate
        return movement - movesTakenThisTurn > 0; //bigger models can rotate if they have remaining moves
    }

    /// <summary>
    /// Wraps at 360, so facing 270 turns to 0.
    /// </summary>
    public void RotateRight() {
        int newDirection = facingDirection + 90;
        if (newDirection >= 360) newDirection -= 360;
        ChangeFacingDirection(newDirection);
    }

    /// <summary>
    /// Wraps below 0, so facing 0 turns to 270.
    /// </summary>
    public void RotateLeft() {
        int newDirection = facingDirection - 90;
        if (newDirection < 0) newDirection += 360;
        ChangeFacingDirection(newDirection);
    }

    /// <summary>
    /// Door furniture and chests cannot be targeted. A crossbow cannot fire at an orthogonally
    /// adjacent target unless the piece also holds a spear or hand axe. The target is in range when
    /// any of its tiles is in GetTilesInShootingRange.
    /// </summary>
    public bool CanShoot(ModelPiece targetModel) {
        if ((targetModel.modelPieceType == ModelPieceType.furniture && targetModel.GetComponent<AutoOpeningDoor>()) || (targetModel.GetComponent<Chest>())) return false;
        if (!CanShootThisTurn()) return false;
        if ((!GetItemOfType(ItemType.Spear) && !GetItemOfType(ItemType.HandAxe)) && GetItemOfType(ItemType.Crossbow) && targetModel.StandingOnListOfTiles(GetTilesAdjacentNormal())) return false; //can't shoot at people adjacent with crossbow
        foreach (FloorTile tile in currentTiles) {
            if (GetLineOfSightToTile(tile) == ShootingLOSType.Blocked) return false;
        }
        foreach (FloorTile tile in targetModel.currentTiles) {
            if (GetTilesInShootingRange().Contains(tile)) return true;
        }
        return false;
    }

    /// <summary>
    /// Without HailOfArrows a shot is allowed only before any attack this turn; with it, up to
    /// three attacks. The piece also needs a crossbow, spear or hand axe that its class may use, a
    /// shooting range, no spell cast this turn and no lost turn.
    /// </summary>
    public bool CanShootThisTurn() {
        if (attacksThisTurn > 0 && !IsAffectedByFeat(FeatType.HailOfArrows)) return false;
        if (attacksThisTurn >= 3 && IsAffectedByFeat(FeatType.HailOfArrows)) return false;
        Item spearItem = GetItemOfType(ItemType.Spear);
        if (spearItem && !spearItem.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
            spearItem = null;
        }
        Item handAxeItem = GetItemOfType(ItemType.HandAxe);
        if (handAxeItem && !handAxeItem.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
            handAxeItem = null;
        }
        Item crossbowItem = GetItemOfType(ItemType.Crossbow);
        if (crossbowItem && !crossbowItem.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
            crossbowItem = null;
        }
        if (!crossbowItem && (!spearItem) && (!handAxeItem)) return false;
        if (summoningSick) return false;
        if (shootingRange == ShootingRange.None) return false;
        if (spellsCastThisTurn.Count > 0) return false;
        if (IsAffectedByThingsThatTakeAwayATurn()) return false;
        return true;
    }

    /// <summary>
    /// Casts one RaycastAll from the piece to the target tile's centre. A hit floor tile is checked
    /// for pieces on it, ignoring this piece and any piece on the target tile. A hero or enemy
    /// blocks, and so does furniture with blocksLOS. Other furniture only marks the shot as passing
    /// furniture. Any wall hit blocks. Furniture is returned only when nothing blocked.
    /// </summary>
    public ShootingLOSType GetLineOfSightToTile(FloorTile targetTile) {
        bool hasHitFurniture = false;
        foreach (RaycastHit hit in Physics.RaycastAll(transform.position, targetTile.transform.position - transform.position, Vector3.Distance(transform.position, targetTile.transform.position))) {
            if (hit.collider.gameObject.GetComponent<FloorTile>() != null) {
                FloorTile floorTile = hit.collider.gameObject.GetComponent<FloorTile>();
                foreach (ModelPiece model in floorTile.occupyingModelPieces) {
                    if (model != this && !model.currentTiles.Contains(targetTile)) {
                        if (model.modelPieceType == ModelPieceType.hero || model.modelPieceType == ModelPieceType.enemy) {
                            Debug.Log("LOS Hit model " + model.modelName + " when aiming at tile " + targetTile.name);
                            return ShootingLOSType.Blocked;
                        } else if (model.modelPieceType == ModelPieceType.furniture) {
                            if (model.blocksLOS) {
                                Debug.Log("LOS Hit blocking furniture " + model.modelName + " when aiming at tile " + targetTile.name);
                                return ShootingLOSType.Blocked;
                            } else {
                                Debug.Log("LOS Hit non blocking furniture " + model.modelName + " when aiming at tile " + targetTile.name);
                                hasHitFurniture = true;
                            }
                        }
                    } 
                }
            }
            if (hit.collider.gameObject.GetComponent<Wall>() != null) {
                Debug.Log("LOS Hit wall at local pos: " + hit.collider.transform.localPosition + " when aiming at tile " + targetTile.name);
                return ShootingLOSType.Blocked;
            }
        }
        if (hasHitFurniture) return ShootingLOSType.Furniture;
        return ShootingLOSType.Clear;
    }

    /// <summary>
    /// Turns the animator object toward the enemy over 0.2 s, then after 0.7 s eases its local
    /// rotation back to zero.
    /// </summary>
    public void AnimateFight(GameObject enemy) {
        if (anim) {
            anim.SetTrigger("attack");
            Quaternion localrotation = Quaternion.Euler(Vector3.zero);
            Quaternion lookRotation = Quaternion.LookRotation(enemy.transform.position - transform.position);
            LeanTween.rotate(anim.gameObject, lookRotation.eulerAngles, 0.2f).setEase(LeanTweenType.easeInOutSine);
            LeanTween.rotateLocal (anim.gameObject, localrotation.eulerAngles, 0.2f).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);
        }
    }

    public void AnimateUseItem() {
        if (anim) {
            anim.SetTrigger("item");
        }
    }

    public void AnimateActivateFeat() {
        if (anim) {
            anim.SetTrigger("feat");
        }
    }

    public void AnimateCastSpell() {
        if (anim) {
            anim.SetTrigger("spell");
        }
    }

    public void AnimateDeath() {
        if (anim) {
            anim.SetTrigger("death");
        }
    }

    /// <summary>
    /// Unlike AnimateFight, it restores the animator's saved local rotation instead of zero.
    /// </summary>
    public void AnimatePain(GameObject enemy) {
        if (anim) {
            anim.SetTrigger("pain");
            Quaternion remember = anim.transform.localRotation;
            Quaternion lookRotation = Quaternion.LookRotation(enemy.transform.position - transform.position);
            LeanTween.rotate(anim.gameObject, lookRotation.eulerAngles, 0.2f).setEase(LeanTweenType.easeInOutSine);
            LeanTween.rotateLocal(anim.gameObject, remember.eulerAngles, 0.2f).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);
        }
    }

    public void AnimateDodge(GameObject enemy) {
        if (anim) {
            anim.SetTrigger("dodge");
            Quaternion remember = anim.transform.localRotation;
            Quaternion lookRotation = Quaternion.LookRotation(enemy.transform.position - transform.position);
            LeanTween.rotate(anim.gameObject, lookRotation.eulerAngles, 0.2f).setEase(LeanTweenType.easeInOutSine);
            LeanTween.rotateLocal(anim.gameObject, remember.eulerAngles, 0.2f).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);
        }
    }

    /// <summary>
    /// Notifies TriggerAction components, frees the occupied tiles and sets the win state if this
    /// piece was the objective. The GameObject is destroyed after delay, but this component is
    /// removed at once, so its visuals can linger while other code no longer finds the component.
    /// </summary>
    public void RemovePiece(float delay = 0) {
        TriggerAction[] triggerActions = GetComponents<TriggerAction>();
        foreach (TriggerAction action in triggerActions) {
            action.TriggerRemoveAction();
        }
        foreach (FloorTile tile in currentTiles) {
            tile.occupyingModelPieces.Remove(this);
        }
        if (winConditionIfDestroyed) {
            // MoveAlongPath checks for this state after firing triggers and then calls
            // PlayerWinsGame.
            FindObjectOfType<GameControl>().gameState = GameState.PlayerWonEndGame;
            FindObjectOfType<GameControl>().overlayMenu.DrawPrompt(modelName + " destroyed. Tap to dismiss.");
        }
        Destroy(gameObject, delay);
        DestroyImmediate(this);
    }

    public bool StandingOnListOfTiles(List<FloorTile> tiles) {
        foreach (FloorTile tile in currentTiles) {
            if (tiles.Contains(tile)) return true;
        }
        return false;
    }

    /// <summary>
    /// Counts the majors and minors already cast this turn. Without Focus: a major needs no major
    /// cast yet, fewer minors than the minor limit, and a cooldown of 0. A minor needs no major
    /// cast and fewer than limit+1 minors (limit+2 with Magister). With the default limit of 1,
    /// that allows two minors, or one major with no minor cast first. With Focus, cooldowns are
    /// ignored, a spell cannot repeat in the turn, and up to three majors are allowed.
    /// </summary>
    public bool CanCastThisSpellThisTurn(Spell spell) {
        if (IsAffectedByThingsThatTakeAwayATurn()) return false;
        if (spellList.Count == 0 || summoningSick || attacksThisTurn > 0) return false;
        int majorsCast = 0;
        int minorsCast = 0;
        foreach (Spell castSpell in spellsCastThisTurn) {
            if (castSpell.majorSpell) majorsCast += 1;
            else minorsCast += 1;
        }
        int maxMinorSpellCastsThisTurn = 1;
        // The Runed Staff of Silibar raises the minor limit by one, which loosens both the major
        // and minor checks below.
        if (GetItemOfType(ItemType.RunedStaffOfSilibar)) maxMinorSpellCastsThisTurn += 1;
        if (IsAffectedByFeat(FeatType.Focus)) {
            if (spellsCastThisTurn.Contains(spell)) return false;
            if (spell.majorSpell) {
                if (majorsCast >= 3 || minorsCast >= maxMinorSpellCastsThisTurn) return false;
            }
        } else {
            if (spell.majorSpell) {
                if (majorsCast >= 1 || minorsCast >= maxMinorSpellCastsThisTurn) return false;
            }
            if (spell.roundsToCooldown != 0) return false;
        }
        if (!spell.majorSpell) {
            // Any major already cast blocks further minors, whether or not Focus is active.
            if (majorsCast >= 1 || minorsCast >= maxMinorSpellCastsThisTurn + 1 + (GetAbilityOfType(AbilityType.Magister) == null ? 0 : 1)) return false;
        }
        return true;
    }

    /// <summary>
    /// Scans every active map tile and keeps those within range × worldScale of the piece that are
    /// not Blocked for line of sight. For example, shortRange 3 at worldScale 2 reaches 6 units.
    /// </summary>
    public List<FloorTile> GetTilesInShootingRange() {
        List<FloorTile> tilesInRange = new List<FloorTile>();
        foreach (FloorTile tile in gc.currentMap.allFloorTiles) {
            if (tile.gameObject.activeInHierarchy) {
                float range = 0;
                if (shootingRange == ShootingRange.Long) range = gc.longRange;
                if (shootingRange == ShootingRange.Short) range = gc.shortRange;
                if (Vector3.Distance(transform.position, tile.transform.position) <= range * gc.worldScale) {
                    if (GetLineOfSightToTile(tile) != ShootingLOSType.Blocked) {
                        tilesInRange.Add(tile);
                    }
                }
            }
        }
        return tilesInRange;
    }

    public List<FloorTile> GetTilesInCastingRange(Spell spell) {
        // Returns the piece's own currentTiles list, not a copy, so callers must not change it.
        if (spell.spellRange == SpellRange.Caster) return currentTiles;
        // Uses the Ethereal check, so an Ethereal caster gets no adjacent targets for this range.
        if (spell.spellRange == SpellRange.Adjacent) return GetTilesAdjacentNormal();
        List<FloorTile> tilesInRange = new List<FloorTile>();
        foreach (FloorTile tile in gc.currentMap.allFloorTiles) {
            if (tile.gameObject.activeInHierarchy && spell.CanCastOnTile(tile)) {
                tilesInRange.Add(tile);
            }
        }
        return tilesInRange;
    }

    /// <summary>
    /// Copies the spell as a child of this piece and records who cast it. ResetTurn counts down and
    /// removes the copy.
    /// </summary>
    public Spell AddSpellEffect(Spell spell, ModelPiece ownerModel) {
        GameObject newspell = Instantiate(spell.gameObject, transform);
        Spell newSpellEffect = newspell.GetComponent<Spell>();
        newSpellEffect.spellEffectOwnerModel = ownerModel; //who cast it / who is in charge of this effect
        spellsInEffect.Add(newSpellEffect);
        return newSpellEffect;
    }

    public bool IsAffectedBySpell(SpellType spellType) {
        foreach (Spell spellEffect in spellsInEffect) {
            if (spellEffect.spellType == spellType) return true;
        }
        return false;
    }

    public int GetItemCountOfType(ItemType itemType) {
        int count = 0;
        foreach (Item item in currentItems) {
            if (item.itemType == itemType) count += 1;
        }
        return count;
    }

    /// <summary>
    /// During Setup the instances may not exist yet, so the starting item prefabs are searched
    /// first and the prefab's component is returned. The first match wins.
    /// </summary>
    public Item GetItemOfType(ItemType itemType) {
        if (!gc) gc = FindObjectOfType<GameControl>();
        if (gc.gameState == GameState.Setup) {
            foreach (GameObject item in startingItems) {
                if (item.GetComponent<Item>().itemType == itemType) return item.GetComponent<Item>();
            }
        }
        foreach (Item item in currentItems) {
            if (item.itemType == itemType) return item;
        }
        return null;
    }

    public Item GetItemEffectType(ItemType itemType) {
        foreach (Item itemEffect in itemsInEffect) {
            if (itemEffect.itemType == itemType) return itemEffect;
        }
        return null;
    }

    public void RemoveItemEffect(Item itemEffect) {
        gc.overlayMenu.AddGameLogText(itemEffect.itemName + " effect removed from " + modelName);
        itemsInEffect.Remove(itemEffect);
        Destroy(itemEffect.gameObject);
    }

    public void RemoveItem(Item item) {
        gc.overlayMenu.AddGameLogText(item.itemName + " item removed from " + modelName);
        currentItems.Remove(item);
        Destroy(item.gameObject);
    }

    /// <summary>
    /// Returns the new child instance, which is what RemoveItem later expects.
    /// </summary>
    public Item AddItemToInventory(GameObject itemPrefab) {
        GameObject itemObject = Instantiate(itemPrefab, transform);
        Item item = itemObject.GetComponent<Item>();
        currentItems.Add(item);
        gc.overlayMenu.AddGameLogText(item.itemName + " item added to inventory of " + modelName);
        return item;
    }

    public Feat GetFeatOfType(FeatType featType) {
        foreach (Feat feat in feats) {
            if (feat.featType == featType) {
                return feat;
            }
        }
        return null;
    }

    public void AddFeatEffect(Feat feat) {
        gc.overlayMenu.AddGameLogText(modelName + " performed " + feat.featName);
        GameObject newfeat = Instantiate(feat.gameObject, transform);
        featsInEffect.Add(newfeat.GetComponent<Feat>());
    }

    public bool IsAffectedByFeat(FeatType featType) {
        foreach (Feat feat in featsInEffect) {
            if (feat.featType == featType) return true;
        }
        return false;
    }

    /// <summary>
    /// The +1 applies only when this piece wears Spidersilk Armour and its own shootingDice is
    /// above zero. The log line is written only when duringFight is set.
    /// </summary>
    public int GetModifiedArmour(bool duringFight = false) {
        int retval = armour;
        //spider silk armour gives +1 against shooting attacks
        Item spiderItem = GetItemOfType(ItemType.SpidersilkArmour);
        if (spiderItem && shootingDice > 0) {
            retval += 1;
            if (duringFight) {
                gc.overlayMenu.AddGameLogText(modelName + " is wearing " + spiderItem.itemName + ": +1 Armour");
            }
        }
        return retval;
    }

    /// <summary>
    /// Returns the component on the ability prefab. Callers use the result as a yes/no test, with
    /// null meaning the piece lacks the ability.
    /// </summary>
    public Ability GetAbilityOfType(AbilityType typeOfAbility) {
        foreach (GameObject ability in abilities) {
            if (ability.GetComponent<Ability>().abilityType == typeOfAbility) return ability.GetComponent<Ability>();
        }
        return null;
    }

    public Spell GetSpellEffect(SpellType typeOfSpell) {
        foreach (Spell spellEffect in spellsInEffect) {
            if (spellEffect.spellType == typeOfSpell) return spellEffect;
        }
        return null;
    }

    public void RemoveSpellEffect(Spell spellEffect) {
        gc.overlayMenu.AddGameLogText(spellEffect.spellName + " effect removed from " + modelName);
        spellsInEffect.Remove(spellEffect);
        Destroy(spellEffect.gameObject);
    }

    public bool IsWaitingOrder() {
        return gc.heroes[gc.currentHero] == this && gc.gameState == GameState.HeroTurn && gc.gameStage == GameStage.WaitingOrder;
    }

    /// <summary>
    /// Looks for weapons in a fixed order (battle axe, broad sword, crossbow, short sword, spear,
    /// staff, hand axe) and uses the first one this piece's class may use. That weapon's combatDice
    /// replaces the base value. Courage and Potion of Strength add 2 each, but only when a weapon
    /// is used. For example, base 3 with a usable 4-dice broad sword and Courage gives 6, and the
    /// same piece without a weapon gives 3.
    /// </summary>
    public int GetHighestCombatDice() {
        //highest
        Item item = null;
        if (!item) {
            item = GetItemOfType(ItemType.BattleAxe);
            if (item && !item.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                item = null;
            }
        }
        if (!item) {
            item = GetItemOfType(ItemType.BroadSword);
            if (item && !item.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                item = null;
            }
        }
        if (!item) {
            item = GetItemOfType(ItemType.Crossbow);
            if (item && !item.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                item = null;
            }
        }
        if (!item) {
            item = GetItemOfType(ItemType.ShortSword);
            if (item && !item.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                item = null;
            }
        }
        if (!item) {
            item = GetItemOfType(ItemType.Spear);
            if (item && !item.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                item = null;
            }
        }
        if (!item) {
            item = GetItemOfType(ItemType.Staff);
            if (item && !item.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                item = null;
            }
        }
        if (!item) {
            item = GetItemOfType(ItemType.HandAxe);
            if (item && !item.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
                item = null;
            }
        }
        int modifier = 0;
        if (IsAffectedBySpell(SpellType.Courage)) modifier += 2;
        if (GetItemEffectType(ItemType.PotionOfStrength)) modifier += 2;
        if (item) return item.combatDice + modifier;
        return combatDice;
    }

    public int GetHighestDefenceDice() {
        //highest
        int defenceAmount = defenceDice;
        // Platemail takes precedence. If it is missing or unusable, chain mail is tried next.
        Item item = GetItemOfType(ItemType.Platemail);
        if (item && !item.CanBeUsedAsWeaponOrArmorByClassOfHero()) {
            item = null;
        }
        if (!item) {
            item = GetItemOfType(ItemType.ChainMail);
        }
        // Usable body armour replaces the base defence with the item's combatDice, which this code
        // uses as its defence value.
        if (item && item.CanBeUsedAsWeaponOrArmorByClassOfHero()) defenceAmount = item.combatDice;
        Item shield = GetItemOfType(ItemType.Shield);
        // Shield, helmet, bracers and cloak each add their combatDice when usable. Rock Skin and
        // Potion of Resilience add 2 each. For example, base 2 with chain mail 3, a shield of 1
        // and Rock Skin gives 3 + 1 + 2 = 6.
        if (shield && shield.CanBeUsedAsWeaponOrArmorByClassOfHero()) defenceAmount += shield.combatDice;
        Item helmet = GetItemOfType(ItemType.Helmet);
        if (helmet && helmet.CanBeUsedAsWeaponOrArmorByClassOfHero()) defenceAmount += helmet.combatDice;
        Item bracers = GetItemOfType(ItemType.Bracers);
        if (bracers && bracers.CanBeUsedAsWeaponOrArmorByClassOfHero()) defenceAmount += bracers.combatDice;
        Item cloak = GetItemOfType(ItemType.CloakOfProtection);
        if (cloak && cloak.CanBeUsedAsWeaponOrArmorByClassOfHero()) defenceAmount += cloak.combatDice;
        if (IsAffectedBySpell(SpellType.RockSkin)) defenceAmount += 2;
        if (GetItemEffectType(ItemType.PotionOfResilience)) defenceAmount += 2;
        return defenceAmount;
    }
}
