/*
 * A feat placed under a model piece: CanUseFeatNow decides whether the feat may be offered, and
 * ActivateFeat carries out its effect. The owning model is looked up each time with
 * GetComponentInParent, so the feat must sit beneath a ModelPiece. Activation marks the feat used,
 * adds it as an effect on the model and runs the branch for its FeatType. It then spawns the
 * effect prefab, plays the sound and animation and, in the WaitingOrder stage, locks interactions
 * for one second. WhirlWind returns early after starting a fight.
 */
using UnityEngine;
using UnityEngine.UI;

public class Feat : MonoBehaviour
{

	public string featName;
	public FeatType featType;

	public GameControl gc;
	public bool usedThisGame;
	public string featDescription;
	public int turnsInEffect;
	public Sprite sprite;
	public GameObject effectPrefab;
	public AudioClip audioUseFeat;

	void Start()
	{
		gc = FindObjectOfType<GameControl>();
	}

	void Update()
	{

	}

	public bool CanUseFeatNow()
	{
		//Check if they've been taken out of their turn. If so can't use feat at all.
		if (GetModel().IsAffectedByThingsThatTakeAwayATurn())
		{
			return false;
		}

		//Cannot search for traps if there are monsters in room (or already searched). If not searched yet, then show skill.
		if (featType == FeatType.SearchForTrapsAndDoors)
		{
			// A search is blocked while any tile in the model's room holds a defender against it,
			// and the room is taken from currentTiles[0] only.
			foreach (FloorTile ft in GetModel().currentTiles[0].room.tilesInRoom)
			{
				if (ft.GetDefenderOnThisTile(GetModel()))
				{
					return false;
				}
			}

			// Searches skip the usedThisGame check. They are limited instead by the room's
			// searched flag and by an active search effect of either kind on the model.
			return !GetModel().currentTiles[0].room.searchedForDoorsAndTraps && !GetModel().IsAffectedByFeat(FeatType.SearchForTrapsAndDoors) && !GetModel().IsAffectedByFeat(FeatType.SearchForTreasure); 
		}
		if (featType == FeatType.SearchForTreasure)
		{
			foreach (FloorTile ft in GetModel().currentTiles[0].room.tilesInRoom)
			{
				if (ft.GetDefenderOnThisTile(GetModel()))
				{
					return false;
				}
			}

			return !GetModel().currentTiles[0].room.searchedForTreasure && !GetModel().IsAffectedByFeat(FeatType.SearchForTreasure) && !GetModel().IsAffectedByFeat(FeatType.SearchForTrapsAndDoors);
		}
		//Cannot whirlwind if there are no monsters adjacent
		if (featType == FeatType.WhirlWind)
		{
			int numAdj = 0;
			foreach (EnemyMinion e in FindObjectsOfType<EnemyMinion>())
			{
				if (e.StandingOnListOfTiles(GetModel().GetTilesAdjacentNormal(false)))
				{
					numAdj++;
				}
			}
			// WhirlWind goes on to the usedThisGame check only when at least one EnemyMinion
			// stands on a tile adjacent to the model.
			if (numAdj == 0)
			{
				return false;
			}
		}
		//Has to have adjacent visible traps
		else if (featType == FeatType.DisarmTraps)
		{
			//Check adjacent to see if there is a trap that is not hidden
			foreach (FloorTile adjTile in GetModel().GetTilesAdjacentNormal(false))
			{
				Trap trapOnThisTile = adjTile.GetModelOfTypeOnThisTile(typeof(Trap)) as Trap;
				if (trapOnThisTile)
				{
					if (!trapOnThisTile.hidden)
					{
						// DisarmTraps ignores usedThisGame: it is usable whenever an adjacent trap
						// is visible.
						return true;
					}
				}
			}

			return false;
		}
		return !usedThisGame;
	}

	public ModelPiece GetModel()
	{
		return GetComponentInParent<ModelPiece>();
	}

