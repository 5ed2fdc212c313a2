using System.Collections.Generic;
using UnityEngine;

public class FloorTile : MonoBehaviour
{
    public GameControl gc;
    public bool testFunction = false;

    public List<ModelPiece> occupyingModelPieces = new List<ModelPiece>();
    public GameObject movementHighlight;
    public GameObject attackHighlight;
    public GameObject pathHighlight;
    public GameObject castingHighlight;

    public GameObject effectPrefab;

    public List<int> directions = new List<int>();
    public List<FloorTile> tilesNearby = new List<FloorTile>();

    public List<Wall> walls = new List<Wall>();

    public MapControl mc;
    public Room room;

    // Start is called before the first frame update
    void Start()
    {
        gc = FindObjectOfType<GameControl>();
        mc = GetComponentInParent<MapControl>();

        // gc must be found first, because wall placement reads gc.worldScale and gc.currentMap.
        // MapControl.Setup has already made them for a map's tiles; a second pass would drop the link
        // an opened door gave a tile of a room that was hidden.
        if (directions.Count == 0) MakeWalls();
    }

    /// <summary>
    /// Tiles overlapping walls at the start causes issues, but it can't know about neighbors before the tiles are all made in the editor.
    /// </summary>
    public void MakeWalls()
    {
        // Walls, directions and the neighbour cache are cleared first so that calling this again
        // rebuilds from scratch instead of stacking duplicate walls or reusing stale neighbours.
        foreach (Wall w in walls)
        {
            Destroy(w.gameObject);
        }
        walls.Clear();
        directions.Clear();
        tilesNearby.Clear();

        //up
        if (!GetTileInDirection(0))
        {
            MakeWallFacing(0);
        }
        // The diagonal lookups build nothing; they only fill the neighbour cache for later
        // GetTileInDirection calls.
        GetTileInDirection(45);
        //right
        if (!GetTileInDirection(90))
        {
            MakeWallFacing(90);
        }
        GetTileInDirection(135);
        //down
        if (!GetTileInDirection(180))
        {
            MakeWallFacing(180);
        }
        GetTileInDirection(225);
        //left
        if (!GetTileInDirection(270))
        {
            MakeWallFacing(270);
        }
        GetTileInDirection(315);
    }

    /// <summary>
    /// Makes a wall on this tile.  Wall is placed so that it's "front" faces away in the facing direction.
    /// </summary>
    void MakeWallFacing(int direction)
    {
        // Any direction other than 90, 180 or 270 falls through to forward, so only the four right
        // angles place a wall correctly.
        Vector3 directionVector = Vector3.forward * gc.worldScale;
        if (direction == 90)
        {
            directionVector = Vector3.right * gc.worldScale;
        }
        else if (direction == 180)
        {
            directionVector = -Vector3.forward * gc.worldScale;
        }
        else if (direction == 270)
        {
            directionVector = -Vector3.right * gc.worldScale;
        }

        GameObject wallPrefab = gc.currentMap.wallDefault;
        // Walls are parented to the tile's parent rather than the tile, so they keep their world
        // spacing regardless of the tile's own transform.
        GameObject go = Instantiate(wallPrefab, transform.parent);

        go.transform.position = transform.position + directionVector;
        // Adding 180 turns the wall's front away from the tile toward the open side.
        go.transform.rotation = Quaternion.Euler(0, direction + 180, 0);

        Wall w = go.GetComponent<Wall>();
        w.direction = direction;
        walls.Add(w);
    }

    public Wall GetWallInDirection(int direction)
    {
        foreach (Wall w in walls)
        {
            if (w.direction == direction)
            {
                return w;
            }
        }
        return null;
    }

    // Update is called once per frame
    void Update()
    {
        if (testFunction)
        {
            testFunction = false;
        }
    }

    public void HighlightAttack()
    {
        RemoveAttackHighlight();
        attackHighlight = Instantiate(gc.attackHighlightPrefab, transform);
        // Each highlight type sits at its own height so they don't overlap; path and casting share
        // 0.06 and can overlap each other.
        attackHighlight.transform.localPosition = Vector3.up * .04f; //lift up from floor
    }

    public void HighlightMovement()
    {
        RemoveMovementHighlight();
        movementHighlight = Instantiate(gc.movementHighlightPrefab, transform);
        movementHighlight.transform.localPosition = Vector3.up * .02f; //lift up from floor
    }

    public void HighlightPath()
    {
        RemovePathHighlight();
        pathHighlight = Instantiate(gc.pathHighlightPrefab, transform);
        pathHighlight.transform.localPosition = Vector3.up * .06f; //lift up from floor
    }

