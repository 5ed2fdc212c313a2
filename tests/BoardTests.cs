using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Heroes on the board (jobs 4, 5, 6, 7 and 16) driven through the host's taps and buttons, and
/// the board rules they rest on: paths, reachable tiles, line of sight, who may fight whom, hits.
/// </summary>
public class BoardTests
{
    // ---------------------------------------------------------------- jobs

    [Fact]
    public void TapsShowThePathThenMoveTheHeroOverTheTriggerAndThroughTheDoor()
    {
        GameControl gc = Play.StartLevel(0);
        Hero knight = gc.heroes[0];

        Commands.Tap(0, 3);
        Assert.True(At(knight, 1, 1));
        Assert.True(Play.Tile(1, 2).pathHighlight && Play.Tile(1, 3).pathHighlight && Play.Tile(0, 3).pathHighlight);
        Assert.False(Play.Tile(0, 1).pathHighlight);

        Commands.Tap(0, 3);
        Commands.Wait(2.5f);
        Assert.True(At(knight, 0, 3));
        Assert.Equal(270, knight.facingDirection);
        Assert.Equal(4, knight.GetRemainingMovesThisTurn());
        Assert.Contains("Knight moves 3 squares.", Play.Log());
        // the Loose Flagstone fired: a new objective in the prompt and a tutorial card
        Assert.Null(Play.Piece("Loose Flagstone"));
        Assert.Contains("Orcs ahead!", gc.overlayMenu.promptText.text);
        Assert.True(gc.tutorialMenu.gameObject.activeSelf);
        Assert.Equal("Fighting", gc.tutorialMenu.cardName.text);
        // the door opened and the Guard Room's pieces woke on their tiles
        Assert.Null(Play.Piece("Guard Room Door"));
        Assert.Contains("The door opens to another room.", Play.Log());
        Assert.True(At(Play.Piece("Orc Warlord"), 2, 7));

        Commands.Click("TutorialMenu.HideMenu");
        Commands.Tap(1, 4);
        Commands.Tap(1, 4);
        Commands.Wait(1.5f);
        Assert.True(At(knight, 1, 4));
        Assert.Equal(0, knight.facingDirection);
        // the open door leads back as well
        Assert.Single(knight.GetShortestPathToTile(Play.Tile(1, 3)));
    }

    [Fact]
    public void AHiddenTrapOnThePathStopsTheHeroWoundsItAndTakesItsTurn()
    {
        GameControl gc = Play.StartLevel(1, 1, "UnlockedLevel=1");
        EndTurns(2);
        Hero elf = gc.heroes[gc.currentHero];
        Assert.Equal("Elf", elf.modelName);

        Commands.Tap(2, 4);
        Commands.Tap(2, 4);
        Commands.Wait(3);

        Assert.True(At(elf, 2, 3));
        Assert.Equal(1, elf.woundCounters);
        Assert.Null(Play.Piece("Pit Trap"));
        Assert.Contains("Elf sprung a trap! Suffer 1 Hit.", Play.Log());
        Assert.Contains("Effect on Elf: Wounded", Play.Log());
        Assert.Equal(0, elf.GetRemainingMovesThisTurn());
        Assert.False(elf.CanFight());
        // the effects menu tells why
        Commands.Click("EffectsMenu.ShowMenu");
        Assert.Contains("Trap - Caught in a trap", gc.effectsMenu.textField.text);
    }

    [Fact]
    public void TheRotateButtonsTurnTheSelectedHeroAndItsFacingText()
    {
        GameControl gc = Play.StartLevel(0);
        Hero knight = gc.heroes[0];

        Commands.Tap(1, 1);
        Assert.True(gc.overlayMenu.rotateLeftButton.activeSelf);

        Commands.Click("OverlayMenu.RotateLeft");
        Assert.Equal(270, knight.facingDirection);
        Assert.Contains("Facing: West", gc.infoPanel.defendingModelInfo.statsText.text);
        Assert.Contains("Knight changes direction to face 270", Play.Log());

        Commands.Click("OverlayMenu.RotateRight");
        Commands.Click("OverlayMenu.RotateRight");
        Commands.Wait(0.6f);
        Assert.Equal(90, knight.facingDirection);
        Assert.Equal(90, Mathf.RoundToInt(knight.transform.eulerAngles.y));
        Assert.Contains("Facing: East", gc.infoPanel.defendingModelInfo.statsText.text);
    }

