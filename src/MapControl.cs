using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of a map prefab: its tiles, objective, rules for the villain, story pages and the prefabs the
/// map spawns. GameControl.SetupMap instantiates it and calls Setup.
/// </summary>
public class MapControl : MonoBehaviour
{
    public List<FloorTile> allFloorTiles = new List<FloorTile>();
    public string mapName;
    public string mapObjectivePrompt;
    public int commandsPerTurn;
    public int goldReward;
    public LossCondition lossCondition;
    public GameObject wallDefault;
    public GameObject trapPrefab;
    public GameObject wanderingMonster;
    /// <summary>
    /// Story pages: each entry is a string or a Sprite.
    /// </summary>
    public List<System.Object> storyIntro = new List<System.Object>();
    public List<System.Object> storyAftermath = new List<System.Object>();
    /// <summary>
    /// One entry per minion the dead may raise, each named like the minion's class.
    /// </summary>
    public List<UnityEngine.Object> raiseDeadLimits = new List<UnityEngine.Object>();

    /// <summary>
    /// Lists every tile of the map, hidden rooms included, and gives each tile its room, neighbours
    /// and walls at once. A door's second tile may lie in a hidden room whose tiles have not started,
    /// and the door reads that tile's room and neighbours when it opens.
    /// </summary>
    public void Setup()
    {
        GameControl gc = FindObjectOfType<GameControl>();

        allFloorTiles.Clear();
        allFloorTiles.AddRange(GetComponentsInChildren<FloorTile>(true));

        // A hidden room is inactive, so its own Start has not listed its tiles yet.
        foreach (Room room in GetComponentsInChildren<Room>(true))
        {
            if (room.tilesInRoom.Count == 0)
            {
                room.tilesInRoom.AddRange(room.GetComponentsInChildren<FloorTile>(true));
            }
            foreach (FloorTile tile in room.tilesInRoom)
            {
                tile.room = room;
            }
        }

        // The same preparation as FloorTile.Start.
        foreach (FloorTile tile in allFloorTiles)
        {
            tile.gc = gc;
            tile.mc = this;
            tile.MakeWalls();
        }
    }
}
