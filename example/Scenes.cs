// The example's scenes: what a person made in the editor, built in code. Each holds only what the
// game needs; art is a blank placeholder with a name and a size.
using UnityEngine;

public static partial class Scenes {
    /// <summary>The race levels that the game's code names; one builder serves them all.</summary>
    public static readonly string[] RaceLevels = { "Town", "ChinaTown", "TownReverse", "SkyCity", "Country" };

    public static void RegisterAll() {
        Simulation.RegisterScene("Splash", Splash);
        Simulation.RegisterScene("Main", MainMenu);
        Simulation.RegisterScene("LevelSelection", LevelSelection);
        Simulation.RegisterScene("CharacterSelection", CharacterSelection);
        Simulation.RegisterScene("IntermediaryLoadingLevel", IntermediaryLoadingLevel);
        Simulation.RegisterScene("NetworkTest", NetworkTest);
        Simulation.RegisterScene("Level_test", LevelTest);
        Simulation.RegisterScene("AnimationTest", AnimationTest);
        foreach (string level in RaceLevels) Simulation.RegisterScene(level, Race);
    }

    // Parts of scenes that other files of the example add.
    /// <summary>Rails, ramps, forks, boosts, coins, obstacles and fights on the race track.</summary>
    static partial void AddTrackFeatures(GameObject track);
    /// <summary>Race level scenery and HUD effects (AnimateTexture, MaterialSelector, DynamicGauge).</summary>
    static partial void AddRaceScenery(GameObject level);
    /// <summary>Screen placement of the Main menu's texts (adjustScreenSize).</summary>
    static partial void AddMainScenery();
    /// <summary>Race level tools (SplineTester on the centre lane).</summary>
    static partial void AddRaceTools(GameObject track);

    /// <summary>A new object of the scene with these components.</summary>
    public static GameObject Make(string name, Transform parent = null, params System.Type[] components) {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.parent = parent;
        return go;
    }

    /// <summary>A blank placeholder texture.</summary>
    public static Texture2D Texture(string name, int width = 64, int height = 64) {
        return new Texture2D(width, height) { name = name };
    }
}
