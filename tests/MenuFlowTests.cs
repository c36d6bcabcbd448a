/*
 * Tests the menu scenes' flow: choosing a mode, a level and a character, and loading a level. The
 * Menu helper finds the GUI controls drawn in the last frame and clicks them. Drawn filters
 * Simulation.Drawn by text and, for clickable controls, by a kind starting with "button" or
 * "toggle", then takes the lowest depth. Click turns the control's GUI rectangle, whose y grows
 * downward, into a script click, whose y is measured from the bottom. Several tests set static
 * GlobalInformation fields before Game.Start and read them afterwards to see the choices made.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Finds what the GUI drew in the last frame and clicks it as a player would.</summary>
static class Menu {
    /// <summary>The topmost control drawn with this text (a button or toggle when clickable).</summary>
    public static GUIDrawn Drawn(string text, bool clickable = true) {
        // The lowest depth counts as topmost, so where controls overlap only the first after
        // ordering is returned. With no match it returns null: Shows is then false and Click
        // throws a NullReferenceException.
        return Simulation.Drawn.Where(d => d.text == text && (!clickable || d.kind.StartsWith("button") || d.kind.StartsWith("toggle")))
                               .OrderBy(d => d.depth).FirstOrDefault();
    }
    public static bool Shows(string text) { return Drawn(text, false) != null; }
    public static void Click(string text) { Click(Drawn(text)); }
    public static void Click(GUIDrawn control) {
        // Invariant formatting keeps the decimal point a dot in every culture, so Program.Split
        // sees the numbers as written. For example, a 180 x 60 button at (612, 640) has its centre
        // at (702, 670) and is clicked at y = Screen.height - 670.
        Game.Play(FormattableString.Invariant($"click {control.rect.center.x} {Screen.height - control.rect.center.y}"));
    }
    public static void OpenOptions() {
        Click("Options");
        // Waits out the window's opening transition so its controls are fully shown before they
        // are clicked.
        Game.Play("wait 0.3");
    }
}

public class MenuFlowTests {
    [Fact]
    public void LevelTextPicksTheLevelAndMovesOnToCharacters() {
        Game.Start("LevelSelection");
        Game.Play("send SkyCity OnMouseDown", "wait 0.1");
        Assert.Equal("SkyCity", GlobalInformation.SelectedLevel);
        Assert.Equal("CharacterSelection", Application.loadedLevelName);
    }

    [Theory]
    [InlineData(true, "Country")]
    [InlineData(false, "NetworkTest")]
    public void CharacterTextLoadsTheLevelOrTheLobby(bool singlePlayer, string next) {
        GlobalInformation.SinglePlayer = singlePlayer;
        GlobalInformation.SelectedLevel = "Country";
        Game.Start("CharacterSelection");
        // A character click loads the selected level in single player and the NetworkTest lobby
        // otherwise. Mia is index 1.
        Game.Play("send Mia OnMouseDown", "wait 0.1");
        Assert.Equal(1, GlobalInformation.SelectedCharacter);
        Assert.Equal(next, Application.loadedLevelName);
    }

    [Fact]
    public void CarouselsWrapAroundAndSelectWhatTheyShow() {
        GlobalInformation.SelectedCharacter = -1;
        Game.Start("LevelSelection");
        Assert.True(Menu.Shows("Town"));
        // The carousel starts on Town, and "<" goes back from it to Country, wrapping past the
        // start of the list.
        Menu.Click("<");
        Assert.True(Menu.Shows("Country"));
        Menu.Click("Select");
        Assert.Equal("Country", GlobalInformation.SelectedLevel);

        // Loads CharacterSelection. One ">" shows Mia (index 1) and a second wraps back to Kai,
        // whose selection gives index 0.
        Game.Play("send Country OnMouseDown", "wait 0.1");
        Menu.Click(">");
        Assert.True(Menu.Shows("Mia"));
        Menu.Click(">");
        Assert.True(Menu.Shows("Kai"));
        Menu.Click("Select");
        Assert.Equal(0, GlobalInformation.SelectedCharacter);
    }

    [Fact]
    public void TutorialPagesStepAndWrap() {
        Game.Start("LevelSelection");
        Menu.Click("Tutorial");
        Game.Play("wait 0.3");
        Assert.True(Menu.Shows("TutorialPage1"));
        // Page 1 steps to page 2, and two more clicks come back to page 1, so the pages wrap after
        // a third one.
        Menu.Click("Next page");
        Assert.True(Menu.Shows("TutorialPage2"));
        Menu.Click("Next page");
        Menu.Click("Next page");
        Assert.True(Menu.Shows("TutorialPage1"));
        Menu.Click("Close");
        Game.Play("wait 0.3");
        Assert.False(Menu.Shows("TutorialPage1"));
    }

    [Fact]
    public void PlayShowsTheLoadingPercentAndImageThenTheLevel() {
        GlobalInformation.SinglePlayer = true;
        Game.Start("Main");
        Game.Play("send \"Single player\" OnMouseDown", "wait 0.1", "send SkyCity OnMouseDown", "wait 0.1");
        Menu.Click("Play");
        Assert.Equal("IntermediaryLoadingLevel", Application.loadedLevelName);
        Game.Play("wait 0.1");
        // Exactly one drawn item belongs to the LoadingManager, its text a percentage such as
        // "37%". Single throws if there are none or several.
        string percent = Simulation.Drawn.Single(d => d.owner is LoadingManager).text;
        Assert.True(int.Parse(percent.TrimEnd('%')) > 0, percent);
        Assert.True(Menu.Shows("LoadingImage") && Menu.Shows("LoadingPlaneImage"));
        Game.Play("wait 0.2");
        Assert.Equal("SkyCity", Application.loadedLevelName);
        Assert.False(Menu.Shows("LoadingImage"));

        // Back to the scene that holds them: one plane of each kind is kept.
        Application.LoadLevel("Main");
        // The wait lets Main finish loading before the planes are counted, so no duplicates are
        // left over from the earlier scenes.
        Game.Play("wait 0.1");
        Assert.Single(UnityEngine.Object.FindObjectsOfType<GUILoadingPlane>());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<LoadingPlane>());
    }

    [Fact]
    public void SplashLoadsMainInTimeUnlessASceneIsPickedFromTheList() {
        Game.Start("Splash");
        // Splash switches to Main at about three seconds: it is still on Splash at 2.9 s and on
        // Main by 3.1 s.
        Game.Play("wait 2.9");
        Assert.Equal("Splash", Application.loadedLevelName);
        Game.Play("wait 0.2");
        Assert.Equal("Main", Application.loadedLevelName);

        Game.Start("Splash");
        // A second Game.Start resets the player. Clicking the list entry before the timer runs out
        // loads that scene instead of Main.
        Menu.Click("Load Level_test");
        Game.Play("wait 0.2");
        Assert.Equal("Level_test", Application.loadedLevelName);
    }
}
