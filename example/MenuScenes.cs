// The menu scenes of the example: Splash, Main (mode choice and the options window of the GUI
// framework), LevelSelection, CharacterSelection and IntermediaryLoadingLevel. Controls are placed
// with sprites of a 1024 x 768 layout, given here from the top left as the GUI draws them.
using UnityEngine;

public static partial class Scenes {
    /// <summary>The characters offered, in the order of SkateGameManager.players.</summary>
    public static readonly string[] Characters = { "Kai", "Mia" };

    // ---- the GUI variables the menus and the race share -----------------------------------------

    /// <summary>Particle effects on (persistent bool, read by PlayerMove and the obstacles).</summary>
    public static GUIVariableBool ParticleEffectsOn {
        // Each read goes back through Variable rather than a cached field, so whichever instance
        // Resources.Load finds under this name is the one returned.
        get { return Variable<GUIVariableBool, bool>("ParticleEffectsOn", true); }
    }

    /// <summary>Difficulty of the AI racers: "easy", "medium" or "hard" (persistent string).</summary>
    public static GUIVariableString Difficulty {
        get {
            // The default "medium" is also the value the defaults button of the General tab writes
            // back.
            GUIVariableString v = Variable<GUIVariableString, string>("difficulty", "medium");
            // m_enum is set again on every read, with the same three values the difficulty radio
            // list shows, in the same order.
            v.m_enum = new[] { "easy", "medium", "hard" };
            return v;
        }
    }

    /// <summary>A variable is an asset: one instance for every scene, made on first use.</summary>
    static T Variable<T, V>(string name, V defaultValue, bool persistent = true) where T : GUIVariableBase<V> {
        // The path built here is also the key passed to Simulation.AddResource below; the two must
        // stay equal for a later call to meet the instance registered on first use.
        T v = Resources.Load<T>("GUIVariables/" + name);
        // Default and persistence are set only on a new instance: an asset that already exists
        // keeps its own values, and the arguments are then ignored.
        if (v == null) {
            v = ScriptableObject.CreateInstance<T>();
            v.name = name;
            v.m_defaultValue = defaultValue;
            v.m_persistent = persistent;
            Simulation.AddResource("GUIVariables/" + name, v);
        }
        return v;
    }

    // ---- Splash -------------------------------------------------------------------------------

    static void Splash() {
        // The splash moves on to Main, and the scene list names the four scenes it loads.
        Make("Splash", null, typeof(LoadSceneTimed)).GetComponent<LoadSceneTimed>().sceneName = "Main";
        Make("SceneList", null, typeof(GUISceneList)).GetComponent<GUISceneList>().scenesToLoad =
            new[] { "Main", "Level_test", "NetworkTest", "AnimationTest" };
    }

    // ---- Main ---------------------------------------------------------------------------------

