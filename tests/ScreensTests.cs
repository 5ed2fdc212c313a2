using UnityEngine;
using Xunit;

/// <summary>Jobs 17 to 19: the other screens, AR mode and the camera, driven as the host does.</summary>
public class ScreensTests
{
    [Fact]
    public void MenusTutorialCardsTableTopsMusicAndFrameTime()
    {
        GameControl gc = Play.Start();

        // the frame time is smoothed from 0: one frame reads a tenth of 1/60 s, later the full
        Assert.Contains(GUI.labels, l => l.text == "1.7 ms (600 fps)");

        // paused music does not move on to the next track; when a track ends the next one plays
        AudioSource music = Object.FindObjectOfType<MusicControl>().GetComponent<AudioSource>();
        AudioClip first = music.clip;
        Assert.True(music.isPlaying);
        Commands.Click("OptionsMenu.ShowMenu");
        Assert.True(gc.optionsMenu.gameObject.activeSelf);
        Commands.Click("MusicControl.ToggleMusic");
        Commands.Wait(6);
        Assert.False(music.isPlaying);
        Assert.Same(first, music.clip);
        Commands.Click("MusicControl.ToggleMusic");
        Assert.True(music.isPlaying);
        Assert.Same(first, music.clip);
        Commands.Wait(first.length);
        Assert.NotSame(first, music.clip);
        Assert.True(music.isPlaying);
        Assert.Contains(GUI.labels, l => l.text == "16.7 ms (60 fps)");

        // the table tops take turns
        Commands.Click("GameControl.ChangeTableTop");
        Assert.False(gc.tableTops[0].activeSelf);
        Assert.True(gc.tableTops[1].activeSelf);
        Commands.Click("GameControl.ChangeTableTop");
        Assert.True(gc.tableTops[0].activeSelf);
        Assert.False(gc.tableTops[1].activeSelf);
        Commands.Click("OptionsMenu.HideMenu");
        Assert.False(gc.optionsMenu.gameObject.activeSelf);

        // the rule book fades in, and fades out before it hides
        Commands.Click("RuleBookMenu.ShowMenu");
        Commands.Wait(1);
        Assert.Equal(1f, gc.ruleBookMenu.GetComponent<CanvasGroup>().alpha);
        Commands.Click("RuleBookMenu.HideMenu");
        Assert.True(gc.ruleBookMenu.gameObject.activeSelf);
        Commands.Wait(1);
        Assert.False(gc.ruleBookMenu.gameObject.activeSelf);

        // the tutorial pages wrap both ways; showing it again stops a hide still fading
        TutorialCard[] cards = gc.tutorialMenu.cards;
        Commands.Click("TutorialMenu.ShowTutorial");
        Assert.Equal(cards[0].cardName, gc.tutorialMenu.cardName.text);
        Commands.Click("TutorialMenu.PrevCard");
        Assert.Equal(cards[cards.Length - 1].cardName, gc.tutorialMenu.cardName.text);
        Assert.Equal(cards[cards.Length - 1].cardDescription, gc.tutorialMenu.cardDescription.text);
        Commands.Click("TutorialMenu.NextCard");
        Commands.Click("TutorialMenu.NextCard");
        Assert.Equal(cards[1].cardName, gc.tutorialMenu.cardName.text);
        Commands.Click("TutorialMenu.HideMenu");
        Commands.Click("TutorialMenu.ShowTutorial");
        Commands.Wait(1);
        Assert.True(gc.tutorialMenu.gameObject.activeSelf);
        Commands.Click("TutorialMenu.HideMenu");
        Commands.Wait(1);
        Assert.False(gc.tutorialMenu.gameObject.activeSelf);

        // the Loose Flagstone shows its card when the Knight walks over it
        Play.ChooseLevel(0);
        Commands.Tap(1, 3);
        Commands.Tap(1, 3);
        Commands.Wait(2);
        Assert.True(gc.tutorialMenu.gameObject.activeSelf);
        Assert.Equal(cards[1].cardName, gc.tutorialMenu.cardName.text);
    }