    [Fact]
    public void TappingAnEnemyOnADiagonalFightsItWithTheSpear()
    {
        GameControl gc = Play.StartLevel(0, 10);
        Hero knight = gc.heroes[0];
        Commands.Tap(1, 3);
        Commands.Tap(1, 3);
        Commands.Wait(2);
        Commands.Click("TutorialMenu.HideMenu");
        Commands.Tap(2, 4);
        Commands.Tap(2, 4);
        Commands.Wait(1.5f);

        Commands.Tap(3, 5);
        Assert.Contains("Knight Fights with Orc", Play.Log());
        Assert.Contains("Using Spear to fight. Combat dice: 2", Play.Log());
        AssertHits(6, 5); // two hits: the Orc's fives do not block
        Commands.Wait(10);

        Assert.Contains("Effect on Orc: Destroyed", Play.Log());
        Assert.Empty(Play.Tile(3, 5).occupyingModelPieces);
        Assert.Equal(GameStage.WaitingOrder, gc.gameStage);
        Assert.False(knight.CanFight());
    }

    [Fact]
    public void ShootingMarksTheTilesInSightAndAThrownSpearLeavesTheInventory()
    {
        GameControl gc = Play.StartLevel(1, 1, "UnlockedLevel=1");
        Hero knight = gc.heroes[0];
        Commands.Tap(1, 1);
        Commands.Tap(1, 1);
        Commands.Wait(1.5f);
        Commands.Tap(1, 1);
        Assert.True(gc.overlayMenu.shootButton.activeSelf);

        Commands.Click("GameControl.ShootSelected");
        Assert.Equal(GameStage.Shooting, gc.gameStage);
        Assert.True(Play.Tile(4, 4).castingHighlight && Play.Tile(4, 1).castingHighlight);
        Assert.False(Play.Tile(5, 1).castingHighlight); // behind the wall

        Commands.Tap(2, 4); // the Hall Door cannot be shot
        Assert.DoesNotContain("Shooting At", Play.Log());
        Commands.Tap(4, 4);
        Assert.Contains("Knight Shooting At Skeleton Archer", Play.Log());
        Assert.Contains("Using Spear to shoot. Combat dice: 2", Play.Log());
        Assert.Contains("Removing item: Spear", Play.Log());
        Assert.Null(knight.GetItemOfType(ItemType.Spear));
        Commands.Wait(10);
        Assert.Equal(GameStage.WaitingOrder, gc.gameStage);
        Assert.False(knight.CanShootThisTurn());
    }

    [Fact]
    public void TappingAPieceOrACounterShowsItsCardAndTheMenusListWhatItHas()
    {
        GameControl gc = Play.StartLevel(0);
        ModelInfo card = gc.infoPanel.defendingModelInfo;

        Commands.Tap(3, 3);
        Assert.Equal("Weapon Rack", card.nameText.text);
        ((AutoOpeningDoor)Play.Piece("Guard Room Door")).OpenAndRevealRoom();
        Commands.Wait(0.1f);
        Commands.Tap(2, 7);
        Assert.Equal("Orc Warlord", card.nameText.text);
        Assert.StartsWith("Combat: 4\nDefence: 3\n", card.statsText.text);

        Assert.True(gc.overlayMenu.heroCounter4.gameObject.activeSelf);
        Assert.Equal(Color.white, gc.overlayMenu.heroCounter1.color);
        Assert.Equal(Color.gray, gc.overlayMenu.heroCounter2.color);
        Commands.Click("OverlayMenu.ShowHeroInfo", "1");
        Assert.Equal("Dwarf", card.nameText.text);
        Assert.StartsWith("Combat: 4\nDefence: 3\nMoves: 6\nMind: 3\nWounds: 0/7", card.statsText.text);

        EndTurns(3);
        Assert.Equal("Wizard", gc.selectedModelPiece.modelName);
        Commands.Click("AbilitiesMenu.ShowMenu");
        Assert.Contains("Magister - May cast one more minor spell each turn.", gc.abilitiesMenu.textField.text);

        RectTransform log = gc.overlayMenu.infoLog.GetComponent<RectTransform>();
        Assert.True(gc.overlayMenu.infoLogHidden);
        Commands.Click("OverlayMenu.ToggleInfoLogTab");
        Commands.Wait(0.8f);
        Assert.False(gc.overlayMenu.infoLogHidden);
        Assert.Equal(-96, log.anchoredPosition.x, 3);
        Commands.Click("OverlayMenu.ToggleInfoLogTab");
        Commands.Wait(0.8f);
        Assert.Equal(96, log.anchoredPosition.x, 3);
    }