    static void MainMenu() {
        // The two mode entries are GUIText objects at screen fractions, centred horizontally, one
        // 0.2 above the other; only the first sets singleplayer.
        ModeChoice("Single player", true, new Vector3(0.5f, 0.6f, 0));
        ModeChoice("Multiplayer", false, new Vector3(0.5f, 0.4f, 0));

        Make("Localization", null, typeof(Localization));
        var styles = Make("GUIStyleManager", null, typeof(GUIStyleManager)).GetComponent<GUIStyleManager>();
        styles.styles = new[] { new GUIStyle { name = "title", fontSize = 40 }, new GUIStyle { name = "text", fontSize = 20 } };
        Make("GUILoadingPlane", null, typeof(GUILoadingPlane)).GetComponent<GUILoadingPlane>().m_loadingImage = Texture("LoadingImage", 64, 48);
        Make("LoadingPlane", null, typeof(LoadingPlane)).GetComponent<LoadingPlane>().m_loadingImage = Texture("LoadingPlaneImage", 64, 48);

        // Read once into locals so that every control, logic and callback below holds the same
        // variable objects.
        GUIVariableBool particles = ParticleEffectsOn;
        GUIVariableString difficulty = Difficulty;

        // Background sparkles, shown while particle effects are on; the preview that the logo spawns.
        GameObject sparkles = Make("Sparkles", null, typeof(ParticleSystem));
        // The sparkles object is tied to the particles variable through this logic component.
        var logic = Make("ParticleLogic", null, typeof(GUILogicToggleGameObjects)).GetComponent<GUILogicToggleGameObjects>();
        logic.m_value = particles;
        logic.m_gameobjects = new[] { sparkles };
        GameObject preview = Make("SparklesPreview", null, typeof(ParticleSystem));
        // The tag "Preview" is the string the options window's GUICallbackDespawn looks for, so
        // the copies spawned from the logo and the despawn on close are linked only by it.
        preview.tag = "Preview";
        Simulation.MarkPrefab(preview);

        // The options window: closed at the start, opened and closed with its transition.
        GameObject options = Window("OptionsWindow", null, 50, true);
        GameObject bar = Window("MenuBar", null, 100, false);
        // This one toggle is used by the options button here and again in the close group, so both
        // buttons act on the same target.
        var open = bar.AddComponent<GUICallbackToggleObject>();
        open.m_target = options;
        Button(bar, "menu.options", open, 824, 688, 180, 60);
        var spawn = bar.AddComponent<GUICallbackSpawn>();
        spawn.prefab = preview;
        var ifParticles = bar.AddComponent<GUICallbackIfCondition>();
        ifParticles.var = particles;
        // Only the true branch spawns the preview; the false branch is an empty array rather than
        // null.
        ifParticles.m_callbacksTrue = new GUICallbackBase[] { spawn };
        ifParticles.m_callbacksFalse = new GUICallbackBase[0];
        Control<GUIHollowButton>(bar, "Logo", 312, 20, 400, 120).m_callback = ifParticles;
        var cleanup = bar.AddComponent<GUICallbackToggleCleanup>();
        cleanup.targets = new[] { sparkles };
        // The list's own rect is zero-sized; its clickable places are the two corner sprites.
        var corners = Control<GUIHollowButtonList>(bar, "Corners", 0, 0, 0, 0);
        corners.m_preheat = false;
        // The right corner starts at 944 so that 944 + 80 ends flush with the 1024-wide layout.
        corners.m_positions = new[] { At("CornerLeft", 0, 0, 80, 80), At("CornerRight", 944, 0, 80, 80) };
        corners.m_callback = cleanup;

        // Centred on the layout: 312 + 400 + 312 = 1024.
        Label(options, "options.title", 312, 40, 400, 60);
        var check = Control<GUICheckbox>(options, "Particles", 112, 140, 300, 50);
        check.m_label = new LocalizedString("options.particles");
        check.m_value = particles;
        // The icon sits on the checkbox's row, 20 to its right (112 + 300 = 412, icon at 432).
        var icon = Control<GUIImage>(options, "ParticlesIcon", 432, 140, 64, 50);
        icon.m_image = Texture("ParticlesIcon", 32, 32);
        // The icon component is tied to the same particles variable as the checkbox.
        var enable = options.AddComponent<GUILogicEnableComponent>();
        enable.m_component = icon;
        enable.m_value = particles;
        var radio = Control<GUIRadioButtonList>(options, "Difficulty", 112, 210, 600, 50);
        radio.m_value = difficulty;
        // Each radio label is a localization key equal to its value, in the order of Difficulty's
        // m_enum.
        radio.m_buttons = new[] { Radio("easy"), Radio("medium"), Radio("hard") };

        // Both tabs are children of the options window with the same depth 40; one chained
        // assignment clears m_blockClick on both.
        GameObject general = Window("TabGeneral", options.transform, 40, false);
        GameObject more = Window("TabMore", options.transform, 40, false);
        general.GetComponent<GUIWindow>().m_blockClick = more.GetComponent<GUIWindow>().m_blockClick = false;
        var tabs = Control<GUITabButtonList>(options, "Tabs", 112, 280, 400, 50);
        tabs.m_buttons = new[] { new guiTabButton_t { m_label = new LocalizedString("options.general"), m_tab = general.GetComponent<GUIWindow>() },
                                 new guiTabButton_t { m_label = new LocalizedString("options.more"), m_tab = more.GetComponent<GUIWindow>() } };

        var despawn = options.AddComponent<GUICallbackDespawn>();
        despawn.tag = "Preview";
        var close = options.AddComponent<GUICallbackGroup>();
        // The preview copies are despawned first, then the shared toggle acts on the options
        // window.
        close.m_callbacks = new GUICallbackBase[] { despawn, open };
        Button(options, "options.close", close, 612, 640, 180, 60);
        // Share (232 to 412) and close (612 to 792) sit symmetrically about the layout's centre at
        // 512.
        Button(options, "options.share", options.AddComponent<GUICallbackShareFacebook>(), 232, 640, 180, 60);

        // Tab "General": quick settings.
        var setOn = general.AddComponent<GUICallbackSetBoolVar>();
        setOn.var = particles; setOn.val = true;
        var setMedium = general.AddComponent<GUICallbackSetStringVar>();
        setMedium.var = difficulty; setMedium.val = "medium";
        var defaults = general.AddComponent<GUICallbackGroup>();
        // The group writes back the defaults given to Variable above: particles true and
        // difficulty "medium".
        defaults.m_callbacks = new GUICallbackBase[] { setOn, setMedium };
        var toggle = general.AddComponent<GUICallbackToggleBoolVar>();
        toggle.var = particles;
        var quick = Control<GUIButtonList>(general, "QuickSettings", 112, 350, 300, 240);
        quick.m_arrange = guiArrange_t.Vertically;
        // The first two buttons run callbacks; the third has no callback and is bound to the
        // particles variable through m_value instead.
        quick.m_buttons = new[] { new guiButton_t { m_label = new LocalizedString("options.defaults"), m_callback = defaults },
                                  new guiButton_t { m_label = new LocalizedString("options.particles.toggle"), m_callback = toggle },
                                  new guiButton_t { m_label = new LocalizedString("options.particles"), m_value = particles } };
        var image = Control<GUIImage>(general, "Board", 512, 350, 300, 240);
        image.m_image = Texture("Board", 128, 128);

        // Tab "More": credits and the board mode's switches.
        var credits = Control<GUITextArea>(more, "Credits", 112, 350, 400, 80);
        credits.m_text = new LocalizedString("options.credits");
        // The text area scrolls on its own, with a delay of 1 and a speed of 20.
        credits.m_parameters = new GUITextArea.Parameters { m_autoScrollDelay = 1f, m_autoScrollSpeed = 20f };
        var debug = more.AddComponent<GUICallbackToggleBool>();
        // The field is named by class and field strings; BoardScene's switches window uses the
        // same pair.
        debug.classname = "BoardSimulator"; debug.varname = "DebugInfoSceen";
        var tilt = more.AddComponent<GUICallbackSet>();
        // The value is given as the text "true", with the type Bools telling how it is read;
        // BoardScene uses a toggle for the same field instead.
        tilt.type = HandledSetTypes.Bools; tilt.classname = "BoardSimulator"; tilt.varname = "tiltMode"; tilt.data = "true";
        var score = more.AddComponent<GUICallbackSet>();
        // Type Ints with data "0" writes zero into the Score field of GlobalInformation.
        score.type = HandledSetTypes.Ints; score.classname = "GlobalInformation"; score.varname = "Score"; score.data = "0";
        var switches = Control<GUIButtonList>(more, "Switches", 532, 350, 380, 240);
        // With no arrangement each button carries its own m_position: rows at y 350, 420 and 490,
        // 50 tall with 20 between.
        switches.m_arrange = guiArrange_t.None;
        switches.m_buttons = new[] { new guiButton_t { m_label = new LocalizedString("options.debug"), m_callback = debug, m_position = At("Debug", 532, 350, 300, 50) },
                                     new guiButton_t { m_label = new LocalizedString("options.tilt"), m_callback = tilt, m_position = At("Tilt", 532, 420, 300, 50) },
                                     new guiButton_t { m_label = new LocalizedString("options.score.reset"), m_callback = score, m_position = At("Score", 532, 490, 300, 50) } };

        // Deactivated last, once every component has been added to it and to its tab children.
        options.SetActive(false);
        AddMainScenery();
    }

