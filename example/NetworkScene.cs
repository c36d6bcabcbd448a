// The multiplayer lobby scene of the example: NetworkTest. The NetworkManager (kept across loads, with
// the SkateGameManager prefab it spawns in the race), the lobby of positioned IMGUI elements, its
// styles, its texts, and the server screen's level carousel (ServerScreenManager over GameLevels) with
// a Start button (GUICallbackStartGame) and a leave button (GUICallbackDespawn of "NetworkManager").
using System.Linq;
using UnityEngine;

public static partial class Scenes {
    static void NetworkTest() {
        Make("Localization", null, typeof(Localization));
        var styles = Make("GUIStyleManager", null, typeof(GUIStyleManager)).GetComponent<GUIStyleManager>();
        styles.styles = new[] { new GUIStyle { name = "title", fontSize = 32 }, new GUIStyle { name = "text", fontSize = 20 } };
        styles.imageStyle = new GUIStyle();

        var network = Make("NetworkManager", null, typeof(NetworkView), typeof(NetworkManager)).GetComponent<NetworkManager>();
        GameObject manager = SkateGameManagerPrefab();
        // What Network.Instantiate spawns carries a NetworkView, as in Unity: the manager and the racers.
        foreach (GameObject go in new[] { manager }.Concat(manager.GetComponent<SkateGameManager>().players))
            if (go.GetComponent<NetworkView>() == null) go.AddComponent<NetworkView>();
        network.skateGameManager = manager;

        var lobby = Make("NetworkSceneController", null, typeof(NetworkSceneController)).GetComponent<NetworkSceneController>();
        lobby.levelNames = RaceLevels;
        lobby.levelIcons = RaceLevels.Select(l => (Texture)Texture(l + "Icon", 128, 96)).ToArray();
        // The carousel's buttons all start at x 0; SetPosition puts the three shown at 1, 2 and 3 times offsetX.
        lobby.levelButtons = RaceLevels.Select((l, i) => Element(lobby.levelIcons[i], l, 0f, 0.35f, 0.12f, l)).ToArray();
        lobby.offsetX = 0.25f;
        lobby.leftArrowButton = Element(Texture("ArrowLeft", 48, 48), "<", 0.08f, 0.35f, 0f, null);
        lobby.rightArrowButton = Element(Texture("ArrowRight", 48, 48), ">", 0.92f, 0.35f, 0f, null);
        lobby.startButton = Element(Texture("StartButton", 160, 48), "Start", 0.5f, 0.6f, 0f, null);
        lobby.exitButton = Element(Texture("ExitButton", 96, 48), "Exit", 0.07f, 0.06f, 0f, null);
        lobby.chooseLevelText = Text("Level: ", "title", 0.5f, 0.15f);
        lobby.connectionStatusText = Text("Connected", "text", 0.5f, 0.05f);
        lobby.connectingText = Text("Connecting...", "title", 0.5f, 0.5f);
        lobby.mapText = Text("Map: ", "title", 0.5f, 0.5f);
        lobby.mapImage = new GUIElement_Image { position = new Vector2(0.5f, 0.35f), alignment = Alignment.Center };

        // The server screen: a level picture stepped by GUICallbackIncrementVSPointer.
        var levels = Make("GameLevels", null, typeof(GameLevels)).GetComponent<GameLevels>();
        levels.levels = RaceLevels.Select(l => new GameLevels.Level { name = new LocalizedString(l) }).ToArray();
        GameObject window = Window("ServerWindow", null, 100, false);
        window.GetComponent<GUIWindow>().m_blockClick = false;
        var screen = Make("ServerScreenManager", null, typeof(ServerScreenManager)).GetComponent<ServerScreenManager>();
        screen.levelImages = RaceLevels.Select(l => (Texture)Texture(l, 200, 120)).ToArray();
        screen.image = Control<GUIImage>(window, "ServerLevelPicture", 412, 620, 200, 120);
        var previous = window.AddComponent<GUICallbackIncrementVSPointer>();
        previous.step = -1;
        var next = window.AddComponent<GUICallbackIncrementVSPointer>();
        next.step = 1;
        Button(window, "level.previous", previous, 322, 650, 80, 60);
        Button(window, "level.next", next, 622, 650, 80, 60);
        Button(window, "level.play", window.AddComponent<GUICallbackStartGame>(), 722, 650, 120, 60);
        var leave = window.AddComponent<GUICallbackDespawn>();
        leave.tag = "NetworkManager";
        Button(window, "lobby.leave", leave, 864, 20, 140, 50);
    }

    /// <summary>A positioned button: its image centred at (x, y) in screen fractions from the top left,
    /// its label below by textBelow.</summary>
    static GUIElement_Button Element(Texture image, string label, float x, float y, float textBelow, string gamedata) {
        return new GUIElement_Button {
            image = new GUIElement_Image { image = image, position = new Vector2(x, y), alignment = Alignment.Center },
            text = Text(label, "text", x, y + textBelow), gamedata = gamedata };
    }

    static GUIElement_Text Text(string text, string style, float x, float y) {
        return new GUIElement_Text { text = text, styleName = style, position = new Vector2(x, y), alignment = Alignment.Center };
    }
}