    // ---------------------------------------------------------------- rules

    [Fact]
    public void PathsAndReachableTilesOfOneAndFourTilePieces()
    {
        GameControl gc = Play.StartLevel(0, 1, "firstRun=1", "KnightBroadSword=1", "KnightPlatemail=1");
        Hero knight = gc.heroes[0];

        // Platemail costs four of the Knight's seven moves; walls, furniture and heroes block
        Assert.Equal(3, knight.GetRemainingMovesThisTurn());
        AssertTiles(knight.GetListOfValidMoveTiles(), (0, 1), (1, 2), (0, 0), (0, 2), (1, 3), (2, 2), (0, 3), (2, 3), (3, 2));
        Assert.Equal(3, knight.GetShortestPathToTile(Play.Tile(3, 2)).Count);
        Assert.Null(knight.GetShortestPathToTile(Play.Tile(3, 3)));
        Assert.Null(knight.GetShortestPathToTile(Play.Tile(2, 1)));
        Assert.Null(knight.GetShortestPathToTile(Play.Tile(3, 1)));
        Assert.Null(knight.GetShortestPathToTile(Play.Tile(1, 4)));
        // a royal chest costs four more
        Treasure chestCard = gc.treasureMenu.treasureCards.First(t => t.item && t.item.GetComponent<Item>().itemType == ItemType.RoyalTreasureChest);
        knight.AddItemToInventory(chestCard.item);
        Assert.Equal(0, knight.GetRemainingMovesThisTurn());
        Assert.Empty(knight.GetListOfValidMoveTiles());

        // The maps hold no four-tile piece: one set on the corner of 0,2 1,2 0,3 1,3 takes them
        // as the game places its pieces, and its Create action fires when it appears.
        GameObject go = new GameObject("Giant");
        go.transform.SetParent(gc.currentMap.transform.Find("Entry Hall"), false);
        go.transform.localPosition = new Vector3(0.5f, 0, 2.5f);
        ModelPiece giant = go.AddComponent<ModelPiece>();
        giant.modelName = "Giant";
        giant.modelPieceType = ModelPieceType.enemy;
        giant.tileSize = 4;
        giant.movement = 4;
        TriggerAction appear = go.AddComponent<TriggerAction>();
        appear.triggerActionType = TriggerActionType.Create;
        appear.actionType = actionType.ChangeObjective;
        appear.objectiveText = "A giant!";
        Commands.Wait(Frames.FrameTime);
        Assert.Equal("A giant!", gc.currentMap.mapObjectivePrompt);
        giant.ResetTurn();

        Assert.Equal(Play.Tile(0, 3), giant.currentTiles[0]);
        Assert.Equal(4, giant.currentTiles.Count);
        // one step east fits; the next would need the rack's tile, south the heroes'
        AssertTiles(giant.GetListOfValidMoveTiles(), (1, 3));
        Assert.Equal(new[] { Play.Tile(1, 3) }, giant.GetShortestPathToTile(Play.Tile(2, 2)));
        Assert.Null(giant.GetShortestPathToTile(Play.Tile(3, 2)));
    }

    [Fact]
    public void LineOfSightAndWhatMayBeShot()
    {
        GameControl gc = Play.StartLevel(1, 1, "UnlockedLevel=1");
        ModelPiece knight = gc.heroes[0], archer = Play.Piece("Skeleton Archer");

        Assert.Equal(ShootingLOSType.Clear, archer.GetLineOfSightToTile(Play.Tile(0, 4)));
        Assert.Equal(ShootingLOSType.Furniture, archer.GetLineOfSightToTile(Play.Tile(4, 0))); // the table
        Assert.Equal(ShootingLOSType.Blocked, knight.GetLineOfSightToTile(Play.Tile(0, 4))); // the bookcase
        Assert.Equal(ShootingLOSType.Blocked, knight.GetLineOfSightToTile(Play.Tile(4, 0))); // the Dwarf
        Assert.Equal(ShootingLOSType.Blocked, Play.Piece("Elshara").GetLineOfSightToTile(Play.Tile(4, 1))); // a wall
        // the Knight's short range ends at 4.5 tiles
        Assert.DoesNotContain(Play.Tile(4, 4), knight.GetTilesInShootingRange());
        Assert.False(knight.CanShoot(archer));

        // a crossbow cannot shoot the Knight once he stands beside it
        Commands.Tap(3, 4);
        Commands.Tap(3, 4);
        Commands.Wait(4);
        Assert.True(At(knight, 3, 4));
        Assert.False(archer.CanShoot(knight));
        Assert.True(archer.CanShoot(gc.heroes[2]));
    }