    public void HighlightCasting()
    {
        RemoveCastingHighlight();
        castingHighlight = Instantiate(gc.castingHighlightPrefab, transform);
        castingHighlight.transform.localPosition = Vector3.up * .06f; //lift up from floor
    }

    public void RemoveAttackHighlight()
    {
        if (attackHighlight != null)
        {
            Destroy(attackHighlight);
        }
    }

    public void RemoveMovementHighlight()
    {
        if (movementHighlight != null)
        {
            Destroy(movementHighlight);
        }
    }

    public void RemovePathHighlight()
    {
        if (pathHighlight != null)
        {
            Destroy(pathHighlight);
        }
    }

    public void RemoveCastingHighlight()
    {
        if (castingHighlight != null)
        {
            Destroy(castingHighlight);
        }
    }

    public FloorTile GetTileInDirection(int facingDirection)
    {
        // Facings are kept within 0..359, so one add or subtract brings a facing plus or minus an
        // offset back into range (-90 becomes 270, 450 becomes 90).
        if (facingDirection < 0)
        {
            facingDirection += 360;
        }
        if (facingDirection >= 360)
        {
            facingDirection -= 360;
        }

        if (directions.Contains(facingDirection))
        {
            // directions and tilesNearby are parallel lists, so a cached lookup is the tile found
            // the first time, and a cached null means no tile stays null until MakeWalls clears
            // both lists.
            return tilesNearby[directions.IndexOf(facingDirection)];
        }

        Quaternion q = Quaternion.Euler(0, facingDirection, 0);
        FloorTile nextTile = FindTileAtPosition(transform.position + (q * Vector3.forward) * gc.worldScale);
        directions.Add(facingDirection);
        tilesNearby.Add(nextTile);
        return nextTile;
    }

    public Room GetRoom()
    {
        if (!room)
        {
            room = GetComponentInParent<Room>();
        }
        return room;
    }

    //used in above to avoid a sphere cast, may cause issues later if the position is somehow is between tiles
    FloorTile FindTileAtPosition(Vector3 pos)
    {
        // Only tiles in this tile's own Room are searched, so a tile in a different room counts as
        // missing and gets a wall.
        List<FloorTile> tilesInRoom = GetRoom().GetTilesInRoom();
        foreach (FloorTile ft in tilesInRoom)
        {
            // The radius is just under half a tile, so a point one tile away matches only that
            // tile and never a corner neighbour; with worldScale 2 the cutoff is 0.99 units.
            if (Vector3.Distance(ft.transform.position, pos) < 0.495f * gc.worldScale)
            {
                return ft;
            }
        }
        return null;
    }

    public ModelPiece GetDefenderOnThisTile(ModelPiece attacker)
    {
        // Heroes can attack enemies and furniture only when it has combat dice; enemies can attack
        // only heroes; any other attacker type gets null.
        if (attacker.modelPieceType == ModelPieceType.hero)
        {
            foreach (ModelPiece mp in occupyingModelPieces)
            {
                if (mp.modelPieceType == ModelPieceType.enemy || (mp.modelPieceType == ModelPieceType.furniture && mp.combatDice > 0))
                {
                    return mp;
                }
            }
        }
        if (attacker.modelPieceType == ModelPieceType.enemy)
        {
            foreach (ModelPiece mp in occupyingModelPieces)
            {
                if (mp.modelPieceType == ModelPieceType.hero)
                {
                    return mp;
                }
            }
        }
        return null;
    }

    public Hero GetHeroOnThisTile()
    {
        foreach (ModelPiece mp in occupyingModelPieces)
        {
            if (mp.modelPieceType == ModelPieceType.hero)
            {
                return mp as Hero;
            }
        }
        return null;
    }

    /// <summary>
    /// Checks for Hero and Enemies, furniture is not checked.
    /// </summary>
    public bool HasNoHeroOrEnemy()
    {
        foreach (ModelPiece mp in occupyingModelPieces)
        {
            if (mp.modelPieceType == ModelPieceType.hero || mp.modelPieceType == ModelPieceType.enemy)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns the first ModelPiece on this tile whose exact type is the given type, or null if there is none.
    /// </summary>
    public ModelPiece GetModelOfTypeOnThisTile(System.Type classType)
    {
        foreach (ModelPiece mp in occupyingModelPieces)
        {
            // The match is on the exact runtime type, so a subclass of classType does not match.
            if (mp.GetType() == classType)
            {
                return mp;
            }
        }
        return null;
    }
}