	public void ActivateFeat()
	{
		usedThisGame = true;
		GetModel().AddFeatEffect(this);

		if (featType == FeatType.Camouflage)
		{
			foreach (EnemyMinion e in FindObjectsOfType<EnemyMinion>())
			{
				if (e.StandingOnListOfTiles(GetModel().GetTilesAdjacentNormal(false)))
				{
					e.AddFeatEffect(this);
					// Each adjacent minion also gets this feat as an effect and is marked
					// summoningSick.
					e.summoningSick = true;
				}
			}
			gc.overlayMenu.DrawPrompt(GetModel().modelName + " performs feat " + featName + ". He may not be wounded this Turn. Tap to continue.");
		}
		else if (featType == FeatType.WhirlWind)
		{
			gc.multipleCombatTargets.Clear();
			foreach (EnemyMinion e in FindObjectsOfType<EnemyMinion>())
			{
				if (e.StandingOnListOfTiles(GetModel().GetTilesAdjacentNormal(false)))
				{
					gc.multipleCombatTargets.Add(e);
				}
			}

			if (gc.multipleCombatTargets.Count > 0)
			{
				// The whole list stays in gc.multipleCombatTargets, and only its first entry is
				// passed to InitiateFight.
				gc.InitiateFight(gc.multipleCombatTargets[0]);
			}

			// Returning skips the prefab, sound, animation and the one-second lock below.
			return;
		}
		else if (featType == FeatType.HailOfArrows)
		{
			gc.overlayMenu.DrawPrompt(GetModel().modelName + " performs feat " + featName + ". She may now shoot up to 3 times this Turn. Tap to continue.");
		}
		else if (featType == FeatType.Focus)
		{
			gc.overlayMenu.DrawPrompt(GetModel().modelName + " performs feat " + featName + ". He may now cast up to 3 different Major spells this Turn without cooldown. Tap to continue.");
		}
		else if (featType == FeatType.SearchForTrapsAndDoors)
		{
			Room currentRoom = GetModel().currentTiles[0].GetRoom();

			if (!currentRoom.searchedForDoorsAndTraps)
			{
				// The reveal runs half a second later, while the prompt below is drawn at once,
				// even when the room was already searched.
				LeanTween.delayedCall(0.5f, () =>
				{
					currentRoom.searchedForDoorsAndTraps = true;
					foreach (AutoOpeningDoor aod in currentRoom.GetComponentsInChildren<AutoOpeningDoor>())
					{
						if (aod.hidden)
						{
							aod.RevealAndReplaceWalls();
							gc.overlayMenu.AddGameLogText("Found a hidden door!");
							// If the selected piece stands on a revealed door's tiles, that door
							// opens straight away.
							if (gc.selectedModelPiece.StandingOnListOfTiles(aod.currentTiles))
							{
								aod.OpenAndRevealRoom();
							}
						}
					}
					foreach (Trap t in currentRoom.GetComponentsInChildren<Trap>())
					{
						if (t.hidden)
						{
							t.RevealTrap();
							gc.overlayMenu.AddGameLogText("Found a hidden trap!");
						}
					}
				});
			}
			else
			{
				gc.overlayMenu.AddGameLogText("Room already searched for Traps and Doors.");
			}

			gc.overlayMenu.DrawPrompt(GetModel().modelName + " searches the area. Hidden traps, doors and treasure revealed. Tap to continue.");
		}
		else if (featType == FeatType.SearchForTreasure)
		{
			Room currentRoom = GetModel().currentTiles[0].GetRoom();

			if (!currentRoom.searchedForTreasure)
			{
				gc.treasureMenu.ShowMenu(GetModel());
				currentRoom.searchedForTreasure = true;
			}
		}
		else if (featType == FeatType.DisarmTraps)
		{
			//Find any traps
			foreach (FloorTile adjTile in GetModel().GetTilesAdjacentNormal(false))
			{
				Trap trapOnThisTile = adjTile.GetModelOfTypeOnThisTile(typeof(Trap)) as Trap;
				if (trapOnThisTile)
				{
					if (!trapOnThisTile.hidden)
					{
						// The integer Random.Range excludes its upper bound, so this rolls 1 to 6
						// and springs the trap only on a 6.
						int randomInt = Random.Range(1, 7);
						if (randomInt == 6)
						{
							gc.overlayMenu.AddGameLogText(GetModel().modelName + " springs the trap! Take 1 wound.");
							gc.ProcessCombatEffect(GetModel().AddWounds(1), GetModel());
						}
						else
						{
							gc.overlayMenu.AddGameLogText(GetModel().modelName + " carefully removes the traps.");
						}
						// The trap is removed whether or not it was sprung, and each visible
						// adjacent trap gets its own roll.
						trapOnThisTile.RemovePiece(0);
						gc.overlayMenu.DrawPrompt(GetModel().modelName + " removes the adjacent traps. Tap to continue.");
					}
				}
			}
		}

		if (effectPrefab)
		{
			GameObject effect = Instantiate(effectPrefab, GetModel().transform);
			Destroy(effect, 5);
		}

		gc.PlayClip(audioUseFeat);
		GetModel().AnimateActivateFeat();

		gc.RemoveFloorHighlights();

		// The one-second lock lets the feat animation play before the piece is reselected in the
		// WaitingOrder stage.
		if (gc.gameStage == GameStage.WaitingOrder)
		{
			gc.disableInteractions = true;
			LeanTween.delayedCall(1f, () =>
			{
				gc.disableInteractions = false;
				gc.gameStage = GameStage.WaitingOrder;
				gc.SelectModel(gc.selectedModelPiece);
			});
		}
	}
}