    [Fact]
    public void WhoMayFightWhom()
    {
        GameControl gc = Play.StartLevel(0);
        Hero knight = gc.heroes[0];
        Commands.Tap(1, 3);
        Commands.Tap(1, 3);
        Commands.Wait(2);
        ModelPiece orc = Play.Piece("Orc"), rack = Play.Piece("Weapon Rack");

        Assert.True(knight.CanFight(orc, true));
        Assert.False(knight.CanFight(orc)); // not beside him
        Assert.False(knight.CanFight(gc.heroes[1], true));
        Assert.False(knight.CanFight(rack, true));
        Assert.False(orc.CanFight(knight, true)); // it has only just woken
        Assert.Equal(orc, orc.currentTiles[0].GetDefenderOnThisTile(knight));
        Assert.Equal(knight, Play.Tile(1, 3).GetDefenderOnThisTile(orc));
        Assert.Null(Play.Tile(3, 3).GetDefenderOnThisTile(knight));
        Assert.Null(Play.Tile(1, 3).GetDefenderOnThisTile(gc.heroes[1]));
    }

    [Fact]
    public void AMobOfZombiesAddsDiceAndAHeroBlocksWithFiveOrSix()
    {
        Hero elf = ElfBesideTheZombieWithTheLeverPulled(4);
        elf.GetItemOfType(ItemType.PotionOfResilience).UseItem();
        Play.gc.EnemyFightInitated((EnemyMinion)Play.Piece("Zombie Troll"), elf);

        Assert.Contains("Zombie Troll attacks with the mob. Combat dice: +1", Play.Log());
        Assert.Contains("Elf is affected by Potion of Resilience. Defence dice: +2", Play.Log());
        Assert.Null(elf.GetItemEffectType(ItemType.PotionOfResilience));
        AssertHits(5, 6);
    }

    [Fact]
    public void TheLeverWakesTheShrineWhereEachClassTakesWoundsByItsOwnRule()
    {
        GameControl gc = Play.StartLevel(1, 1, "UnlockedLevel=1");
        Commands.Tap(2, 4);
        Commands.Tap(2, 4);
        Commands.Wait(4);
        Assert.True(At(gc.heroes[0], 2, 4));
        ((TriggerPoint)Play.Piece("Lever")).FireTrigger();
        Commands.Wait(1);

        // its actions: the Shrine shown and its door opened, the Mummy made, the portcullis
        // removed, a new objective and a tutorial card
        Assert.True(At(Play.Piece("Ogre"), 2, 11));
        Assert.Null(Play.Piece("Shrine Door"));
        Assert.True(At(Play.Piece("Mummy"), 0, 11));
        Assert.Null(Play.Piece("Portcullis"));
        Assert.StartsWith("The portcullis is up.", gc.currentMap.mapObjectivePrompt);
        Assert.Equal("Trigger Points", gc.tutorialMenu.cardName.text);

        // Ogre (and Orc) by hit points; a wound fires the Ogre's Hurt action
        ModelPiece ogre = Play.Piece("Ogre");
        gc.ProcessCombatEffect(ogre.AddWounds(1), ogre);
        Assert.StartsWith("The wounded Ogre bellows", gc.currentMap.mapObjectivePrompt);
        Assert.Equal(WoundEffects.Destroyed, ogre.AddWounds(2));
        Assert.Empty(Play.Tile(2, 11).occupyingModelPieces);
        // Zombie and Mummy only by three hits at once
        foreach (string name in new[] { "Zombie", "Mummy" })
        {
            ModelPiece undead = Play.Piece(name);
            Assert.Equal(WoundEffects.Nothing, undead.AddWounds(2));
            Assert.Equal(WoundEffects.Destroyed, undead.AddWounds(3));
        }
        // skeletons: boned by two, destroyed by three
        Assert.Equal(WoundEffects.Nothing, Play.Piece("Skeleton Warrior").AddWounds(1));
        Assert.Equal(WoundEffects.Boned, Play.Piece("Skeleton Warrior").AddWounds(2));
        Assert.Equal(WoundEffects.Destroyed, Play.Piece("Skeleton Archer").AddWounds(3));
        Commands.Wait(Frames.FrameTime);
        Assert.IsType<PileOfBonesToken>(Play.Tile(3, 8).occupyingModelPieces.Single());
        // the troll's wounds add up, less a hit on each regeneration roll of 5 or 6
        ModelPiece troll = Play.Piece("Zombie Troll");
        int wounds = 0, healed = 0;
        while (troll)
        {
            WoundEffects effect = troll.AddWounds(1);
            bool regenerated = Play.Log().EndsWith("reduce one wound.\n\n");
            healed += regenerated ? 1 : 0;
            wounds += regenerated ? 0 : 1;
            Assert.Equal(wounds >= 4 ? WoundEffects.Destroyed : wounds > 0 ? WoundEffects.Wounded : WoundEffects.Nothing, effect);
        }
        Assert.Equal(4, wounds);
        Assert.True(healed > 0);
        // a hero is wounded, then crippled, and stays on the board
        Hero wizard = gc.heroes[3];
        Assert.Equal(WoundEffects.Wounded, wizard.AddWounds(1));
        Assert.Equal(WoundEffects.Crippled, wizard.AddWounds(3));
        Assert.True(At(wizard, 3, 0));
        Assert.DoesNotContain(wizard, gc.GetActiveHeroes());
    }

