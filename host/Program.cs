// The host: starts the game outside Unity (Unity's part, not the game's code): options, then typed commands.
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: builds the scene, runs its first frame, prints the screen, then reads commands from
/// standard input one a line and prints what each brings (see Commands). Options: --seed N for
/// repeatable dice, --prefs FILE for the PlayerPrefs file.
/// </summary>
internal static class Program
{
    public static int Main(string[] args)
    {
        string prefs = "playerprefs.txt";
        int? seed = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--seed" && i + 1 < args.Length && int.TryParse(args[i + 1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int s))
            {
                seed = s;
                i++;
            }
            else if (args[i] == "--prefs" && i + 1 < args.Length)
            {
                prefs = args[++i];
            }
            else
            {
                Console.Error.WriteLine("usage: Host [--seed N] [--prefs FILE]");
                return 2;
            }
        }

        Screen.width = 1280;
        Screen.height = 720;
        PlayerPrefs.filePath = prefs;
        if (seed.HasValue)
        {
            UnityEngine.Random.InitState(seed.Value);
        }

        Scene.Build();
        Commands.Wait(Frames.FrameTime);
        Commands.TakeOutput();
        Console.WriteLine(Commands.ScreenText());

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit")
            {
                break;
            }
            string output = Commands.Execute(line);
            if (output.Length > 0)
            {
                Console.WriteLine(output);
            }
        }
        return 0;
    }
}
