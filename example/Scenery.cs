// Scenery of the example's scenes: the Main menu's texts laid out for portrait and landscape
// (adjustScreenSize), and the race level's scrolling water, level facades and HUD gauge
// (AnimateTexture, MaterialSelector, DynamicGauge). Sizes are given in adjustScreenSize's reference
// layouts (353 x 530 portrait, 795 x 530 landscape) and scaled to the screen at Start.
using UnityEngine;

public static partial class Scenes {
    // ---- Main: the mode choice in a portrait and a landscape layout ------------------------------

    static partial void AddMainScenery() {
        GameObject landscape = Make("LandscapeView"), portrait = Make("PortraitView");
        var adjust = Make("ScreenSize", null, typeof(adjustScreenSize)).GetComponent<adjustScreenSize>();
        adjust.PortraitView = portrait;
        adjust.LandscapeView = landscape;

        // The mode choice that Main holds is the landscape layout; the portrait one is its own copy.
        foreach (string text in new[] { "Single player", "Multiplayer" }) {
            GameObject go = GameObject.Find(text);
            go.transform.parent = landscape.transform;
            Placed(go, 28, new Vector2(-80, 14));
        }
        PortraitChoice(portrait, "Single player", true, 0.55f);
        PortraitChoice(portrait, "Multiplayer", false, 0.45f);
        Background("LandscapeBackground", landscape, 795, 530);
        Background("PortraitBackground", portrait, 353, 530);
    }

    static void PortraitChoice(GameObject view, string text, bool singleplayer, float y) {
        Placed(ModeChoice(text, singleplayer, new Vector3(0.5f, y, 0), view.transform), 20, new Vector2(-65, 10));
    }

    static void Placed(GameObject go, int fontSize, Vector2 pixelOffset) {
        GUIText t = go.GetComponent<GUIText>();
        t.fontSize = fontSize;
        t.pixelOffset = pixelOffset;
    }

    /// <summary>A full-screen background of the reference layout's size, centred on the screen.</summary>
    static void Background(string name, GameObject view, float width, float height) {
        GameObject go = Make(name, view.transform, typeof(GUITexture));
        go.transform.position = new Vector3(0.5f, 0.5f, -1);
        go.transform.localScale = Vector3.zero;
        GUITexture t = go.GetComponent<GUITexture>();
        t.texture = Texture(name, (int)width, (int)height);
        t.pixelInset = new Rect(-width / 2, -height / 2, width, height);
    }

    // ---- race levels ----------------------------------------------------------------------------

    static partial void AddRaceScenery(GameObject level) {
        // A river beside the track whose water flows.
        GameObject river = Make("River", level.transform, typeof(MeshRenderer), typeof(AnimateTexture));
        river.transform.position = new Vector3(-12, -1, 0);
        river.renderer.sharedMaterial = Mat("Water");
        river.GetComponent<AnimateTexture>().speed = 0.25f;

        // Houses share the generic facade; the level's own facade replaces it at Start.
        Material facade = Mat("Facade"), roof = Mat("Roof");
        var houses = new GameObject[3];
        for (int i = 0; i < houses.Length; i++) {
            houses[i] = Make("House" + (i + 1), level.transform, typeof(MeshRenderer));
            houses[i].transform.position = new Vector3(12, 0, 40 * i);
            houses[i].renderer.sharedMaterials = new[] { facade, roof };
        }
        var selector = Make("FacadeSelector", level.transform, typeof(MaterialSelector)).GetComponent<MaterialSelector>();
        selector.targets = houses;
        selector.fromMat = facade;
        selector.toMat = Mat("Facade" + Application.loadedLevelName);

        // The HUD's round gauge, a mesh of its own (nothing in the game sets its value).
        GameObject hud = GameObject.Find("HUD");
        Make("Gauge", hud != null ? hud.transform : level.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(DynamicGauge));
    }

    static Material Mat(string name) {
        return new Material(Shader.Find("Diffuse")) { name = name, mainTexture = Texture(name) };
    }
}
