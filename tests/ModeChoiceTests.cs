/*
 * Tests the mode texts in Main. Clicking one sets SinglePlayer and ReadyToStartRace and loads that
 * mode's menu, and hovering recolours the text. Clicks and hovers are sent to the named object as
 * OnMouseDown, OnMouseEnter and OnMouseExit messages.
 */
using UnityEngine;
using Xunit;

public class ModeChoiceTests {
    [Theory]
    [InlineData("\"Single player\"", "LevelSelection", true)]       // ready to start the race
    [InlineData("Multiplayer", "CharacterSelection", false)]          // not ready: the server starts it
    public void AModeChoiceSetsTheModeAndLoadsItsMenu(string choice, string menu, bool singlePlayer) {
        Game.Start("Main");
        Game.Play("send " + choice + " OnMouseDown", "wait 0.1");
        Assert.Equal(menu, Application.loadedLevelName);
        Assert.Equal(singlePlayer, GlobalInformation.SinglePlayer);
        Assert.Equal(singlePlayer, GlobalInformation.ReadyToStartRace);
    }

    [Fact]
    public void HoverTurnsTheTextYellowAndExitWhite() {
        Game.Start("Main");
        Game.Play("send Multiplayer OnMouseEnter");
        Assert.Equal(new Color(1, 1, 0, 1), GameObject.Find("Multiplayer").GetComponent<GUIText>().color);
        Game.Play("send Multiplayer OnMouseExit");
        Assert.Equal(Color.white, GameObject.Find("Multiplayer").GetComponent<GUIText>().color);
    }
}