    static GameObject ModeChoice(string text, bool singleplayer, Vector3 position, Transform parent = null) {
        // The GUIText shows the label and the BoxCollider gives ClickToChangeGamemode something to
        // be clicked on.
        GameObject go = Make(text, parent, typeof(GUIText), typeof(BoxCollider), typeof(ClickToChangeGamemode));
        go.transform.position = position;
        go.GetComponent<GUIText>().text = text;
        go.GetComponent<ClickToChangeGamemode>().singleplayer = singleplayer;
        return go;
    }

    // ---- LevelSelection -----------------------------------------------------------------------

    static void LevelSelection() {
        Make("Localization", null, typeof(Localization));
        var levels = Make("GameLevels", null, typeof(GameLevels)).GetComponent<GameLevels>();
        // One level entry per race level, keyed by its name, in RaceLevels order; the picture list
        // below uses the same order.
        levels.levels = System.Array.ConvertAll(RaceLevels, l => new GameLevels.Level { name = new LocalizedString(l) });

        // The level list: a click picks the level (and tells the peers on a server), then moves on.
        for (int i = 0; i < RaceLevels.Length; i++) {
            GameObject go = Make(RaceLevels[i], null, typeof(GUIText), typeof(BoxCollider), typeof(ClickToChangeLevel), typeof(ClickToChangeScene));
            // Entries go down by 0.1 from 0.8: the first at 0.8, the third at 0.6.
            go.transform.position = new Vector3(0.1f, 0.8f - i * 0.1f, 0);
            go.GetComponent<GUIText>().text = RaceLevels[i];
            // The same level name feeds both click components.
            go.GetComponent<ClickToChangeLevel>().SceneToChangeTo = RaceLevels[i];
            go.GetComponent<ClickToChangeScene>().levelname = RaceLevels[i];
        }

        GameObject window = Window("LevelWindow", null, 100, false);
        // The picture spans 312 to 712, centred on the 1024 layout.
        GUIImage picture = Control<GUIImage>(window, "LevelPicture", 312, 150, 400, 300);
        var manager = Make("LevelSelectionManager", null, typeof(LevelSelectionManager)).GetComponent<LevelSelectionManager>();
        // Indexed like RaceLevels, so image i belongs to level i.
        manager.levelImages = System.Array.ConvertAll(RaceLevels, l => (Texture)Texture(l, 400, 300));
        manager.image = picture;
        var previous = window.AddComponent<GUICallbackIncrementLevelPointer>();
        // Previous and next differ only by the sign of step.
        previous.step = -1;
        var following = window.AddComponent<GUICallbackIncrementLevelPointer>();
        following.step = 1;
        Carousel(window, "level", previous, following, window.AddComponent<GUICallbackLevelSelection>());

        // The tutorial: pages in a window that the tutorial button opens.
        GameObject tutorial = Window("TutorialWindow", null, 30, true);
        // This toggle is added to the level window but targets the tutorial window; the tutorial's
        // close button reuses it.
        var open = window.AddComponent<GUICallbackToggleObject>();
        open.m_target = tutorial;
        Button(window, "level.tutorial", open, 412, 640, 200, 50);
        var controller = Make("Tutorial", null, typeof(TutorialController)).GetComponent<TutorialController>();
        // Three pages of the same size as the image control below.
        controller.pages = new Texture[] { Texture("TutorialPage1", 600, 400), Texture("TutorialPage2", 600, 400), Texture("TutorialPage3", 600, 400) };
        controller.image = Control<GUIImage>(tutorial, "TutorialPage", 212, 100, 600, 400);
        var next = tutorial.AddComponent<GUICallbackIncrementTutorialPointer>();
        next.step = 1;
        Button(tutorial, "tutorial.next", next, 532, 540, 180, 60);
        Button(tutorial, "tutorial.close", open, 312, 540, 180, 60);
        // Deactivated after its controls are added, so the tutorial starts closed.
        tutorial.SetActive(false);
    }

