using UnityEngine;
using Xunit;

public class ModeChoiceTests {
    [Fact]
    public void SinglePlayerLoadsLevelSelection() {
        Game.Start("Main");
        Game.Play("send \"Single player\" OnMouseDown", "wait 0.1");
        Assert.Equal("LevelSelection", Application.loadedLevelName);
        Assert.True(GlobalInformation.SinglePlayer);
        Assert.True(GlobalInformation.ReadyToStartRace);
    }

    [Fact]
    public void MultiplayerLoadsCharacterSelectionNotReady() {
        Game.Start("Main");
        Game.Play("send Multiplayer OnMouseDown", "wait 0.1");
        Assert.Equal("CharacterSelection", Application.loadedLevelName);
        Assert.False(GlobalInformation.SinglePlayer);
        Assert.False(GlobalInformation.ReadyToStartRace);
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
