/*
 * Treasure card that applies its result to the hero who drew it. It first records itself in the
 * hero's found list and plays its sound. Then, by treasureType, it spawns a wandering monster,
 * adds gold, adds an item, springs a trap, or just shows its name.
 */
using UnityEngine;

public class Treasure : MonoBehaviour
{
	public TreasureType treasureType;

	public GameObject item;

	public int gold;

	public string treasureName;
	public string treasureDescription;

	public Sprite sprite;

	private GameControl gc;

	public AudioClip audioTreasureFound;

	// Use this for initialization
	void Start ()
	{
		gc = FindObjectOfType<GameControl>();
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	public void GiveTreasureToHero(Hero hero)
	{
		// GameControl is fetched here if Start has not set it yet.
		if (!gc)
		{
			gc = FindObjectOfType<GameControl>();
		}

		hero.treasureFound.Add(this);
		gc.PlayClip(audioTreasureFound);

		if (treasureType == TreasureType.WanderingMonster)
		{
			// The monster goes on the first adjacent tile with no hero or enemy, turned to face
			// the hero, and starts a fight. Failing that, it goes on the first such tile in the
			// hero's room, facing the tile's direction, with only a prompt and no fight. If
			// neither search finds room, nothing spawns.
			bool isEmptyTileAdjacent = false;
			foreach (FloorTile tile in hero.GetTilesAdjacentNormal(false))
			{
				if (tile.HasNoHeroOrEnemy())
				{
					GameObject wanderingMonsterGO = GameObject.Instantiate(gc.currentMap.wanderingMonster, hero.transform.parent);
					wanderingMonsterGO.transform.position = tile.transform.position;
					wanderingMonsterGO.transform.rotation = Quaternion.LookRotation(hero.transform.position - wanderingMonsterGO.transform.position, Vector3.up);
					var wanderingMonster = wanderingMonsterGO.GetComponent<EnemyMinion>();
					wanderingMonster.SpawnModelSetup();
					gc.overlayMenu.AddGameLogText(hero.modelName + " attacked by wandering monster: " + wanderingMonster.modelName + ".");
					gc.EnemyFightInitated(wanderingMonster, hero);
					isEmptyTileAdjacent = true;
					break;
				}
			}

			if (!isEmptyTileAdjacent)
			{
				// The room comes from the hero's first occupied tile, so the hero must occupy at
				// least one.
				foreach (FloorTile tile in hero.currentTiles[0].GetRoom().GetTilesInRoom())
				{
					if (tile.HasNoHeroOrEnemy())
					{
						GameObject wanderingMonsterGO = GameObject.Instantiate(gc.currentMap.wanderingMonster, hero.transform.parent);
						wanderingMonsterGO.transform.position = tile.transform.position;
						wanderingMonsterGO.transform.rotation = tile.transform.rotation;
						var wanderingMonster = wanderingMonsterGO.GetComponent<EnemyMinion>();
						wanderingMonster.SpawnModelSetup();
						gc.overlayMenu.DrawPrompt(hero.modelName + " encountered a wandering monster: " + wanderingMonster.modelName + ". Tap here to continue.");
						gc.overlayMenu.AddGameLogText(hero.modelName + " encountered a wandering monster: " + wanderingMonster.modelName + ".");
						isEmptyTileAdjacent = true;
						break;
					}
				}
			}
		}
		else if (treasureType == TreasureType.Gold)
		{
			gc.overlayMenu.DrawPrompt(hero.modelName + " found treasure worth " + gold + " gold. Tap here to continue.");
			gc.overlayMenu.AddGameLogText(hero.modelName + " found treasure worth " + gold + " gold.");
			hero.ChangeGoldCount(gold);
			gc.infoPanel.defendingModelInfo.DrawModelInfo(hero);
		}
		else if (treasureType == TreasureType.Item)
		{
			gc.overlayMenu.DrawPrompt(hero.modelName + " found a " + treasureName + ". Tap here to continue.");
			// The prompt shows even when no item prefab is set; only the inventory and info panel
			// updates depend on it.
			if (item)
			{
				hero.AddItemToInventory(item);
				gc.infoPanel.defendingModelInfo.DrawModelInfo(hero);
			}
		}
		else if (treasureType == TreasureType.Trap)
		{
			// The trap spawns on the hero's first occupied tile and is sprung on that hero at
			// once.
			GameObject trapGO = GameObject.Instantiate(gc.currentMap.trapPrefab, hero.transform.parent);
			trapGO.transform.position = hero.currentTiles[0].transform.position;
			var trap = trapGO.GetComponent<Trap>();
			trap.SpawnModelSetup();
			trap.TrapHero(hero);
		}
		else if (treasureType == TreasureType.Nothing)
		{
			gc.overlayMenu.DrawPrompt(hero.modelName + " found " + treasureName + ". Tap here to continue.");
		}
	}
}
