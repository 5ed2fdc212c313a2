using System.Collections.Generic;
using UnityEngine;

public class AutoOpeningDoor : ModelPiece
{

	public GameObject hiddenDoor;

	public void OpenAndRevealRoom()
	{
		// A door stands on two tiles, and each tile is linked to the other in the direction of the
		// door.
		foreach (FloorTile ft in currentTiles)
		{
			if (!ft.gameObject.activeInHierarchy)
			{
				ft.room.RevealRoom();
			}

			//Need to get adjacent floor in front of door and mark it as connected to door tile
			Quaternion rot = Quaternion.LookRotation(transform.position - ft.transform.position, Vector3.up);
			float angle = rot.eulerAngles.y;
			//The floor in front of the door is the other currentTile
			int i = currentTiles.IndexOf(ft) + 1;
			if (i == currentTiles.Count)
			{
				i = 0;
			}
			// The angle is rounded to a whole degree so it matches one of the tile's stored
			// directions.
			ft.tilesNearby[ft.directions.IndexOf(Mathf.RoundToInt(angle))] = currentTiles[i];
		}
		gc.overlayMenu.AddGameLogText("The door opens to another room.");
		gc.PlayClip(audioHurt);
		RemovePiece(0);

		// Opening a door may complete the quest, so the win check runs after the door is removed.
		if (gc.gameState == GameState.PlayerWonEndGame)
		{
			gc.PlayerWinsGame();
		}

	}

	public void RevealAndReplaceWalls()
	{
		hiddenDoor.SetActive(true);
		hidden = false;

		// The wall in the direction of the door is taken off each tile so movement can pass
		// through it.
		foreach (FloorTile ft in currentTiles)
		{
			Quaternion rot = Quaternion.LookRotation(transform.position - ft.transform.position, Vector3.up);
			float angle = rot.eulerAngles.y;
			Wall w = ft.GetWallInDirection(Mathf.RoundToInt(angle));
			ft.walls.Remove(w);
			Destroy(w.gameObject);
		}
	}

}
