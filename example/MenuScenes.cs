// The menu scenes of the example: Main (mode choice), LevelSelection, CharacterSelection and
// IntermediaryLoadingLevel.
using UnityEngine;

public static partial class Scenes {
    static void MainMenu() {
        ModeChoice("Single player", true, new Vector3(0.5f, 0.6f, 0));
        ModeChoice("Multiplayer", false, new Vector3(0.5f, 0.4f, 0));
    }

    static void ModeChoice(string text, bool singleplayer, Vector3 position) {
        GameObject go = Make(text, null, typeof(GUIText), typeof(BoxCollider), typeof(ClickToChangeGamemode));
        go.transform.position = position;
        go.GetComponent<GUIText>().text = text;
        go.GetComponent<ClickToChangeGamemode>().singleplayer = singleplayer;
    }

    static void LevelSelection() { }
    static void CharacterSelection() { }
    static void IntermediaryLoadingLevel() { }
}
