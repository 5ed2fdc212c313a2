/*
 * Drives the game from a fresh start into the first hero turn and checks the results through
 * GameControl fields, PlayerPrefs and the on-screen prompt. The first test checks the main menu
 * and the starting loadouts saved for each shop hero. The second test checks that a locked level
 * is refused, then follows level 0 through its scrolling, paged story to the heroes standing on
 * their spawn points.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartShowsTheMainMenuAndSavesTheShopLoadouts()
    {
        GameControl gc = Play.Start();

        Assert.Equal(GameState.Menu, gc.gameState);
        Assert.True(gc.mainMenu.activeInHierarchy);
        Assert.Equal(1, PlayerPrefs.GetInt("firstRun"));
        foreach (ModelPiece hero in gc.heroShop.heroes)
        {
            foreach (GameObject item in hero.startingItems)
            {
                // Each starting item is saved under the hero's internal name joined with the
                // item's type, and any positive count passes.
                Assert.True(PlayerPrefs.GetInt(hero.modelInternalName + item.GetComponent<Item>().itemType) > 0);
            }
        }
        Assert.Equal(1, PlayerPrefs.GetInt("Wizard" + MagicSchool.Fire));
    }

    [Fact]
    public void ALockedLevelIsRefusedAndLevelZeroStartsAfterItsStory()
    {
        GameControl gc = Play.Start();
        Commands.Click("LevelSelectMenu.ShowMenu");

        // On a fresh start level 1 is still locked, so choosing it must leave currentMap null.
        Commands.Click("LevelSelectMenu.SelectLevel", "1");
        Assert.Null(gc.currentMap);

        Commands.Click("LevelSelectMenu.SelectLevel", "0");
        Assert.Equal(GameState.NarrativeMenu, gc.gameState);
        Assert.Equal(2, gc.narrativeMenu.sliderPanel.childCount);

        // the story scrolls by dragging
        Transform panel = gc.narrativeMenu.sliderPanel;
        Commands.Wait(2);
        float before = panel.localPosition.y;
        Input.SetMouse(new Vector3(100, 100, 0), true);
        gc.narrativeMenu.InitialDrag();
        // The pointer moves 72 units up between InitialDrag and Dragging with the button held, and
        // the panel's y must rise with it.
        Input.SetMouse(new Vector3(100, 172, 0), true);
        gc.narrativeMenu.Dragging();
        Assert.True(panel.localPosition.y > before);
        Input.SetMouse(new Vector3(100, 172, 0), false);

        int pages = gc.currentMap.storyIntro.Count;
        // The story opens with two children, and each Next click adds one, so after click i the
        // panel holds i + 2. The loop runs pages - 1 times, and the extra click after it ends the
        // story.
        for (int i = 1; i < pages; i++)
        {
            Commands.Click("NarrativeMenu.NextButton");
            Assert.Equal(i + 2, panel.childCount);
        }
        Commands.Click("NarrativeMenu.NextButton");
        Commands.Wait(2);

        Assert.Equal(GameState.HeroTurn, gc.gameState);
        foreach (HeroSpawnPoint spawn in Object.FindObjectsOfType<HeroSpawnPoint>())
        {
            ModelPiece hero = gc.heroShop.heroes[spawn.heroSpawnPointInt];
            Vector3 at = Play.Piece(hero.modelName).transform.position;
            // Only x and z are compared, to 3 decimal places, so the piece's height is not
            // checked.
            Assert.Equal(spawn.transform.position.x, at.x, 3);
            Assert.Equal(spawn.transform.position.z, at.z, 3);
        }
        Assert.StartsWith(gc.heroes[0].modelName + "'s Turn - Tap a square", gc.overlayMenu.promptText.text);
    }
}