    [Fact]
    public void ARModeShrinksTheWorldPlacesTheBoardPlaysAndLeaves()
    {
        GameControl gc = Play.Start();
        Camera mainCamera = Camera.main;
        ParticleSystem candle = gc.tutorialTableObjects.GetComponentInChildren<ParticleSystem>();

        Commands.Click("ARModeMenu.StartARMode");
        Assert.Equal(0.05f, gc.worldScale, 6);
        Assert.Equal(0.05f, gc.gameWorld.localScale.x, 6);
        Assert.Equal(0.05f, gc.gameWorld.localScale.z, 6);
        Assert.False(mainCamera.gameObject.activeInHierarchy);
        Assert.NotSame(mainCamera, Camera.main);
        Assert.True(gc.aRModeMenu.aRshadowPlane.activeInHierarchy);
        Assert.All(gc.tableTops, t => Assert.False(t.activeSelf));
        Assert.Equal(0.05f, candle.main.startSizeMultiplier, 6);
        Assert.Equal(0.25f, candle.main.startSpeedMultiplier, 6);
        Assert.Equal(0.05f, candle.shape.radius, 6);

        // the board goes where the centre of the view meets the seen plane, level and side-on
        Transform arCamera = Camera.main.transform;
        arCamera.position = new Vector3(1, 2, -3);
        arCamera.rotation = Quaternion.Euler(45, 90, 0);
        Commands.Click("ARModeMenu.PositionBoard");
        Assert.True(Vector3.Distance(new Vector3(3, 0, -3), gc.gameWorld.position) < 0.001f);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0, 180, 0), gc.gameWorld.rotation), 2);

        // play at that scale: a two-square move, a door and a trigger on the shrunk, turned board
        Play.ChooseLevel(0);
        ParticleSystem selected = gc.selectedCharEffect.GetComponent<ParticleSystem>();
        Assert.Equal(0.05f, selected.main.startSizeMultiplier, 6);
        FloorTile door = Play.Tile(1, 3);
        Commands.Tap(door.transform.position.x, door.transform.position.z);
        Commands.Tap(door.transform.position.x, door.transform.position.z);
        Commands.Wait(2);
        Assert.Contains(door, Play.Piece("Knight").currentTiles);
        Assert.Contains("Knight moves 2 squares.", Play.Log());
        Assert.Contains("The door opens to another room.", Play.Log());
        Assert.Equal(gc.tutorialMenu.cards[1].cardName, gc.tutorialMenu.cardName.text);
        // switched on again after the move, the selection effect is not shrunk twice
        Assert.True(gc.selectedCharEffect.activeInHierarchy);
        Assert.Equal(0.05f, selected.main.startSizeMultiplier, 6);

        Commands.Click("ARModeMenu.ExitARMode");
        Assert.Equal(1f, gc.worldScale);
        Assert.Equal(Vector3.one, gc.gameWorld.localScale);
        Assert.Equal(Vector3.zero, gc.gameWorld.position);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, gc.gameWorld.rotation), 2);
        Assert.Same(mainCamera, Camera.main);
        Assert.False(arCamera.gameObject.activeInHierarchy);
        Assert.False(gc.aRModeMenu.aRshadowPlane.activeInHierarchy);
        Assert.False(gc.aRModeMenu.gameObject.activeSelf);
        Assert.True(gc.tableTops[0].activeSelf);
        Assert.Equal(1f, candle.main.startSizeMultiplier, 5);
        Assert.Equal(1f, selected.main.startSizeMultiplier, 5);
        Assert.Equal(GameState.Menu, gc.gameState);
        Assert.True(gc.mainMenu.activeSelf);
    }

    [Fact]
    public void CameraShowsTheMenuFollowsMovesAndFightsPansAndZooms()
    {
        GameControl gc = Play.Start();
        Camera cam = Camera.main;
        CameraControl control = cam.GetComponent<CameraControl>();
        Commands.Wait(1);
        Assert.True(Vector3.Distance(control.menuView.position, cam.transform.position) < 0.01f);

        // while the Knight walks, the camera follows him
        Play.ChooseLevel(0);
        ModelPiece knight = Play.Piece("Knight");
        Commands.Tap(1, 3);
        Commands.Tap(1, 3);
        Commands.Wait(2);
        Assert.True(Vector3.Distance(knight.transform.position + control.positionOffset, cam.transform.position) < 0.2f);
        Commands.Click("TutorialMenu.HideMenu");

        // in a fight it frames the middle of the two pieces
        Commands.Tap(1, 5);
        Commands.Tap(1, 5);
        Commands.Wait(2);
        Commands.Tap(1, 6);
        ModelPiece orc = gc.defendingModelPiece;
        Vector3 middle = (knight.transform.position + orc.transform.position) / 2 + control.positionOffset;
        Commands.Wait(1.2f);
        Assert.True(Vector3.Distance(middle, cam.transform.position) < 0.01f);
        for (int i = 0; i < 30 && gc.disableInteractions; i++)
        {
            Commands.Wait(0.5f);
        }
        Commands.Wait(1);

        // a drag keeps the grabbed spot under the finger: 144 pixels are 2 units at size 5
        Vector3 before = cam.transform.position;
        Commands.Drag(640, 360, 784, 360);
        Assert.Equal(before.x - 2, cam.transform.position.x, 2);
        Assert.Equal(before.z, cam.transform.position.z, 2);
        Commands.Drag(640, 360, 2800, 360);
        Assert.True(cam.transform.position.x < before.x - 10);
        Assert.True(Vector3.Distance(Vector3.zero, cam.transform.position) < 20);

        // a pinch zooms by the relative change of the fingers' spread, between sizes 2 and 5
        Commands.Pinch(100, 200);
        Assert.Equal(4.281f, cam.orthographicSize, 2);
        Commands.Pinch(1000, 10);
        Assert.Equal(5f, cam.orthographicSize);
        Commands.Pinch(50, 1000);
        Assert.Equal(2f, cam.orthographicSize);
    }
}
