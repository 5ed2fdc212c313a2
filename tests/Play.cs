using System.IO;
using UnityEngine;

/// <summary>
/// Starts the host's scene for a test as the host does: a fresh scene, its own PlayerPrefs file
/// and seeded dice, then drives it with the host's commands.
/// </summary>
static class Play
{
    public static GameControl gc;

    /// <summary>The main menu after the first frame; prefs are lines of key=value to start with.</summary>
    public static GameControl Start(int seed = 1, params string[] prefs)
    {
        Frames.Reset();
        string file = Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + System.Environment.ProcessId + ".txt");
        File.WriteAllLines(file, prefs);
        PlayerPrefs.filePath = file;
        Random.InitState(seed);
        gc = Scene.Build();
        Commands.Wait(Frames.FrameTime);
        Commands.TakeOutput();
        return gc;
    }

    /// <summary>Chooses the level and pages through its story to the first hero's turn.</summary>
    public static GameControl StartLevel(int level, int seed = 1, params string[] prefs)
    {
        Start(seed, prefs);
        ChooseLevel(level);
        return gc;
    }

    /// <summary>From the menu: chooses the level and pages through its story to the first hero's turn.</summary>
    public static void ChooseLevel(int level)
    {
        Commands.Click("LevelSelectMenu.ShowMenu");
        Commands.Click("LevelSelectMenu.SelectLevel", level.ToString());
        for (int i = 0; i < 10 && gc.narrativeMenu.gameObject.activeSelf; i++)
        {
            Commands.Click("NarrativeMenu.NextButton");
        }
        Commands.Wait(2);
    }

    /// <summary>The tile at map square x, z wherever the game world is placed and scaled.</summary>
    public static FloorTile Tile(int x, int z)
    {
        Vector3 at = gc.gameWorld.position + gc.gameWorld.rotation * new Vector3(x, 0, z) * gc.worldScale;
        return gc.currentMap.allFloorTiles.Find(t => Vector3.Distance(t.transform.position, at) < 0.1f * gc.worldScale);
    }

    /// <summary>The piece of that name on the board.</summary>
    public static ModelPiece Piece(string name)
    {
        foreach (ModelPiece m in Object.FindObjectsOfType<ModelPiece>())
        {
            if (m.modelName == name) return m;
        }
        return null;
    }

    public static string Log()
    {
        return gc.overlayMenu.gameLogText.text;
    }
}
