// Helpers for the tests: every test starts the player anew, with the example's scenes registered and
// PlayerPrefs in a folder of its own.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game {
    /// <summary>A new start of the player on this scene (keepData: with the PlayerPrefs of the last run).</summary>
    public static void Start(string scene, bool keepData = false) {
        Simulation.Reset();
        Simulation.DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Environment.ProcessId);
        if (!keepData && Directory.Exists(Simulation.DataPath)) Directory.Delete(Simulation.DataPath, true);
        Scenes.RegisterAll();
        Simulation.LoadScene(scene);
        Simulation.Step();
    }

    /// <summary>Plays script lines as the example does.</summary>
    public static void Play(params string[] lines) {
        foreach (string line in lines) Program.Run(Program.Split(line));
    }
}