    static Hero ElfBesideTheZombieWithTheLeverPulled(int seed)
    {
        GameControl gc = Play.StartLevel(1, seed, "UnlockedLevel=1", "firstRun=1", "ElfShortSword=1", "ElfPotionOfResilience=1");
        EndTurns(2);
        Hero elf = gc.heroes[gc.currentHero];
        // around the trap and through the Hall Door to the Zombie's side
        foreach ((int x, int z) in new[] { (1, 2), (2, 4), (2, 6) })
        {
            Commands.Tap(x, z);
            Commands.Tap(x, z);
            Commands.Wait(2.5f);
        }
        Assert.True(At(elf, 2, 6));
        // no hero can reach the lever on the first turn: it is pulled as a hero's step pulls it
        ((TriggerPoint)Play.Piece("Lever")).FireTrigger();
        Commands.Wait(1);
        return elf;
    }

    // ---------------------------------------------------------------- helpers

    static bool At(ModelPiece piece, int x, int z)
    {
        return piece.currentTiles[0] == Play.Tile(x, z) && Vector3.Distance(piece.transform.position, Play.Tile(x, z).transform.position) < 0.01f;
    }

    static void AssertTiles(List<FloorTile> tiles, params (int x, int z)[] expected)
    {
        Assert.Equal(expected.Select(e => Play.Tile(e.x, e.z)).OrderBy(t => t.name), tiles.OrderBy(t => t.name));
    }

    /// <summary>Ends the turns of that many heroes by tapping the prompt.</summary>
    static void EndTurns(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Commands.Click("GameControl.ConfirmFightOrEnd");
            Commands.Wait(1.1f);
        }
    }

    /// <summary>
    /// The last roll's hits as logged must follow the rule (an attack die of 4 or more hits unless
    /// the defence die beside it reaches block), and these dice must tell it from otherBlock.
    /// </summary>
    static void AssertHits(int block, int otherBlock)
    {
        string[] lines = Play.Log().Split('\n');
        List<int> Dice(string marker) => lines.Last(l => l.Contains(marker)).Split(": ")[1]
            .Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
        List<int> attack = Dice("rolls attack dice"), defence = Dice("rolls defence dice");
        int Hits(int b) => attack.Where((a, i) => a >= 4 && (i >= defence.Count || defence[i] < b)).Count();
        int logged = int.Parse(Regex.Match(lines.Last(l => l.StartsWith("Combat result")), "Hits: (\\d+)").Groups[1].Value);
        Assert.Equal(Hits(block), logged);
        Assert.True(Hits(otherBlock) != logged, "these dice do not tell the rule apart: choose another seed");
    }
}
