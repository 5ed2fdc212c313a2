/*
 * Runs the overlord's turn by drawing command cards and turning each command into one minion
 * action. StartOverlordsTurn flips a first card whose command budget is the map's commands per
 * turn, then a second card that uses its own count, after which GameControl ends the turn. Each
 * command ranks the active heroes against the card's threat types and tries, hero by hero, spells,
 * shooting, fighting, turning, moving or raising the dead. A raise, or a move that ends without a
 * fight, calls IssueOverlordCommand again after a tween delay; a failed command moves on at once.
 * State is shared with GameControl through its selected piece, game stage and current spell.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class InvisibleOverlord : MonoBehaviour
{
    public OCCard[] oCCards;
    /// <summary>
    /// Full set of command cards; the draw pile is refilled from it whenever the pile runs out.
    /// </summary>
    public IOCard[] iOCards;

    /// <summary>
    /// Draw pile of IOCard components stored as UnityEngine.Object and cast back to IOCard when
    /// read; index 0 is the top card.
    /// </summary>
    public List<UnityEngine.Object> overlordCommandDeck = new List<UnityEngine.Object>();
    /// <summary>
    /// Heroes ranked for the current command, highest threat score first; rebuilt on every
    /// CommandAMinion call.
    /// </summary>
    public List<Hero> threats = new List<Hero>();

    /// <summary>
    /// Panel that shows the flipped card's fields; hidden on Start and again when the card
    /// resolves.
    /// </summary>
    public GameObject iOCardUI;
    /// <summary>
    /// The card being resolved; its threats and order drive every command until the next flip.
    /// </summary>
    public UnityEngine.Object currentCard;
    public GameControl gc;
    /// <summary>
    /// Commands left on the current card; IssueOverlordCommand spends one per attempt, whether or
    /// not the attempt starts an action.
    /// </summary>
    public int remainingCommandsThisCard = 0;
    /// <summary>
    /// True while the first card of the turn resolves; that card takes its budget from the map, and
    /// finishing it flips a second card instead of ending the turn.
    /// </summary>
    bool resolvingFirstIOCard = false;

    public AudioClip audioSummon;
    /// <summary>
    /// Minion moved by MoveMinionAlongPathTowardsHero; kept in a field so the delayed callback
    /// there can read it.
    /// </summary>
    public EnemyMinion currentMinion;
    public GameObject summonEffectPrefab;

    void Start()
    {
        iOCardUI.SetActive(false);
    }

    void Update()
    {

    }

    /// <summary>
    /// Rebuilds the draw pile from iOCards and shuffles it in place with a Fisher–Yates pass.
    /// Random.Range with int arguments excludes the maximum, so slot i swaps with an index from i
    /// to Count-1. For three cards, i=0 picks from 0..2, i=1 picks from 1..2, and i=2 swaps with
    /// itself.
    /// </summary>
    void ShuffleCards() {
        overlordCommandDeck.Clear();
        overlordCommandDeck.AddRange(iOCards);
        for (int i = 0; i < overlordCommandDeck.Count; i++) {
            UnityEngine.Object temp = overlordCommandDeck[i];
            int randomIndex = UnityEngine.Random.Range(i, overlordCommandDeck.Count);
            overlordCommandDeck[i] = overlordCommandDeck[randomIndex];
            overlordCommandDeck[randomIndex] = temp;
        }
        Debug.Log("cards shuffled: " + overlordCommandDeck.Count);
    }

    /// <summary>
    /// Entry point for the overlord's turn. The budget set here from the map is set again in
    /// ResolveIOCard before any command runs.
    /// </summary>
    public void StartOverlordsTurn() {

        remainingCommandsThisCard = gc.currentMap.commandsPerTurn;
        resolvingFirstIOCard = true;
        FlipInvisibleOverlordCard();
    }

    /// <summary>
    /// Draws the top card, reshuffling the full set first when the pile is empty, so a drawn card
    /// stays out of the pile until the next reshuffle. Writes the card's fields into child Text
    /// objects of iOCardUI, found by name on each flip, then resolves the card after a 0.1 second
    /// tween delay.
    /// </summary>
    void FlipInvisibleOverlordCard()
    {
        // IO DECK
        // setup card
        if (overlordCommandDeck.Count == 0) {
            ShuffleCards();
        }
        currentCard = overlordCommandDeck[0];
        overlordCommandDeck.RemoveAt(0);
        Debug.Log("flipped card with commands: " + ((IOCard)currentCard).numberOfCommands);

        iOCardUI.transform.Find("NumberText").GetComponent<UnityEngine.UI.Text>().text = ((IOCard)currentCard).numberOfCommands.ToString();
        string allThreats = string.Empty;
        foreach (ThreatType s in ((IOCard)currentCard).threats)
        {
            if (allThreats != string.Empty)
            {
                allThreats += ", ";
            }

            allThreats += s.ToString();
        }
        iOCardUI.transform.Find("ThreatText").GetComponent<UnityEngine.UI.Text>().text = allThreats;

        // Inserts a space before every capital letter except the first character, so an order
        // named GangUp shows as Gang Up.
        Regex regexsp = new Regex("(?!^)(?=[A-Z])");
        iOCardUI.transform.Find("OrderText").GetComponent<UnityEngine.UI.Text>().text = regexsp.Replace(((IOCard)currentCard).orderType.ToString(), " ");
        iOCardUI.transform.Find("InterruptText").GetComponent<UnityEngine.UI.Text>().text = ( ( IOCard ) currentCard ).interruptHeroTurn ? "Yes" : "No" ;
        LeanTween.delayedCall(0.1f, () =>
        {
            ResolveIOCard();
        });
    }

    /// <summary>
    /// Sets the command budget for the card and starts issuing commands. The first card of a turn
    /// gets the map's commandsPerTurn, and later cards get their own numberOfCommands. With
    /// commandsPerTurn 2 and a second card showing 3, the turn makes up to 5 command attempts.
    /// </summary>
    void ResolveIOCard()
    {
        iOCardUI.SetActive(false);

        remainingCommandsThisCard = gc.currentMap.commandsPerTurn;
        if (!resolvingFirstIOCard)
        {
            remainingCommandsThisCard = ( ( IOCard ) currentCard ).numberOfCommands;
        }
        Debug.Log("Remaining commands for this card: " + remainingCommandsThisCard);
        IssueOverlordCommand();
    }

    /// <summary>
    /// Issues one command and decides what follows. Each call with budget left tries one command
    /// and spends one unit even if the attempt fails. A success returns at once and leaves the
    /// started action to carry the card on; a failure recurses straight on. Once the budget is 0
    /// and this call started nothing, the first card flips the second and the second ends the turn.
    /// With a budget of 2 and two successes, the calls leave 1, then 0, and the third call finds 0
    /// and finishes the card.
    /// </summary>
    public void IssueOverlordCommand()
    {
        gc.selectedModelPiece = null;

        bool successfullyCommanded = false;
        if (remainingCommandsThisCard > 0) {
            successfullyCommanded = CommandAMinion();
            remainingCommandsThisCard--;
        }

        if (remainingCommandsThisCard == 0 && !successfullyCommanded) {
            // finished issuing commands
            if (resolvingFirstIOCard)
            {
                Debug.Log("finished resolving first card");
                resolvingFirstIOCard = false;
                // The second card goes through the same 0.1 second flip and gets its own command
                // count.
                FlipInvisibleOverlordCard();
            }
            else
            {
                gc.EndOverlordTurn();
            }

        } else if ( !successfullyCommanded ) {
            IssueOverlordCommand();
        }
    }

    /// <summary>
    /// Raises an undead minion on a pile of bones and returns whether it did. Preferred piles have
    /// no hero on or beside them and no minion on them. If none qualify, any pile with no hero or
    /// minion on it is used. A random pile is chosen, then a random type from raiseDeadLimits that
    /// is still free.
    /// </summary>
    bool RaiseSomeDead()
    {
        if (FindObjectsOfType<PileOfBonesToken>().Length > 0)
        {
            List<PileOfBonesToken> validPileOfBonesList = new List<PileOfBonesToken>();
            validPileOfBonesList.AddRange(FindObjectsOfType<PileOfBonesToken>());
            foreach (PileOfBonesToken p in FindObjectsOfType<PileOfBonesToken>())
            {
                foreach (Hero h in FindObjectsOfType<Hero>())
                {
                    // A hero blocks a pile that is on its tile or on a tile adjacent to it; only
                    // the first tile of each piece is compared.
                    if (h.GetTilesAdjacentNormal().Contains(p.currentTiles[0]) || h.currentTiles[0] == p.currentTiles[0])
                    {
                        validPileOfBonesList.Remove(p);
                    }
                }
                foreach (EnemyMinion e in FindObjectsOfType<EnemyMinion>())
                {
                    if (e.currentTiles[0] == p.currentTiles[0])
                    {
                        validPileOfBonesList.Remove(p);
                    }
                }
            }
            // The list is empty here, so refilling it from all piles cannot add duplicates.
            if (validPileOfBonesList.Count == 0)
            {
                // fall back to any pile that is not occupied
                validPileOfBonesList.AddRange(FindObjectsOfType<PileOfBonesToken>());
                foreach (PileOfBonesToken p in FindObjectsOfType<PileOfBonesToken>())
                {
                    foreach (Hero h in FindObjectsOfType<Hero>())
                    {
                        if (h.currentTiles[0] == p.currentTiles[0])
                        {
                            validPileOfBonesList.Remove(p);
                        }
                    }
                    foreach (EnemyMinion e in FindObjectsOfType<EnemyMinion>())
                    {
                        if (e.currentTiles[0] == p.currentTiles[0])
                        {
                            validPileOfBonesList.Remove(p);
                        }
                    }
                }
            }
            if (validPileOfBonesList.Count > 0)
            {
                // raise a random one that is missing
                int randomPile = UnityEngine.Random.Range(0, validPileOfBonesList.Count);
                PileOfBonesToken p = validPileOfBonesList[randomPile];
                List<UnityEngine.Object> limitedEnemies = new List<UnityEngine.Object>();
                List<UnityEngine.Object> availableEnemies = new List<UnityEngine.Object>();
                // raiseDeadLimits works as a cap per type. Each entry is used up by one enemy on
                // the board whose class name equals the entry's name, and limitedEnemies stops one
                // piece from using up two entries. With entries Zombie, Zombie, Mummy and one
                // zombie on the board, the second Zombie entry and the Mummy entry stay available.
                foreach (UnityEngine.Object limit in gc.currentMap.raiseDeadLimits)
                {
                    bool onBoard = false;
                    foreach (ModelPiece mp in FindObjectsOfType<ModelPiece>())
                    {
                        if (mp.modelPieceType == ModelPieceType.enemy && mp.GetType().ToString() == limit.name && !limitedEnemies.Contains(mp) )
                        {
                            limitedEnemies.Add(mp);
                            onBoard = true;
                            break;
                        }
                    }
                    if (!onBoard)
                    {
                        availableEnemies.Add(limit);
                    }
                }
                // If every entry is already used up on the board, nothing is raised and the method
                // returns false.
                if ( availableEnemies.Count > 0 )
                {
                    int randomEnemy = UnityEngine.Random.Range(0, availableEnemies.Count);
                    gc.overlayMenu.AddGameLogText("Raised a " + availableEnemies[randomEnemy].name + " at " + p.transform.position.x + "," + p.transform.position.z );
                    // The new piece's component is looked up by the entry's name as a type name,
                    // the same match used for the cap above.
                    GameObject raiseDeadEnemy = p.RaiseDeadOfType(availableEnemies[randomEnemy].name);
                    ModelPiece newGuy = (ModelPiece)raiseDeadEnemy.GetComponent(availableEnemies[randomEnemy].name);
                    gc.SelectModel(newGuy);
                    Debug.Log("Raised a " + availableEnemies[randomEnemy].name);
                    gc.PlayClip(audioSummon);
                    // The summon effect is parented to the new piece and destroyed after 5
                    // seconds.
                    if ( summonEffectPrefab )
                    {
                        GameObject effect = Instantiate(summonEffectPrefab, newGuy.transform);
                        Destroy(effect, 5.0f);
                    }
                    
                    // The next command is issued from this 2 second delayed call; the true result
                    // stops IssueOverlordCommand from issuing one itself.
                    LeanTween.delayedCall(2, () =>
                    {
                        IssueOverlordCommand();
                    });
                    
                    return true;
                }
            }
        }
        Debug.Log("no raise dead");
        return false;
    }

    /// <summary>
    /// Picks and starts one minion action for the current card and returns true if one started.
    /// Heroes are ranked first. The Attack branch runs next and, if it finds nothing, the Support
    /// branch; each tries the ranked heroes in turn and stops at the first action that begins.
    /// </summary>
    bool CommandAMinion()
    {
        threats.Clear();
        List<Hero> allHeroes = gc.GetActiveHeroes();

        // get rank of IO card
        // find ranking of each threat
        for ( int j = 100; j >= 0; j-- )
        {
            // Each hero scores its level plus 3 for every card threat type it matches, and the
            // descending loop from 100 to 0 adds heroes highest score first, with ties kept in
            // GetActiveHeroes order. A level 2 hero matching two threats scores 8 and ranks above
            // a level 5 hero matching none, who scores 5. Scores outside 0 to 100 are never added.
            foreach (Hero h in allHeroes)
            {
                int threatRange = 0;
                foreach (ThreatType t in ((IOCard)currentCard).threats)
                {
                    if (h.IsThreatType(t, allHeroes))
                    {
                        threatRange += 3;
                    }
                }
                if ( h.level + threatRange == j )
                {
                    threats.Add(h);
                }
            }
        }

        // With no ranked hero the command fails, and IssueOverlordCommand still spends the
        // command.
        if (threats.Count == 0)
        {
            Debug.Log("No threats found");
            gc.overlayMenu.AddGameLogText("No threats found");
            return false;
        }

        // Surround and Pin are rewritten to Attack on the card itself. They stay Attack for the
        // card's remaining commands and whenever the card is drawn again.
        if (((IOCard)currentCard).orderType == OrderType.Surround)
        {
            ((IOCard)currentCard).orderType = OrderType.Attack;
        }
        if (((IOCard)currentCard).orderType == OrderType.Pin)
        {
            ((IOCard)currentCard).orderType = OrderType.Attack;
        }
        // A fall back to Support below holds for this command only; the card keeps its order.
        OrderType orderType = ((IOCard)currentCard).orderType;
        // Attack and GangUp share this branch.
        if (orderType == OrderType.Attack || orderType == OrderType.GangUp )
        {
            // Each ranked hero goes through every step before the next hero is tried, so a
            // lower-ranked hero is targeted only if nothing can act against the higher ones.
            foreach (Hero h in threats)
            {
                // attack is a very complex IO Card behaviour
                // do in this order
                // cast a spell at a hero
                // shoot a hero
                // fight a hero in front
                // turn to fight
                // charge

                foreach (EnemyMinion enemy in FindObjectsOfType<EnemyMinion>())
                {
                    // Any minion on the board may cast, not only one near the hero; the first
                    // spell that casts ends the command.
                    foreach (Spell s in enemy.spellList)
                    {
                        if (enemy.CanCastThisSpellThisTurn(s))
                        {
                            if (s.targetType == TargetType.Enemy)
                            {
                                foreach (FloorTile f in h.currentTiles)
                                {
                                    // The caster becomes the selected piece before CanCastOnTile
                                    // and CastOnTile run, and the stage and current spell are set
                                    // around the cast. On success the spell is recorded as cast
                                    // this turn and the stage becomes CombatOver. On failure the
                                    // stage returns to WaitingOrder so the next tile or spell can
                                    // be tried.
                                    gc.selectedModelPiece = enemy;
                                    if (s.CanCastOnTile(f))
                                    {
                                        gc.gameStage = GameStage.Casting;
                                        gc.currentSpell = s;
                                        if (s.CastOnTile(f))
                                        {
                                            gc.selectedModelPiece.spellsCastThisTurn.Add(gc.currentSpell);
                                            gc.gameStage = GameStage.CombatOver;
                                            gc.currentSpell = null;
                                            return true;
                                        }
                                        else
                                        {
                                            gc.gameStage = GameStage.WaitingOrder;
                                            gc.currentSpell = null;
                                        }
                                    }
                                }
                            }
                            else if (s.targetType == TargetType.Square)
                            {
                                // Square spells are tried on the tiles next to the hero first,
                                // then on every tile in the caster's range.
                                List<FloorTile> tiles = h.GetTilesAdjacentNormal();
                                tiles.AddRange(enemy.GetTilesInCastingRange(s));
                                foreach (FloorTile f in tiles)
                                {
                                    gc.selectedModelPiece = enemy;
                                    if (s.CanCastOnTile(f))
                                    {
                                        gc.gameStage = GameStage.Casting;
                                        gc.currentSpell = s;
                                        if (s.CastOnTile(f))
                                        {
                                            gc.selectedModelPiece.spellsCastThisTurn.Add(gc.currentSpell);
                                            gc.gameStage = GameStage.CombatOver;
                                            gc.currentSpell = null;
                                            return true;
                                        }
                                        else
                                        {
                                            gc.gameStage = GameStage.WaitingOrder;
                                            gc.currentSpell = null;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // if any are in range, shoot
                foreach (EnemyMinion m in FindObjectsOfType<EnemyMinion>())
                {
                    // The first minion that may still shoot this turn and can shoot this hero
                    // fires.
                    if (m.CanShootThisTurn() && m.CanShoot(h))
                    {
                        gc.SelectModel(m);
                        Debug.Log("Shooting in range matched threat!");
                        gc.EnemyShotInitated(m, h);
                        return true;
                    }
                }

                // if any already have fight they and the hero are facing each other cut down
                foreach (EnemyMinion m in FindObjectsOfType<EnemyMinion>())
                {
                    // A minion whose front tile holds the hero fights without turning or moving.
                    if (m.CanFight(null, false))
                    {
                        FloorTile f = m.GetTileInFront();
                        if ( f && f.occupyingModelPieces.Contains(h) )
                        {
                            // we are attacking the front we are done
                            gc.SelectModel(m);
                            Debug.Log("Front arc matched threat!");
                            gc.EnemyFightInitated(m, h);
                            return true;
                        }
                    }
                }

                // if any are adjacent to the back they can turn, so do it
                foreach (EnemyMinion m in FindObjectsOfType<EnemyMinion>())
                {
                    if (m.CanFight(null, false))
                    {
                        foreach (FloorTile f in m.GetTilesAdjacentNormal())
                        {
                            if (f.occupyingModelPieces.Contains(h))
                            {
                                // Turns the minion 90 degrees at a time until its front tile is
                                // one of the hero's tiles, then fights.
                                while (true)
                                {
                                    // turn 90 degrees
                                    m.ChangeFacingDirection(m.facingDirection + 90);
                                    foreach (FloorTile g in h.currentTiles)
                                    {
                                        if (m.GetTileInFront() == g)
                                        {
                                            gc.SelectModel(m);
                                            gc.overlayMenu.AddGameLogText(m.modelName + " changed facing to " + m.GetFacingDirectionText());
                                            Debug.Log("Behind arc matched threat! Turning to " + m.facingDirection);
                                            gc.EnemyFightInitated(m, h);
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // send in closest minion to attack
                EnemyMinion closestMinion = null;
                // Closest means straight-line distance between transforms, among minions still
                // able to move. Only that one minion is then checked. If it cannot fight or reach
                // a tile beside the hero, the next ranked hero is tried.
                foreach (EnemyMinion m in FindObjectsOfType<EnemyMinion>())
                {
                    if ( m.CanMoveThisTurn() )
                    {
                        if (closestMinion == null)
                        {
                            closestMinion = m;
                        }
                        else if (Vector3.Distance(m.transform.position, h.transform.position) < Vector3.Distance(closestMinion.transform.position, h.transform.position))
                        {
                            closestMinion = m;
                        }
                    }
                }
                if (closestMinion != null && closestMinion.CanFight(null, false))
                {
                    foreach (FloorTile f in h.GetTilesAdjacentNormal())
                    {
                        // The first tile beside the hero that the minion can move to becomes the
                        // destination; the move and any fight finish in
                        // MoveMinionAlongPathTowardsHero.
                        if (closestMinion.CanMoveToTile(f))
                        {
                            gc.selectedModelPiece = closestMinion;
                            Debug.Log("Moving to adjacent");
                            gc.SelectModel(closestMinion);
                            gc.RemoveFloorHighlights();
                            List<FloorTile> shortestPath = closestMinion.GetShortestPathToTile(f);
                            currentMinion = closestMinion;

                            MoveMinionAlongPathTowardsHero(shortestPath, h);
                            return true;
                        }
                    }
                }
            }
            // Reached only after every ranked hero has failed every Attack step.
            orderType = OrderType.Support;
        }

        // Support tries to raise the dead once. Then, for each ranked hero, it tries non-attacking
        // spells, a move toward the hero, and finally turning to fight an adjacent hero.
        if (orderType == OrderType.Support) {
            if (RaiseSomeDead())
            {
                return true;
            }

            foreach (Hero h in threats)
            {
                foreach (EnemyMinion enemy in FindObjectsOfType<EnemyMinion>())
                {
                    foreach (Spell s in enemy.spellList)
                    {
                        // don't cast attacking spells!
                        if (s.magicalAttackDice > 0)
                        {
                            continue;
                        }
                        if (enemy.CanCastThisSpellThisTurn(s))
                        {
                            if (s.targetType == TargetType.Enemy)
                            {
                                // cast spells that affect enemy heroes
                                foreach (FloorTile f in h.currentTiles)
                                {
                                    gc.selectedModelPiece = enemy;
                                    if (s.CanCastOnTile(f))
                                    {
                                        gc.gameStage = GameStage.Casting;
                                        gc.currentSpell = s;
                                        if (s.CastOnTile(f))
                                        {
                                            gc.selectedModelPiece.spellsCastThisTurn.Add(gc.currentSpell);
                                            gc.gameStage = GameStage.CombatOver;
                                            gc.currentSpell = null;
                                            return true;
                                        }
                                        else
                                        {
                                            gc.gameStage = GameStage.WaitingOrder;
                                            gc.currentSpell = null;
                                        }
                                    }
                                }
                            }
                            else if (s.targetType == TargetType.Square)
                            {
                                // cast spells that affect a square adjacent to an enemy or in casting range
                                List<FloorTile> tiles = h.GetTilesAdjacentNormal();
                                tiles.AddRange(enemy.GetTilesInCastingRange(s));
                                foreach (FloorTile f in tiles)
                                {
                                    gc.selectedModelPiece = enemy;
                                    if (s.CanCastOnTile(f))
                                    {
                                        gc.gameStage = GameStage.Casting;
                                        gc.currentSpell = s;
                                        if (s.CastOnTile(f))
                                        {
                                            gc.selectedModelPiece.spellsCastThisTurn.Add(gc.currentSpell);
                                            gc.gameStage = GameStage.CombatOver;
                                            gc.currentSpell = null;
                                            return true;
                                        }
                                        else
                                        {
                                            gc.gameStage = GameStage.WaitingOrder;
                                            gc.currentSpell = null;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                EnemyMinion closestMinion = null;
                foreach (EnemyMinion m in FindObjectsOfType<EnemyMinion>())
                {
                    if (m.CanMoveThisTurn())
                    {
                        // Only minions with a valid move toward the hero's first tile are
                        // candidates. The closest of them by straight-line distance moves to the
                        // tile GetClosestValidMoveTowardTile returns.
                        FloorTile fl = m.GetClosestValidMoveTowardTile(h.currentTiles[0]);
                        if (fl != null)
                        {
                            if (closestMinion == null)
                            {
                                closestMinion = m;
                            }
                            else if (Vector3.Distance(m.transform.position, h.transform.position) < Vector3.Distance(closestMinion.transform.position, h.transform.position))
                            {
                                closestMinion = m;
                            }
                        }
                    }
                }
                if (closestMinion != null )
                {
                    FloorTile fl = closestMinion.GetClosestValidMoveTowardTile(h.currentTiles[0]);
                    gc.selectedModelPiece = closestMinion;
                    gc.SelectModel(closestMinion);
                    gc.RemoveFloorHighlights();
                    List<FloorTile> shortestPath = closestMinion.GetShortestPathToTile(fl);
                    Debug.Log("moved minion to support");
                    currentMinion = closestMinion;

                    MoveMinionAlongPathTowardsHero(shortestPath, h);
                    return true;
                }

                // Reached when no minion could move toward this hero; an adjacent minion turns to
                // face and fight it instead.
                foreach (EnemyMinion m in FindObjectsOfType<EnemyMinion>())
                {
                    if (m.CanFight(null, false))
                    {
                        foreach (FloorTile f in m.GetTilesAdjacentNormal())
                        {
                            if (f.occupyingModelPieces.Contains(h))
                            {
                                while (true)
                                {
                                    // turn 90 degrees
                                    m.ChangeFacingDirection(m.facingDirection + 90);
                                    foreach (FloorTile g in h.currentTiles)
                                    {
                                        if (m.GetTileInFront() == g)
                                        {
                                            gc.SelectModel(m);
                                            gc.overlayMenu.AddGameLogText(m.modelName + " changed facing to " + m.GetFacingDirectionText());
                                            Debug.Log("Support within range matched threat! Turning to " + m.facingDirection);
                                            gc.EnemyFightInitated(m, h);
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Every branch failed; the caller still spends one command.
        Debug.Log("No minion commanded");
        return false;
    }

    /// <summary>
    /// Shows or hides the overlord's whole GameObject.
    /// </summary>
    public void HideMenu()
    {
        this.gameObject.SetActive(false);
    }

    public void ShowMenu()
    {
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Moves currentMinion along the path. After the move finishes, the minion fights the hero if
    /// it ended beside it; otherwise the next command is issued. The free-strike and
    /// delayed-defender state on GameControl is cleared before the move begins.
    /// </summary>
    public void MoveMinionAlongPathTowardsHero(List<FloorTile> shortestPath, Hero hero, bool afterBreakAway = false)
    {
        gc.selectedModelPiece = currentMinion;

        // Free Strikes if model moved away from adjacent hero
        gc.freeStrikes.Clear();

        // Defender if model Move through adjacent hero
        gc.delayedPathToMove.Clear();
        gc.delayedModelToAttack = null;

        // if minion died first charge
        if (currentMinion == null)
        {
            // Unity's overloaded equality also treats a destroyed minion as null, so a removed
            // minion just passes on to the next command.
            IssueOverlordCommand();
            return;
        }

        gc.overlayMenu.AddGameLogText(currentMinion.modelName + " moves " + shortestPath.Count + " squares.");
        currentMinion.MoveAlongPath(shortestPath);
        // Moves taken are set to the full movement allowance, whatever the path length.
        currentMinion.movesTakenThisTurn = currentMinion.movement;
        gc.gameStage = GameStage.Moving;

        // The wait grows with the path, at half a second per tile plus one, so a 3 tile path waits
        // 2 seconds before the stage returns to WaitingOrder.
        LeanTween.delayedCall(0.5f * (shortestPath.Count + 1), () =>
        {
            gc.gameStage = GameStage.WaitingOrder;
            // Only a minion that can fight and ended on a tile next to the hero attacks. It turns
            // 90 degrees at a time until the hero is in front, and the facing change is logged
            // only if it turned.
            if (currentMinion.CanFight(null, false) && hero.StandingOnListOfTiles(currentMinion.GetTilesAdjacentNormal(false)))
            {
                bool turned = false;
                while (true)
                {
                    if (hero.currentTiles.Contains(currentMinion.GetTileInFront())) {
                        gc.SelectModel(currentMinion);

                        if (turned)
                        {
                            gc.overlayMenu.AddGameLogText(currentMinion.modelName + " changed facing to " + currentMinion.GetFacingDirectionText());
                        }
                        Debug.Log("Moved and reached threat! Turning to " + currentMinion.facingDirection);
                        // The fight is started, and the callback returns without issuing the next
                        // command.
                        gc.EnemyFightInitated(currentMinion, hero);
                        return;
                    }
                    else
                    {
                        turned = true;
                        currentMinion.ChangeFacingDirection(currentMinion.facingDirection + 90);
                    }
                }
            }
            // No fight, so the card continues with its next command.
            IssueOverlordCommand();
        });

    }
}
