/*
 * Tests the menu variables and callbacks: the ParticleEffectsOn and Difficulty variables, their
 * listeners, and how their values persist in PlayerPrefs. It also tests the callbacks that set
 * static fields by reflection, using GUICallbackSet's classname, varname, type and data.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuVariableTests {
    [Fact]
    public void CheckboxSwitchesParticlesAndTheValueOutlivesLoadsAndRestarts() {
        Game.Start("Main");
        Assert.True(Scenes.ParticleEffectsOn.Value);
        Assert.NotNull(GameObject.Find("Sparkles"));
        Menu.OpenOptions();
        Assert.True(Menu.Shows("ParticlesIcon"));
        // The options window draws one checkbox; Single fails if there are none or several.
        Menu.Click(Simulation.Drawn.Single(d => d.owner is GUICheckbox));
        Assert.False(Scenes.ParticleEffectsOn.Value);
        Assert.False(Menu.Shows("ParticlesIcon"));
        Assert.Null(GameObject.Find("Sparkles"));

        Application.LoadLevel("Main");
        Game.Play("wait 0.1");
        Assert.Null(GameObject.Find("Sparkles"));

        // keepData keeps the PlayerPrefs folder, so after a full restart the false value has to
        // come back from it.
        Game.Start("Main", keepData: true);
        Assert.False(Scenes.ParticleEffectsOn.Value);
        Assert.Null(GameObject.Find("Sparkles"));
    }

    [Fact]
    public void VariableCallbacksSetAndToggleWhileListenersStillSeeTheOldValue() {
        Game.Start("Main");
        Menu.OpenOptions();
        Menu.Click("Hard");
        Menu.Click("Switch particles");
        Assert.False(Scenes.ParticleEffectsOn.Value);
        bool seen = true;
        // The listener records variable.Value when the event fires. It sees false while the new
        // value is true, so listeners run before the variable takes its new value.
        Scenes.ParticleEffectsOn.ValueChanged += (variable, value) => seen = variable.Value;
        Menu.Click("Defaults");
        Assert.True(Scenes.ParticleEffectsOn.Value);
        Assert.False(seen);
        Assert.Equal("medium", Scenes.Difficulty.Value);
        // Difficulty maps "medium" to 1, and a name it doesn't know gives -1.
        Assert.Equal(1, Scenes.Difficulty.Integer);
        Scenes.Difficulty.Value = "insane";
        Assert.Equal(-1, Scenes.Difficulty.Integer);
    }

    [Fact]
    public void ReflectionCallbacksSetAndToggleStaticFields() {
        // Set before Game.Start so that clicking "Board debug info" toggles it from true to false.
        BoardSimulator.DebugInfoSceen = true;
        GlobalInformation.Score = 7;
        Game.Start("Main");
        Menu.OpenOptions();
        Menu.Click("More");
        Menu.Click("Board debug info");
        Menu.Click("Tilt controls");
        Menu.Click("Reset score");
        Assert.False(BoardSimulator.DebugInfoSceen);
        Assert.True(BoardSimulator.tiltMode);
        Assert.Equal(0, GlobalInformation.Score);
        BoardSimulator.DebugInfoSceen = true;
        BoardSimulator.tiltMode = false;

        var set = new GameObject("Set").AddComponent<GUICallbackSet>();
        set.classname = "GlobalInformation";
        // data is a string read according to type: "480.5" for a float field, "Town" for a string
        // field.
        set.type = HandledSetTypes.Floats; set.varname = "screenHeight"; set.data = "480.5";
        set.OnCallback(null, null);
        Assert.Equal(480.5f, GlobalInformation.screenHeight);
        GlobalInformation.screenHeight = 0;
        set.type = HandledSetTypes.Strings; set.varname = "SelectedLevel"; set.data = "Town";
        set.OnCallback(null, null);
        Assert.Equal("Town", GlobalInformation.SelectedLevel);
        set.classname = "NoSuchClass";
        // When no class has that name, the callback throws NullReferenceException.
        Assert.Throws<NullReferenceException>(() => set.OnCallback(null, null));
    }
}
