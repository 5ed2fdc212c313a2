/*
 * Groups the FloorTiles below this object, collected and cached by GetTilesInRoom. RevealRoom
 * activates the room and moves each AutoOpeningDoor standing on its tiles under that tile's
 * parent. ForceOpenAllDoors first reveals any hidden door among its children, then opens every
 * door.
 */
using System.Collections.Generic;
using UnityEngine;

public class Room : MonoBehaviour
{
    public List<FloorTile> tilesInRoom = new List<FloorTile>();
    public bool searchedForDoorsAndTraps;
    public bool searchedForTreasure;
    private GameControl gc;

    // Use this for initialization
    void Start()
    {
        gc = FindObjectOfType<GameControl>();
        tilesInRoom = GetTilesInRoom();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void RevealRoom()
    {
        gameObject.SetActive(true);
        // Start may not have run yet, so the tiles are collected here too.
        foreach (FloorTile ft in GetTilesInRoom())
        {
            foreach (ModelPiece mp in ft.occupyingModelPieces)
            {
                if (mp is AutoOpeningDoor)
                    mp.transform.parent = ft.transform.parent;
            }
        }
    }

    public void ForceOpenAllDoors()
    {
        AutoOpeningDoor[] doors = GetComponentsInChildren<AutoOpeningDoor>();
        foreach (AutoOpeningDoor door in doors)
        {
            if (door.hidden)
            {
                door.RevealAndReplaceWalls();
            }
            door.OpenAndRevealRoom();
        }
    }

    /// <summary>
    /// The list is filled only while empty and never rescanned after that, so tiles added later are
    /// not seen; a room with no tiles searches again on every call.
    /// </summary>
    public List<FloorTile> GetTilesInRoom()
    {
        if (tilesInRoom.Count > 0)
        {
            return tilesInRoom;
        }
        else
        {
            tilesInRoom.AddRange(transform.GetComponentsInChildren<FloorTile>());
            return tilesInRoom;
        }
    }
}
