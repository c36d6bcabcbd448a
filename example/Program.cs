// The example: plays the Unity player's part. It registers a builder for every scene that the game
// loads, loads the first scene and plays a script of device input, 30 frames a second.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program {
    /// <summary>
    /// Returns 2 without a scene name, otherwise 0 however the script ends.
    /// </summary>
    public static int Main(string[] args) {
        if (args.Length < 1) {
            Console.Error.WriteLine("usage: dotnet run --project example -- SCENE [SCRIPT]");
            return 2;
        }
        // A fixed seed: a script plays the same way each time (the AI racers decide by Random).
        UnityEngine.Random.seed = 7;
        Scenes.RegisterAll();
        Simulation.LoadScene(args[0]);
        // One frame runs before any script line, so the scene's first frame is done.
        Simulation.Step();
        // No second argument, or "-", reads the script from standard input.
        TextReader script = args.Length > 1 && args[1] != "-" ? new StreamReader(args[1]) : Console.In;
        string line;
        while ((line = script.ReadLine()) != null) {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without being echoed.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            // A false from Run (quit) stops reading; the rest of the script is not played.
            if (!Run(Split(line))) break;
        }
        return 0;
    }

    /// <summary>Words of a script line; "double quotes" keep spaces in a word.</summary>
    public static List<string> Split(string line) {
        var words = new List<string>();
        for (int i = 0; i < line.Length;) {
            if (char.IsWhiteSpace(line[i])) { i++; continue; }
            int end;
            // A quoted word ends at the next quote, or at the end of the line if none: click "a b"
            // c gives click, a b, c; a quote inside a word does not start quoting.
            if (line[i] == '"') { end = line.IndexOf('"', i + 1); if (end < 0) end = line.Length; words.Add(line.Substring(i + 1, end - i - 1)); i = end + 1; }
            else { end = i; while (end < line.Length && !char.IsWhiteSpace(line[end])) end++; words.Add(line.Substring(i, end - i)); i = end; }
        }
        return words;
    }

    /// <summary>
    /// Invariant culture so 0.5 parses the same under any system locale.
    /// </summary>
    static float F(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

    /// <summary>Plays one script command; false ends the script.</summary>
    public static bool Run(List<string> w) {
        // Missing arguments make the indexing below throw rather than fall back to a default.
        switch (w[0]) {
            // Math.Max makes every wait run at least one frame time, even wait 0.
            case "wait": Simulation.Run(Math.Max(F(w[1]), Simulation.FrameTime)); break;
            case "mouse": Simulation.SetMouse(F(w[1]), F(w[2])); Simulation.Step(); break;
            case "press": Simulation.SetMouseButton(0, true); Simulation.Step(); break;
            case "release": Simulation.SetMouseButton(0, false); Simulation.Step(); break;
            case "click":
                Simulation.SetMouse(F(w[1]), F(w[2])); Simulation.Step();
                Simulation.SetMouseButton(0, true); Simulation.Step();
                // A click takes four frames: move, press, release, and one more.
                Simulation.SetMouseButton(0, false); Simulation.Step(); Simulation.Step();
                break;
            case "swipe": {
                float x1 = F(w[1]), y1 = F(w[2]), x2 = F(w[3]), y2 = F(w[4]);
                Simulation.SetMouse(x1, y1); Simulation.SetMouseButton(0, true); Simulation.Step();
                const int steps = 6;
                // Six even steps end exactly at the target: from 0,0 to 60,0 the pointer goes 10,
                // 20, up to 60, eight frames in all.
                for (int i = 1; i <= steps; i++) { Simulation.SetMouse(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps); Simulation.Step(); }
                Simulation.SetMouseButton(0, false); Simulation.Step();
                break;
            }
            // Key names ignore case, and any word but "down" releases the key.
            case "key": Simulation.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true), w[2] == "down"); Simulation.Step(); break;
            case "touch":
                Simulation.SetTouch(int.Parse(w[1]), F(w[2]), F(w[3]), (TouchPhase)Enum.Parse(typeof(TouchPhase), w[4], true));
                Simulation.Step();
                break;
            case "tilt": Simulation.SetTilt(new Vector3(F(w[1]), F(w[2]), F(w[3]))); Simulation.Step(); break;
            case "orient": Simulation.SetOrientation((DeviceOrientation)Enum.Parse(typeof(DeviceOrientation), w[1], true)); Simulation.Step(); break;
            case "send": {
                GameObject go = GameObject.Find(w[1]);
                if (go == null) Console.WriteLine("no active object named " + w[1]);
                else go.SendMessage(w[2], SendMessageOptions.DontRequireReceiver);
                Simulation.Step();
                break;
            }
            // Registering a host runs no frame.
            case "host": Simulation.AddHost(w[1], int.Parse(w[2]), int.Parse(w[3])); break;
            case "peer":
                if (w[1] == "join") Simulation.AddPeer();
                else if (w[1] == "leave") Simulation.DropPeer();
                else if (w[1] == "instantiate") { if (!Simulation.PeerInstantiate(w[2])) Console.WriteLine("no peer, or no prefab named " + w[2]); }
                else if (!Simulation.PeerRPC(w[2], w[3], w.Skip(4).Cast<object>().ToArray())) Console.WriteLine("no network view on " + w[2]);
                Simulation.Step();
                // The player count is printed after every peer command, once a NetworkManager
                // exists.
                if (NetworkManager.instance) Console.WriteLine("players: " + NetworkManager.instance.connectedPlayers);
                break;
            case "show": foreach (string s in Show()) Console.WriteLine(s); break;
            case "quit": return false;
            // An unknown command is reported and the script goes on.
            default: Console.WriteLine("unknown command: " + w[0]); break;
        }
        return true;
    }

    /// <summary>The loaded level and what was drawn in the last frame.</summary>
    public static List<string> Show() {
        var lines = new List<string> { "level: " + Application.loadedLevelName };
        // Only enabled texts are listed, with colour, pixel rectangle and size.
        foreach (GUIText t in UnityEngine.Object.FindObjectsOfType<GUIText>())
            if (t.enabled) lines.Add("  text \"" + t.text + "\" color " + t.color + " at " + Simulation.Px(t.GetScreenRect()) + " size " + t.fontSize);
        lines.AddRange(Simulation.Describe().Select(s => "  " + s));
        lines.AddRange(Simulation.DescribeRendering().Select(s => "  " + s));
        lines.AddRange(Scenes.RaceStatus().Select(s => "  " + s));
        lines.AddRange(Scenes.ToolStatus().Select(s => "  " + s));
        return lines;
    }
}