    // ---- CharacterSelection -------------------------------------------------------------------

    static void CharacterSelection() {
        Make("Localization", null, typeof(Localization));
        // The character list: a click picks the character and goes on to the level (or the lobby).
        for (int i = 0; i < Characters.Length; i++) {
            GameObject go = Make(Characters[i], null, typeof(GUIText), typeof(BoxCollider), typeof(ClickToSelectCharacter));
            go.transform.position = new Vector3(0.1f, 0.8f - i * 0.1f, 0);
            go.GetComponent<GUIText>().text = Characters[i];
            // The index of the name in Characters is the value stored.
            go.GetComponent<ClickToSelectCharacter>().selectedCharacter = i;
        }

        GameObject window = Window("CharacterWindow", null, 100, false);
        var manager = Make("CharacterSelectionManager", null, typeof(CharacterSelectionManager)).GetComponent<CharacterSelectionManager>();
        // Images follow Characters order; the 200-wide picture at 412 is centred (412 + 200 + 412
        // = 1024).
        manager.characterImages = System.Array.ConvertAll(Characters, c => (Texture)Texture(c, 200, 300));
        manager.image = Control<GUIImage>(window, "CharacterPicture", 412, 150, 200, 300);
        var previous = window.AddComponent<GUICallbackCharacterIncrementPointer>();
        previous.step = -1;
        var following = window.AddComponent<GUICallbackCharacterIncrementPointer>();
        following.step = 1;
        Carousel(window, "character", previous, following, window.AddComponent<GUICallbackCharacterSelection>());
    }

