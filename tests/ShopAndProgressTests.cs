/*
 * Drives a started game only through button clicks, board taps and waits, then checks the hero
 * shop, party gold, quest wins and losses, and the PlayerPrefs that carry loadouts and progress
 * from one quest to the next. Each test starts a seeded game through Play, sometimes with
 * "name=value" prefs set in advance. It then acts through Commands and reads the results from
 * GameControl's state, the menus' texts, the game log and PlayerPrefs. Move, EndTurns, WaitFor and
 * Warning wrap the taps, turn ends, polling and warning text that the tests repeat.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 3, 14 and 15: the hero shop and party gold, winning a quest, losing one.</summary>
public class ShopAndProgressTests
{
    [Fact]
    public void TheShopSellsToTheShownHeroWhoTakesItOntoTheNextBoard()
    {
        // Party gold starts at 500, and buying the Platemail below spends all of it, so the
        // refused Battle Axe purchase later is tested at exactly zero gold.
        GameControl gc = Play.Start(1, "PartyGold=500");
        HeroShop shop = gc.heroShop;
        Commands.Click("HeroShop.ShowMenu");
        // Opening the shop puts the game into Setup, and the shop starts on the Knight.
        Assert.Equal(GameState.Setup, gc.gameState);
        Assert.Equal("Knight", shop.modelInfo.nameText.text);
        Assert.Contains("Defence: 4", shop.modelInfo.statsText.text);
        Assert.Equal("Party Gold: 500", shop.partyGoldText.text);

        Commands.Click("HeroShop.SelectArmor", "3");
        // A click on a spare armour button after a real one must leave the Platemail selection
        // showing in the item panel.
        Commands.Click("HeroShop.SelectArmor", "7"); // a spare button
        Assert.Equal("Platemail", shop.itemPanel.itemNameText.text);
        Commands.Click("ItemPanel.BuyItem");
        Assert.Equal(0, PlayerPrefs.GetInt("PartyGold"));
        Assert.Equal("Party Gold: 0", shop.partyGoldText.text);
        // the card reads the loadout: platemail's 4 dice, shield and helmet
        Assert.Contains("Defence: 6", shop.modelInfo.statsText.text);

        Commands.Click("HeroShop.SelectWeapon", "1");
        Assert.Equal("Battle Axe", shop.itemPanel.itemNameText.text);
        Commands.Click("ItemPanel.BuyItem");
        // At zero gold the Battle Axe purchase is refused with a warning, and neither the Knight's
        // starting items nor the gold change.
        Assert.Equal("Not enough Party Gold to buy Battle Axe", Warning(shop));
        Assert.DoesNotContain(shop.model.startingItems, i => i.GetComponent<Item>().itemType == ItemType.BattleAxe);
        Assert.Equal(0, PlayerPrefs.GetInt("PartyGold"));

        // Two NextHero clicks move the shop from the Knight to the Elf. The second test relies on
        // the same order.
        Commands.Click("HeroShop.NextHero");
        Commands.Click("HeroShop.NextHero");
        Assert.Equal("Elf", shop.modelInfo.nameText.text);
        // After these two toggles the Elf is saved with Fire on and Water off, as the ElfFire and
        // ElfWater prefs show below.
        Commands.Click("HeroShop.ToggleMagicSchool", "Fire");
        Commands.Click("HeroShop.ToggleMagicSchool", "Water");
        // Hiding the shop writes each loadout to PlayerPrefs under hero-plus-item and
        // hero-plus-school keys. The one-second wait gives the menu time to close before
        // activeSelf is read.
        Commands.Click("HeroShop.HideMenu");
        Commands.Wait(1);
        Assert.False(shop.gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("KnightPlatemail"));
        Assert.Equal(1, PlayerPrefs.GetInt("ElfFire"));
        Assert.Equal(0, PlayerPrefs.GetInt("ElfWater"));

        // The level is built from the saved prefs, so the Knight carries the bought Platemail and
        // all three of the Elf's spells come from the Fire school.
        Play.ChooseLevel(0);
        Assert.Contains(Play.Piece("Knight").currentItems, i => i.itemType == ItemType.Platemail);
        ModelPiece elf = Play.Piece("Elf");
        Assert.Equal(3, elf.spellList.Count);
        Assert.All(elf.spellList, s => Assert.Equal(MagicSchool.Fire, s.magicSchool));
    }

    /// <summary>
    /// Setting firstRun skips the default loadouts, so the prefs given here are the heroes' whole
    /// loadouts.
    /// </summary>
    [Fact]
    public void TheShopKeepsTheSchoolRulesLoadsCountsAndKeepsGoldAtZero()
    {
        // no first run: the loadouts are these prefs
        GameControl gc = Play.Start(1, "firstRun=1", "ElfPotion=2", "ElfWater=1",
            "WizardFire=1", "WizardAir=1", "WizardEarth=1");
        HeroShop shop = gc.heroShop;
        Commands.Click("HeroShop.ShowMenu");
        Commands.Click("HeroShop.ToggleMagicSchool", "Fire"); // the Knight has no magic
        // Toggling a school on a hero with no magic leaves his school list empty.
        Assert.Empty(shop.model.magicSchools);

        Commands.Click("HeroShop.NextHero");
        Commands.Click("HeroShop.NextHero");
        // ElfPotion=2 loads two Potion items into the Elf's shop model.
        Assert.Equal(2, shop.model.startingItems.Count(i => i.GetComponent<Item>().itemType == ItemType.Potion));
        Commands.Click("HeroShop.ToggleMagicSchool", "Fire");
        // With both Fire and Water on, the Elf breaks the one-school rule. NextHero is refused,
        // the shop stays on the Elf with a warning, and HideMenu is refused too.
        Commands.Click("HeroShop.NextHero");
        Assert.Equal("Elf", shop.model.modelName);
        Assert.Equal("Elf must have only one school of magic selected", Warning(shop));
        Commands.Click("HeroShop.HideMenu");
        Commands.Wait(1);
        Assert.True(shop.gameObject.activeSelf);

        // Turning Water off leaves the Elf valid, so the shop can move on to the Wizard, who
        // already has Fire, Air and Earth.
        Commands.Click("HeroShop.ToggleMagicSchool", "Water");
        Commands.Click("HeroShop.NextHero");
        // Adding Water gives the Wizard four schools, so hiding is refused with the three-school
        // warning and WizardWater is never saved.
        Commands.Click("HeroShop.ToggleMagicSchool", "Water");
        Commands.Click("HeroShop.HideMenu");
        Commands.Wait(1);
        Assert.True(shop.gameObject.activeSelf);
        Assert.Equal("Wizard must have 3 schools of magic selected", Warning(shop));
        Assert.Equal(0, PlayerPrefs.GetInt("WizardWater"));

        // Toggling Water off again brings the Wizard back to three schools, so the menu closes and
        // the Elf's Fire-only choice is saved.
        Commands.Click("HeroShop.ToggleMagicSchool", "Water");
        Commands.Click("HeroShop.HideMenu");
        Commands.Wait(1);
        Assert.False(shop.gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("ElfFire"));
        Assert.Equal(0, PlayerPrefs.GetInt("ElfWater"));

        // RemovePartyGold returns the gold that is left and stops at zero: taking 50 from 0 gives
        // 0, not -50.
        Assert.Equal(0, shop.RemovePartyGold(50));
        Assert.Equal(0, PlayerPrefs.GetInt("PartyGold"));
    }

    [Fact]
    public void WinningKeepsTheItemsAddsTheGoldAndOpensTheNextLevel()
    {
        // seed 69: the Dwarf finds 50 gold, the Knight's thrown spear destroys the Orc Warlord
        GameControl gc = Play.Start(69);
        Commands.Click("HeroShop.ShowMenu"); // the shop is left on the Knight
        Commands.Click("HeroShop.HideMenu");
        Commands.Click("LevelSelectMenu.ShowMenu");
        // Level 1 is still locked before any win, so selecting it loads no map.
        Commands.Click("LevelSelectMenu.SelectLevel", "1");
        Assert.Null(gc.currentMap); // locked
        Play.ChooseLevel(0);

        Commands.Click("GameControl.ConfirmFightOrEnd"); // the Knight waits
        Commands.Wait(1);
        Commands.Click("QuickSlotBar.QuickSlotTap", "0"); // the Dwarf searches the hall
        Commands.Wait(1);
        Commands.Click("TreasureMenu.HideMenu");
        EndTurns(4); // the search, then the Dwarf's, Elf's and Wizard's turns
        // Polls until the villain's turn has ended and interactions are allowed again.
        WaitFor(() => gc.gameState == GameState.HeroTurn && !gc.disableInteractions); // after the villain's turn
        Move(1, 3);
        Commands.Click("TutorialMenu.HideMenu");
        // A longer wait of 3 seconds lets the longer walk finish.
        Move(2, 5, 3);
        Commands.Tap(2, 5); // the Knight's buttons
        // The shot aimed at (2, 7) is the Knight's spear throw. The ten-second wait covers the
        // throw and its combat.
        Commands.Click("GameControl.ShootSelected");
        Commands.Tap(2, 7);
        Commands.Wait(10);
        Assert.Equal(GameState.PlayerWonEndGame, gc.gameState);

        // Confirming the win shows the completion narrative and saves progress. Gold is 150, which
        // is the 50 found plus the 100 reward. The thrown spear is not saved, and level 1 is
        // unlocked.
        Commands.Click("GameControl.ConfirmFightOrEnd");
        Assert.Equal("The Orc Outpost Completed", gc.narrativeMenu.sliderPanel.GetChild(0).GetComponentInChildren<Text>().text);
        Assert.Equal(150, PlayerPrefs.GetInt("PartyGold"));
        Assert.Equal(0, PlayerPrefs.GetInt("KnightSpear")); // thrown
        Assert.Equal(1, PlayerPrefs.GetInt("KnightBroadSword"));
        Assert.Equal(1, PlayerPrefs.GetInt("UnlockedLevel"));

        // Clicks through the narrative pages until the win menu appears. The click count is capped
        // at ten, so the loop ends even if the menu never opens.
        for (int i = 0; i < 10 && !gc.endGameWinMenu.gameObject.activeSelf; i++)
        {
            Commands.Click("NarrativeMenu.NextButton");
        }
        string won = gc.endGameWinMenu.titleText.text;
        Assert.Contains("Treasure found:\n\nJewels\n", won);
        Assert.Contains("Party Gold found: 50 Gold", won);
        Assert.Contains("Quest reward: 100 Gold", won);

        Commands.Click("GameControl.ShowMainMenu");
        // The newly unlocked level 1 can now be played, and the Knight starts it without the spear
        // he threw.
        Play.ChooseLevel(1);
        Assert.Equal(GameState.HeroTurn, gc.gameState);
        Assert.Equal("The Crypt of Elshara", gc.currentMap.mapName);
        Assert.DoesNotContain(Play.Piece("Knight").currentItems, i => i.itemType == ItemType.Spear);
    }

    [Fact]
    public void AnAvalancheOnAHeroLosesTheQuest()
    {
        // Starts the Crypt directly with seed 1, with level 1 already unlocked.
        GameControl gc = Play.StartLevel(1, 1, "UnlockedLevel=1");
        EndTurns(2);
        // the Elf goes round the pit trap, opens the Hall Door and steps in
        Move(1, 1);
        Move(1, 3);
        Move(1, 4);
        Move(2, 4, 3);
        Move(3, 5);
        EndTurns(2);
        WaitFor(() => gc.gameState == GameState.HeroTurn && !gc.disableInteractions);
        EndTurns(2);
        Move(4, 7, 3); // opens the Collapsing Gallery
        Move(5, 7);
        Random.InitState(4); // the cave-in check's two rolls match
        EndTurns(2);
        // The cave-in runs during the villain's turn, so the test polls for the loss instead of
        // using a fixed wait.
        WaitFor(() => gc.gameState == GameState.PlayerLostEndGame);
        Commands.Wait(1);
        Assert.StartsWith("Elf crippled by avalanche. Tap to dismiss.", gc.overlayMenu.promptText.text);

        // Confirming the loss opens the lose menu and returns the game to the Menu state.
        Commands.Click("GameControl.ConfirmFightOrEnd");
        Assert.True(gc.endGameLoseMenu.gameObject.activeSelf);
        Assert.Equal(GameState.Menu, gc.gameState);
    }

    [Fact]
    public void OneCrippledHeroLosesTheCryptAndAllCrippledLoseTheOutpost()
    {
        // the Crypt: CrippleOnlyOne. Each hero is one wound from crippled; the villain's turn
        // cripples one.
        GameControl gc = Play.StartLevel(1, 1, "UnlockedLevel=1");
        foreach (Hero hero in gc.heroes)
        {
            // A hero whose woundCounters reach hitPoints counts as crippled, so hitPoints - 1
            // leaves each hero one wound short of it.
            hero.woundCounters = hero.hitPoints - 1;
        }
        EndTurns(4);
        WaitFor(() => gc.gameState == GameState.PlayerLostEndGame);
        Commands.Wait(3);
        // Exactly one hero is crippled, which is enough to lose under the Crypt's rule.
        Assert.Single(gc.heroes, h => h.woundCounters >= h.hitPoints);
        Assert.Matches("^[A-Za-z]+ crippled. Tap to dismiss.", gc.overlayMenu.promptText.text);
        Commands.Click("GameControl.ConfirmFightOrEnd");
        Assert.True(gc.endGameLoseMenu.gameObject.activeSelf);

        // the Outpost: CrippleAll. With the others crippled, the Knight's search (seed 41) finds a
        // poison needle.
        gc = Play.StartLevel(0, 41);
        foreach (Hero hero in gc.heroes)
        {
            // Every hero but the Knight starts at hitPoints wounds and is already crippled. The
            // Knight's single wound from the needle then cripples the last hero.
            hero.woundCounters = hero.hitPoints - (hero.modelName == "Knight" ? 1 : 0);
        }
        Commands.Tap(1, 1); // the Knight's buttons
        Commands.Click("FeatsMenu.ShowMenu");
        Commands.Click("FeatPanel.PerformFeat"); // Search for Treasure
        Commands.Wait(2);
        Assert.Equal(GameState.PlayerLostEndGame, gc.gameState);
        Assert.StartsWith("All heroes crippled. Tap to dismiss.", gc.overlayMenu.promptText.text);
        Commands.Click("GameControl.ConfirmFightOrEnd");
        Assert.True(gc.endGameLoseMenu.gameObject.activeSelf);

        // a lost quest opens nothing
        Commands.Click("GameControl.ShowMainMenu");
        Commands.Click("LevelSelectMenu.ShowMenu");
        Commands.Click("LevelSelectMenu.SelectLevel", "1");
        // The lost quest unlocked nothing, so selecting level 1 is refused and the current map
        // stays at 0.
        Assert.Equal(0, gc.currentMapInt);
    }

    /// <summary>
    /// The first tap on a tile shows the path and the second walks it. The wait defaults to 2
    /// seconds, and callers pass 3 for longer walks.
    /// </summary>
    static void Move(int x, int z, float wait = 2)
    {
        Commands.Tap(x, z);
        Commands.Tap(x, z);
        Commands.Wait(wait);
    }

    /// <summary>
    /// Each hero's turn is ended with one confirm click, then a one-second wait before the next.
    /// </summary>
    static void EndTurns(int heroes)
    {
        for (int i = 0; i < heroes; i++)
        {
            Commands.Click("GameControl.ConfirmFightOrEnd");
            Commands.Wait(1);
        }
    }

    /// <summary>
    /// Polls in half-second steps up to the given number of seconds, so the default of 60 allows up
    /// to 120 polls. It then asserts the condition with the game log as the failure message, so a
    /// timeout shows what the game did.
    /// </summary>
    static void WaitFor(System.Func<bool> done, float seconds = 60)
    {
        for (float t = 0; t < seconds && !done(); t += 0.5f)
        {
            Commands.Wait(0.5f);
        }
        Assert.True(done(), Play.Log());
    }

    /// <summary>
    /// Reads the first Text under the shop's warning object.
    /// </summary>
    static string Warning(HeroShop shop)
    {
        return shop.warningMessage.GetComponentInChildren<Text>().text;
    }
}
