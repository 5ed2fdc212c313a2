using System.Collections.Generic;
using UnityEngine;

//This is a bit of a hack as it uses a physical token and ModelControl to know when the heroes have freed it (triggering the cave in)...
//But there is a chicken and egg scenario - the heroes can't add a floor token piece on the board until the first one is freed.
public class CaveInToken : ModelPiece
{

	public Transform areaToCaveIn;
	public GameObject caveInPrefab;

	public override void Start()
	{
		base.Start();
	}

	// Update is called once per frame
	public override void Update()
	{
		base.Update();
	}

	public void CaveInThisArea()
	{
		// Every floor tile under the cave-in area is buried; a hero standing on one of them loses
		// the game.
		FloorTile[] tiles = areaToCaveIn.GetComponentsInChildren<FloorTile>();

		foreach (FloorTile ft in tiles)
		{
			Hero potentialHero = ft.GetHeroOnThisTile();
			if (potentialHero)
			{
				gc.overlayMenu.AddGameLogText(potentialHero.modelName + " crippled by avalanche.");
				gc.overlayMenu.DrawPrompt(potentialHero.modelName + " crippled by avalanche. Tap to dismiss.");
				gc.gameState = GameState.PlayerLostEndGame;
				gc.gameStage = GameStage.CombatOver;
			}

			GameObject cave = Instantiate(caveInPrefab, transform.parent);
			cave.transform.position = ft.transform.position;

			// The pieces are copied first because RemovePiece may change occupyingModelPieces
			// while it is being looped over.
			List<ModelPiece> tokensToRemove = new List<ModelPiece>();
			tokensToRemove.AddRange(ft.occupyingModelPieces);
			foreach (ModelPiece mp in tokensToRemove)
			{
				// The token removes itself last, and a trapped hero stays on the board.
				if (mp != this && mp != potentialHero)
				{
					mp.RemovePiece(0);
				}
			}
		}

		RemovePiece(2);
		gc.PlayClip(audioHurt);
	}

}
