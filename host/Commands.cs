// The host's input: turns typed commands into taps, button presses, drags, pinches and frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The player's hands: taps on the board, button presses, drags and pinches, the passing of time,
/// and a printout of the screen. Every frame run here also collects the game-log lines added and
/// the prompt whenever it changes; Execute returns them after each typed command.
/// </summary>
public static class Commands
{
    static GameControl gc;
    static string lastLog = "";
    static string lastPrompt = "";
    static readonly List<string> output = new List<string>();

    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>Runs one typed line and returns what to print: its result or error, then the
    /// game-log lines added and the prompt if it changed.</summary>
    public static string Execute(string line)
    {
        line = StripComment(line ?? "").Trim();
        if (line.Length == 0)
        {
            return "";
        }

        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        string command = words[0].ToLowerInvariant();
        string result = null;
        try
        {
            switch (command)
            {
                case "tap":
                    Need(words, 3, "tap X Z");
                    Tap(Number(words[1]), Number(words[2]));
                    break;
                case "click":
                    if (words.Length < 2) throw new ArgumentException("usage: click Type.Method [arg]");
                    Click(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null);
                    break;
                case "drag":
                    Need(words, 5, "drag X1 Y1 X2 Y2");
                    Drag(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4]));
                    break;
                case "pinch":
                    Need(words, 3, "pinch D1 D2");
                    Pinch(Number(words[1]), Number(words[2]));
                    break;
                case "wait":
                    Need(words, 2, "wait S");
                    Wait(Number(words[1]));
                    break;
                case "screen":
                    result = ScreenText();
                    break;
                case "quit":
                    break;
                default:
                    result = "error: unknown command '" + words[0] + "' (tap, click, drag, pinch, wait, screen, quit)";
                    break;
            }
        }
        catch (Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            Console.Error.WriteLine(e);
            result = "error: " + (e is ArgumentException ? "" : e.GetType().Name + ": ") + e.Message;
        }

        string collected = TakeOutput();
        if (result == null) return collected;
        return collected.Length == 0 ? result : result + "\n" + collected;
    }

    /// <summary>The game-log lines and prompt changes collected since the last call.</summary>
    public static string TakeOutput()
    {
        string text = string.Join("\n", output);
        output.Clear();
        return text;
    }

    /// <summary>A tap on the board at world (x, 0, z): the mouse goes down for one frame and up the
    /// next at that spot's screen point, then a few frames pass.</summary>
    public static void Tap(float x, float z)
    {
        Camera cam = Camera.main;
        if (cam == null) throw new InvalidOperationException("no active camera");
        Vector3 viewport = cam.WorldToViewportPoint(new Vector3(x, 0, z));
        Vector3 screen = new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, 0);
        Input.SetMouse(screen, true);
        Frame();
        Input.SetMouse(screen, false);
        Frame();
        for (int i = 0; i < 4; i++)
        {
            Frame();
        }
    }

    /// <summary>Presses a button that the screen shows: calls the public method on the active
    /// component of the type ("Type.Method", or "Type#N.Method" for the N-th active one in scene
    /// order), with no argument or one int, number, bool, enum or string argument; then a frame
    /// passes. A shown button or hint label must name the command ("click Type.Method [arg]", an
    /// int range as "0..N"). When no component of the type is active, the scene's hidden one is
    /// reached only by a shown label outside it, as a main-menu button opens its menu.</summary>
    public static void Click(string target, string arg = null)
    {
        Match m = Regex.Match(target ?? "", @"^([A-Za-z_][A-Za-z0-9_.]*?)(?:#(\d+))?\.([A-Za-z_][A-Za-z0-9_]*)$");
        if (!m.Success) throw new ArgumentException("click target must be Type.Method or Type#N.Method: " + target);
        string typeName = m.Groups[1].Value;
        int n = m.Groups[2].Success ? int.Parse(m.Groups[2].Value, Inv) : 1;
        string methodName = m.Groups[3].Value;

        Type type = FindType(typeName);
        if (type == null) throw new ArgumentException("no component type named " + typeName);

        List<Component> found = InScene(type, true);
        if (found.Count == 0)
        {
            found = InScene(type, false).Take(1).ToList();
        }
        if (found.Count == 0) throw new ArgumentException("no " + typeName + " in the scene");
        if (n < 1 || n > found.Count) throw new ArgumentException(typeName + "#" + n + ": there are " + found.Count);
        Component component = found[n - 1];
        if (!Shown(type, typeName + "." + methodName, arg, component))
        {
            throw new ArgumentException("no button shown presses " + target + (arg == null ? "" : " " + arg));
        }

        MethodInfo method;
        object[] args;
        if (!PickMethod(type, methodName, arg, out method, out args))
        {
            throw new ArgumentException("no public method " + typeName + "." + methodName + (arg == null ? " without an argument" : " taking '" + arg + "'"));
        }
        method.Invoke(component, args);
        Frame();
    }

    /// <summary>A drag across the screen in pixels over some frames; the story pages read it as
    /// their begin-drag and drag events while the story is shown.</summary>
    public static void Drag(float x1, float y1, float x2, float y2)
    {
        const int steps = 10;
        NarrativeMenu story = Object.FindObjectOfType<NarrativeMenu>();
        Vector3 from = new Vector3(x1, y1, 0), to = new Vector3(x2, y2, 0);

        Input.SetMouse(from, true);
        Frame();
        if (story) story.InitialDrag();
        for (int i = 1; i <= steps; i++)
        {
            Input.SetMouse(from + (to - from) * ((float)i / steps), true);
            if (story && story.gameObject.activeInHierarchy) story.Dragging();
            Frame();
        }
        Input.SetMouse(to, false);
        Frame();
        Frame();
    }

    /// <summary>Two fingers about the screen centre, spread from d1 to d2 pixels apart over some
    /// frames, then lifted.</summary>
    public static void Pinch(float d1, float d2)
    {
        const int steps = 10;
        Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        float last = d1;
        for (int i = 0; i <= steps + 1; i++)
        {
            float d = i == 0 ? d1 : d1 + (d2 - d1) * Math.Min(i, steps) / steps;
            TouchPhase phase = i == 0 ? TouchPhase.Began : i > steps ? TouchPhase.Ended : TouchPhase.Moved;
            Vector2 delta = Vector2.right * ((d - last) / 2f);
            Input.SetTouches(
                new Touch { fingerId = 0, position = centre + Vector2.right * (-d / 2f), deltaPosition = -delta, phase = phase },
                new Touch { fingerId = 1, position = centre + Vector2.right * (d / 2f), deltaPosition = delta, phase = phase });
            last = d;
            Frame();
        }
        Input.SetTouches();
        Frame();
    }

    /// <summary>Lets that many seconds of frames pass (rounded up to whole frames).</summary>
    public static void Wait(float seconds)
    {
        int frames = (int)Math.Ceiling(seconds / Frames.FrameTime - 1e-3);
        for (int i = 0; i < frames; i++)
        {
            Frame();
        }
    }

    /// <summary>The screen as text: the game state and stage, every active Text with its path (and
    /// each picture shown, as its sprite's name), the GUI labels, the tiles of each board highlight
    /// shown, and each piece on the board (name, tiles, facing, wounds, effects).</summary>
    public static string ScreenText()
    {
        StringBuilder sb = new StringBuilder();
        GameControl game = Game();
        if (game)
        {
            sb.Append("state: ").Append(game.gameState).Append(" / ").Append(game.gameStage).Append('\n');
        }

        foreach (Component c in InScene(typeof(UnityEngine.UI.Graphic), true))
        {
            if (c is UnityEngine.UI.Text label && !string.IsNullOrWhiteSpace(label.text))
            {
                sb.Append(PathOf(c.transform)).Append(": ").Append(OneLine(label.text)).Append('\n');
            }
            // A picture shows as its sprite's name; the blank ones of empty slots are left out.
            if (c is UnityEngine.UI.Image image && image.sprite && !image.sprite.name.StartsWith("Empty", StringComparison.Ordinal))
            {
                sb.Append(PathOf(c.transform)).Append(": [").Append(image.sprite.name).Append("]\n");
            }
        }

        Camera cam = Camera.main;
        if (cam)
        {
            Vector3 p = cam.transform.position;
            sb.Append("camera: ").Append(p.x.ToString("0.##", Inv)).Append(',').Append(p.y.ToString("0.##", Inv)).Append(',').Append(p.z.ToString("0.##", Inv))
                .Append(" size ").Append(cam.orthographicSize.ToString("0.##", Inv)).Append('\n');
        }

        foreach (var label in GUI.labels)
        {
            sb.Append("gui: ").Append(label.text).Append('\n');
        }

        if (game && game.currentMap)
        {
            var highlights = new (string, Func<FloorTile, GameObject>)[] { ("path", t => t.pathHighlight),
                ("reachable", t => t.movementHighlight), ("attack", t => t.attackHighlight), ("casting", t => t.castingHighlight) };
            foreach ((string kind, Func<FloorTile, GameObject> on) in highlights)
            {
                List<string> tiles = game.currentMap.allFloorTiles.Where(t => on(t)).Select(t => Coord(t.transform.position)).ToList();
                if (tiles.Count > 0) sb.Append("highlight ").Append(kind).Append(": ").Append(string.Join(" ", tiles)).Append('\n');
            }
            foreach (ModelPiece piece in game.currentMap.GetComponentsInChildren<ModelPiece>())
            {
                sb.Append(PieceText(piece)).Append('\n');
            }
        }
        return sb.ToString().TrimEnd('\n');
    }

    // ---------------------------------------------------------------- frames and output

    /// <summary>One frame; afterwards the new log lines and a changed prompt are collected. An
    /// exception thrown out of the frame (a tween's callback) is reported and play goes on, as
    /// Unity logs it and carries on.</summary>
    static void Frame()
    {
        Game();
        try
        {
            Frames.Step();
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("Exception: " + e);
            output.Add("error: " + e.GetType().Name + ": " + e.Message);
        }
        Collect();
    }

    static GameControl Game()
    {
        if (!gc)
        {
            gc = Object.FindObjectOfType<GameControl>();
            output.Clear();
            lastLog = LogText();
            lastPrompt = PromptText();
        }
        return gc;
    }

    static string LogText()
    {
        return gc && gc.overlayMenu && gc.overlayMenu.gameLogText ? gc.overlayMenu.gameLogText.text ?? "" : "";
    }

    static string PromptText()
    {
        return gc && gc.overlayMenu && gc.overlayMenu.promptText ? gc.overlayMenu.promptText.text ?? "" : "";
    }

    static void Collect()
    {
        if (!Game()) return;

        string log = LogText();
        if (log != lastLog)
        {
            foreach (string entry in Added(lastLog, log).Split(new[] { "\n\n" }, StringSplitOptions.None))
            {
                if (entry.Trim().Length > 0) output.Add("log: " + OneLine(entry));
            }
            lastLog = log;
        }

        string prompt = PromptText();
        if (prompt != lastPrompt)
        {
            output.Add("prompt: " + OneLine(prompt));
            lastPrompt = prompt;
        }
    }

    /// <summary>What was appended to the log, which keeps only its last characters and may have
    /// dropped the start of what was there before.</summary>
    static string Added(string before, string after)
    {
        for (int k = 0; k <= before.Length; k++)
        {
            if (after.StartsWith(before.Substring(k), StringComparison.Ordinal))
            {
                return after.Substring(before.Length - k);
            }
        }
        return after;
    }

    // ---------------------------------------------------------------- scene lookups

    /// <summary>Components of the type in scene order: down the scene's roots, then active ones
    /// found elsewhere. Active only, or (false) every one of the scene's roots, hidden included.</summary>
    static List<Component> InScene(Type type, bool activeOnly)
    {
        List<Component> list = new List<Component>();
        HashSet<Component> seen = new HashSet<Component>();
        foreach (GameObject root in Scene.roots)
        {
            if (root) Walk(root.transform, type, activeOnly, list, seen);
        }
        if (activeOnly)
        {
            foreach (Component c in Object.FindObjectsOfType<Component>())
            {
                if (type.IsInstanceOfType(c) && seen.Add(c)) list.Add(c);
            }
        }
        return list;
    }

    static void Walk(Transform t, Type type, bool activeOnly, List<Component> list, HashSet<Component> seen)
    {
        if (activeOnly && !t.gameObject.activeInHierarchy) return;
        foreach (Component c in t.GetComponents<Component>())
        {
            if (type.IsInstanceOfType(c) && seen.Add(c)) list.Add(c);
        }
        for (int i = 0; i < t.childCount; i++)
        {
            Walk(t.GetChild(i), type, activeOnly, list, seen);
        }
    }

    /// <summary>Whether a shown label names the command and argument, and lies within the
    /// component, or outside every component of the type.</summary>
    static bool Shown(Type type, string command, string arg, Component component)
    {
        List<Component> ofType = InScene(type, false);
        foreach (Component label in InScene(typeof(UnityEngine.UI.Text), true))
        {
            bool reaches = label.transform.IsChildOf(component.transform) || !ofType.Any(c => label.transform.IsChildOf(c.transform));
            foreach (Match m in Regex.Matches(((UnityEngine.UI.Text)label).text ?? "", @"click ([\w.]+)(?: ([^\s)]+))?"))
            {
                if (reaches && m.Groups[1].Value == command && Fits(arg, m.Groups[2])) return true;
            }
        }
        return false;
    }

    /// <summary>The argument the label names: none, the same word, or an int within "lo..hi".</summary>
    static bool Fits(string arg, Group named)
    {
        if (!named.Success || arg == null) return !named.Success && arg == null;
        string[] range = named.Value.Split(new[] { ".." }, StringSplitOptions.None);
        if (range.Length == 2 && int.TryParse(arg, NumberStyles.Integer, Inv, out int i))
        {
            return i >= int.Parse(range[0], Inv) && i <= int.Parse(range[1], Inv);
        }
        return string.Equals(arg, named.Value, StringComparison.OrdinalIgnoreCase);
    }

    static Type FindType(string name)
    {
        Assembly[] assemblies = { typeof(GameControl).Assembly, typeof(GameObject).Assembly, typeof(Commands).Assembly };
        foreach (Assembly a in assemblies)
        {
            foreach (Type t in a.GetTypes())
            {
                if (typeof(Component).IsAssignableFrom(t) && (t.Name == name || t.FullName == name)) return t;
            }
        }
        return null;
    }

    static bool PickMethod(Type type, string name, string arg, out MethodInfo method, out object[] args)
    {
        IEnumerable<MethodInfo> candidates = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(x => x.Name == name);
        if (arg == null)
        {
            foreach (MethodInfo c in candidates.OrderBy(x => x.GetParameters().Length))
            {
                ParameterInfo[] ps = c.GetParameters();
                if (ps.All(p => p.IsOptional))
                {
                    method = c;
                    args = ps.Select(p => p.DefaultValue).ToArray();
                    return true;
                }
            }
        }
        else
        {
            foreach (MethodInfo c in candidates.OrderBy(x => Rank(x)))
            {
                ParameterInfo[] ps = c.GetParameters();
                if (ps.Length == 0 || ps.Skip(1).Any(p => !p.IsOptional)) continue;
                object value;
                if (!Parse(arg, ps[0].ParameterType, out value)) continue;
                method = c;
                args = new[] { value }.Concat(ps.Skip(1).Select(p => p.DefaultValue)).ToArray();
                return true;
            }
        }
        method = null;
        args = null;
        return false;
    }

    static int Rank(MethodInfo m)
    {
        ParameterInfo[] ps = m.GetParameters();
        if (ps.Length == 0) return 9;
        Type t = ps[0].ParameterType;
        if (t == typeof(int)) return 0;
        if (t == typeof(float)) return 1;
        if (t == typeof(bool) || t.IsEnum) return 2;
        if (t == typeof(string)) return 3;
        return 8;
    }

    static bool Parse(string arg, Type type, out object value)
    {
        value = null;
        if (type == typeof(string)) { value = arg; return true; }
        if (type == typeof(int) && int.TryParse(arg, NumberStyles.Integer, Inv, out int i)) { value = i; return true; }
        if (type == typeof(float) && float.TryParse(arg, NumberStyles.Float, Inv, out float f)) { value = f; return true; }
        if (type == typeof(bool) && bool.TryParse(arg, out bool b)) { value = b; return true; }
        if (type.IsEnum && Enum.GetNames(type).Any(x => string.Equals(x, arg, StringComparison.OrdinalIgnoreCase)))
        {
            value = Enum.Parse(type, arg, true);
            return true;
        }
        return false;
    }

    // ---------------------------------------------------------------- text

    static string PieceText(ModelPiece piece)
    {
        StringBuilder sb = new StringBuilder("piece: ");
        sb.Append(piece.modelName).Append(" (").Append(piece.GetType().Name).Append(')');
        if (piece.hidden) sb.Append(" hidden");
        sb.Append(" at");
        if (piece.currentTiles == null || piece.currentTiles.Count == 0)
        {
            sb.Append(' ').Append(Coord(piece.transform.position)).Append(" (no tile)");
        }
        else
        {
            foreach (FloorTile tile in piece.currentTiles)
            {
                if (tile) sb.Append(' ').Append(Coord(tile.transform.position));
            }
        }
        sb.Append(" facing ").Append(piece.facingDirection);
        sb.Append(" wounds ").Append(piece.woundCounters).Append('/').Append(piece.hitPoints);

        List<string> effects = new List<string>();
        if (piece.spellsInEffect != null) effects.AddRange(piece.spellsInEffect.Where(s => s).Select(s => s.spellName));
        if (piece.itemsInEffect != null) effects.AddRange(piece.itemsInEffect.Where(s => s).Select(s => s.itemName));
        if (piece.featsInEffect != null) effects.AddRange(piece.featsInEffect.Where(s => s).Select(s => s.featName));
        sb.Append(" effects ").Append(effects.Count == 0 ? "-" : string.Join(", ", effects));
        return sb.ToString();
    }

    static string Coord(Vector3 p)
    {
        return p.x.ToString("0.##", Inv) + "," + p.z.ToString("0.##", Inv);
    }

    static string PathOf(Transform t)
    {
        string path = t.name;
        for (Transform p = t.parent; p != null; p = p.parent)
        {
            path = p.name + "/" + path;
        }
        return path;
    }

    static string OneLine(string text)
    {
        return Regex.Replace(text.Trim(), @"\s*\n\s*", " | ");
    }

    static string StripComment(string line)
    {
        for (int i = 0; i < line.Length; i++)
        {
            if (line[i] == '#' && (i == 0 || char.IsWhiteSpace(line[i - 1]))) return line.Substring(0, i);
        }
        return line;
    }

    static void Need(string[] words, int count, string usage)
    {
        if (words.Length != count) throw new ArgumentException("usage: " + usage);
    }

    static float Number(string word)
    {
        float f;
        if (!float.TryParse(word, NumberStyles.Float, Inv, out f)) throw new ArgumentException("not a number: " + word);
        return f;
    }
}