    // ---- IntermediaryLoadingLevel -------------------------------------------------------------

    static void IntermediaryLoadingLevel() {
        // The loading scene holds only the LoadingManager and its skin.
        Make("LoadingManager", null, typeof(LoadingManager)).GetComponent<LoadingManager>().skin = new GUIStyle { name = "loading", fontSize = 40 };
    }

    // ---- parts --------------------------------------------------------------------------------

    static Texture2D s_layout;

    /// <summary>A sprite of the 1024 x 768 menu layout, its rect given from the top left.</summary>
    static Sprite At(string name, float x, float y, float width, float height) {
        // One layout texture is made on the first call and shared by every sprite after it.
        if (s_layout == null) s_layout = Texture("MenuLayout", 1024, 768);
        // The GUI's top-left y is turned into the texture's bottom-left y: the options button at y
        // 688, 60 tall, gets rect y 768 - 688 - 60 = 20.
        return new Sprite { name = name, texture = s_layout, rect = new Rect(x, 768 - y - height, width, height) };
    }

    /// <summary>A GUIWindow with a blank background and a skin; controls go on the same object.</summary>
    static GameObject Window(string name, Transform parent, int depth, bool smooth) {
        GameObject go = Make(name, parent, typeof(GUIWindow));
        var window = go.GetComponent<GUIWindow>();
        window.m_depth = depth;
        // Each window gets a background named after it and a skin of its own; m_blockClick is left
        // alone, so callers clear it where they need to.
        window.m_background = Texture(name + "Background", 64, 48);
        window.m_skin = ScriptableObject.CreateInstance<GUISkin>();
        window.m_smoothTransition = smooth;
        return go;
    }

    static T Control<T>(GameObject window, string name, float x, float y, float width, float height) where T : GUIControlBase {
        // Controls are added to the window's own object, and the control name doubles as the name
        // of its sprite.
        T control = window.AddComponent<T>();
        control.m_position = At(name, x, y, width, height);
        return control;
    }

    static GUIButton Button(GameObject window, string label, GUICallbackBase callback, float x, float y, float width, float height) {
        GUIButton button = Control<GUIButton>(window, label, x, y, width, height);
        // The label string serves as sprite name and as localization key.
        button.m_label = new LocalizedString(label);
        button.m_callback = callback;
        return button;
    }

    static void Label(GameObject window, string label, float x, float y, float width, float height) {
        Control<GUILabel>(window, label, x, y, width, height).m_label = new LocalizedString(label);
    }

    /// <summary>
    /// A radio button carries only its label; the value it stands for comes from its place in the
    /// list.
    /// </summary>
    static guiRadioButton_t Radio(string value) { return new guiRadioButton_t { m_label = new LocalizedString(value) }; }

    /// <summary>Previous and next around the picture, then select and play below it.</summary>
    static void Carousel(GameObject window, string prefix, GUICallbackBase previous, GUICallbackBase next, GUICallbackBase select) {
        // Previous and next sit 20 outside the 312 to 712 picture (292 and 732).
        Button(window, prefix + ".previous", previous, 212, 270, 80, 60);
        Button(window, prefix + ".next", next, 732, 270, 80, 60);
        // Select (312 to 502) and play (522 to 712) together span the picture's width; play always
        // starts the game.
        Button(window, prefix + ".select", select, 312, 480, 190, 60);
        Button(window, prefix + ".play", window.AddComponent<GUICallbackStartGame>(), 522, 480, 190, 60);
    }
}
