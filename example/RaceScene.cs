// The race level scene of the example (every race level name builds it): a straight track of three
// lanes tagged MainTrack, the SinglePlayerManager with the SkateGameManager prefab (racers, music,
// camera, the InputManager that reads the manager every frame), the grind minigame, the HalfPipe
// with its lap textures and a HUD window with the pause button.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes {
    /// <summary>Length of the lanes (one lap), along +z from z = 0.</summary>
    public const float TrackLength = 600f;
    /// <summary>x of the left, center and right lanes.</summary>
    public static readonly float[] LaneX = { -2f, 0f, 2f };
    /// <summary>Layer of the obstacles that the AI racers look for (PlayerMove.aiCollideObstacles).</summary>
    public const int ObstacleLayer = 8;
    /// <summary>The rivals offered to SkateGameManager.enemies.</summary>
    public static readonly string[] Rivals = { "Rex", "Lou" };

    /// <summary>
    /// Builds the race scene in a set order. The three lanes are assigned to the Track before
    /// AddTrackFeatures runs, because RaceFeatures.Build reads mainTrackLeft, mainTrackCenter and
    /// mainTrackRight from it. The SinglePlayerManager is made before that call too, because
    /// RaceFeatures.FightAreas finds it to reach the racer prefabs and skips the fight areas if it
    /// is absent.
    /// </summary>
    static void Race() {
        GameObject level = Make("Level");
        GameObject track = Make("MainTrack", level.transform, typeof(Track), typeof(TrackPiece));
        track.tag = "MainTrack";
        Track lanes = track.GetComponent<Track>();
        // With LaneX at -2, 0 and 2, RaceFeatures measures the lane width w as 2 (the left lane to
        // the centre lane at distance 10). Its triggers across the track are then 3 * 2 + 2 = 8
        // wide.
        lanes.mainTrackLeft = Lane(track, "SplineL", LaneX[0]);
        lanes.mainTrackCenter = Lane(track, "SplineC", LaneX[1]);
        lanes.mainTrackRight = Lane(track, "SplineR", LaneX[2]);

        GameObject pipe = Make("HalfPipe", level.transform, typeof(HalfPipe));
        HalfPipe halfPipe = pipe.GetComponent<HalfPipe>();
        halfPipe.lap1Tex = Texture("Lap1", 128, 64);
        halfPipe.lap2Tex = Texture("Lap2", 128, 64);
        halfPipe.lap3Tex = Texture("Lap3", 128, 64);
        halfPipe.lap4Tex = Texture("Lap4", 128, 64);
        // The pipe starts out showing the first lap's texture.
        halfPipe.initText = halfPipe.lap1Tex;
        // RaceStatus reports the texture of the first MeshRenderer under each HalfPipe, and this
        // child is that renderer.
        Make("HalfPipeMesh", pipe.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));

        var styles = Make("GUIStyleManager", null, typeof(GUIStyleManager)).GetComponent<GUIStyleManager>();
        // A single style named "text" with a 20-point font.
        styles.styles = new[] { new GUIStyle { name = "text", fontSize = 20 } };
        styles.imageStyle = new GUIStyle();
        Minigame();
        Make("SinglePlayerManager", null, typeof(SinglePlayerManager)).GetComponent<SinglePlayerManager>().skateManagerPrefab = SkateGameManagerPrefab();

        GameObject hud = Window("HUD", null, 50, false);
        hud.GetComponent<GUIWindow>().m_blockClick = false;
        Button(hud, "Pause", hud.AddComponent<GUICallbackPause>(), 924, 20, 80, 80);

        // Every feature is placed by distance along the three lane splines assigned above, so the
        // lanes must already exist here.
        AddTrackFeatures(track);
        AddRaceScenery(level);
        AddRaceTools(track);
    }

    /// <summary>A lane: a straight spline along +z at this x, with a node every 50 units.</summary>
    static Spline Lane(GameObject track, string name, float x) {
        var points = new List<Vector3>();
        // TrackLength / 50 is 12, and the test is <=, so each lane gets 13 nodes at z = 0, 50, …
        // 600, covering the whole lap.
        for (int i = 0; i <= TrackLength / 50f; i++) points.Add(new Vector3(x, 0, i * 50f));
        return Path(name, track.transform, points);
    }

    /// <summary>A spline with a node at each point.</summary>
    static Spline Path(string name, Transform parent, IList<Vector3> points) {
        // Nodes are made in list order as Node0, Node1, … under the spline object, and each is
        // given the world position of its point.
        GameObject go = Make(name, parent, typeof(Spline));
        for (int i = 0; i < points.Count; i++)
            Make("Node" + i, go.transform, typeof(SplineNode)).transform.position = points[i];
        return go.GetComponent<Spline>();
    }

    static void Minigame() {
        // RaceFeatures.Status reads GetTilt and failValue from this object, but only while it is
        // enabled.
        SkateMinigame game = Make("SkateMinigame", null, typeof(SkateMinigame)).GetComponent<SkateMinigame>();
        game.pad = Texture("Needle", 32, 32);
        game.padBackground = Texture("GrindGauge", 256, 128);
        game.padButtonLeft = Texture("PushLeft", 96, 96);
        game.padButtonRight = Texture("PushRight", 96, 96);
        game.virtualPosition = new Vector2(0.5f, 0.2f);
        game.virtualButtonLPosition = new Vector2(0.1f, 0.7f);
        game.virtualButtonRPosition = new Vector2(0.9f, 0.7f);
        game.moveSpeed = 1.5f;
        // The needle's arc over the gauge, in screen fractions from the top left.
        game.pathForNeedle = new[] { new Vector3(0.4f, 0.22f, 0), new Vector3(0.45f, 0.18f, 0), new Vector3(0.5f, 0.17f, 0),
                                     new Vector3(0.55f, 0.18f, 0), new Vector3(0.6f, 0.22f, 0) };
    }

    /// <summary>The SkateGameManager prefab with its racers, music, camera and InputManager (NetworkManager spawns it too).</summary>
    public static GameObject SkateGameManagerPrefab() {
        // The AudioSource on the manager object itself becomes the soundtrack source below.
        GameObject go = Make("SkateGameManager", null, typeof(SkateGameManager), typeof(InputManager), typeof(AudioSource), typeof(NetworkView));
        SkateGameManager manager = go.GetComponent<SkateGameManager>();
        manager.nLaps = 1;
        manager.randomPos = false;
        // The list starts with one null entry, so every reader filters out nulls. RaceStatus also
        // checks racers[0] for null before calling MatchHasEnded.
        manager.racers = new List<PlayerMove> { null };
        manager.ParticleEffectsOn = ParticleEffectsOn;
        // Every name in Characters becomes a human racer with id 0. The rivals get ids from their
        // index plus one: Rex is 1 and Lou is 2.
        manager.players = Characters.Select((n, i) => Racer(n, 0, false)).ToList();
        manager.enemies = Rivals.Select((n, i) => Racer(n, i + 1, true)).ToList();
        manager.SoundtrackSource = go.GetComponent<AudioSource>();
        manager.SoundtrackSource.loop = true;
        manager.TownMusic = Clip("TownMusic", 120f);
        manager.ChinaMusic = Clip("ChinaMusic", 120f);
        manager.SkyCityMusic = Clip("SkyCityMusic", 120f);
        manager.CountryMusic = Clip("CountryMusic", 120f);

        // The camera is tagged MainCamera so that Camera.main finds it, which RaceStatus uses to
        // report position and field of view.
        GameObject cam = Make("Main Camera", go.transform, typeof(Camera), typeof(SkateCamera));
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 5, -20);
        manager.skateCamera = cam.GetComponent<SkateCamera>();
        return Simulation.MarkPrefab(go);
    }

    static AudioClip Clip(string name, float length) { return new AudioClip { name = name, length = length }; }

    /// <summary>Clips of the character's Animation by name, with length and wrap mode (PlayerMove.SetUpAnimations).</summary>
    static readonly Dictionary<string, float> s_clips = new Dictionary<string, float> {
        { "Idle_Stand", 1f }, { "Into_Run", 0.5f }, { "Run", 1f }, { "Into_SpeedUp", 0.5f }, { "SpeedUp", 1f },
        { "Turn_Left", 0.5f }, { "Turn_Right", 0.5f }, { "Ollie_Car", 0.8f }, { "HeelFlip", 0.8f },
        { "Grind_Over_Car", 0.8f }, { "Land", 0.5f }, { "Land_to_SpeedUp", 0.5f }, { "Cover", 1f },
        { "Ramp_Flying_Loop", 1f }, { "Fight_01", 0.6f }, { "Fight_02", 0.6f }, { "Fight_03", 0.8f },
        { "Fight_01_Reverse", 0.6f }, { "Fight_02_Reverse", 0.6f }, { "Fight_03_Reverse", 0.8f },
        { "Fight_01_to_Run", 0.3f }, { "Fight_02_to_Run", 0.3f }, { "Fight_01_Reverse_to_Run", 0.3f },
        { "Fight_02_Reverse_to_Run", 0.3f }, { "Get_Hit_Front", 0.6f }, { "Get_Hit_Back", 0.6f },
        { "Fall_Left", 1f }, { "Fall_Left_Loop", 1f }, { "Fall_Right", 1f }, { "Fall_Right_Loop", 1f },
        { "Fall_Back", 1f }, { "Fall_Back_Loop", 1f }, { "Fall_Left_High", 1.5f }, { "Fall_Right_High", 1.5f },
        // trick clips: grind start, loop and end, air loops, ramp flips
        { "Ollie_Into", 0.4f }, { "Ollie_(grind)_Loop", 0.6f }, { "Ollie_to_Run", 0.4f },
        { "DarkSlide_Into", 0.4f }, { "DarkSlide_Loop", 0.6f }, { "DarkSlide_to_Run", 0.4f },
        { "BoadrSlide_Into", 0.4f }, { "BoadrSlide_Loop", 0.6f }, { "BoadrSlide_to_Run", 0.4f },
        { "50/50_Into", 0.4f }, { "50/50_Loop", 0.6f }, { "50/50_to_Run", 0.4f },
        { "NoseSlide_Into", 0.4f }, { "NoseSlide_Loop", 0.6f }, { "NoseSlide_To_Run", 0.4f },
        { "PopShoveIt", 0.6f }, { "Manual", 0.6f }, { "KickFlip", 0.6f },
        { "Ramp_Trick_Axial_900", 1.2f }, { "Ramp_Trick_Moon_720", 1.2f }, { "Ramp_Trick_900_McTwist", 1.2f },
    };

    /// <summary>A racer prefab: PlayerMove with its stats, character, skate, particles, sounds, collider and network view.</summary>
    static GameObject Racer(string name, int id, bool ai) {
        // The box is 0.8 × 1.8 × 0.8 with its centre at y 0.9, so it spans from the racer's feet
        // at y 0 up to 1.8.
        GameObject go = Make(name, null, typeof(BoxCollider), typeof(Rigidbody), typeof(NetworkView), typeof(PlayerMove));
        go.GetComponent<BoxCollider>().size = new Vector3(0.8f, 1.8f, 0.8f);
        go.GetComponent<BoxCollider>().center = new Vector3(0, 0.9f, 0);
        // Kinematic, so the racer is moved by code and is not pushed by physics.
        go.GetComponent<Rigidbody>().isKinematic = true;
        PlayerMove move = go.GetComponent<PlayerMove>();
        move.playerId = id;
        move.isAi = ai;
        // The debug display is on only for the human racer.
        move.debug = !ai;
        move.debugStyle = new GUIStyle { name = "debug", fontSize = 14 };
        // 1 << 8 is the mask 256, which selects layer 8. That is the layer RaceFeatures gives the
        // barrel, the placed obstacles and the spawned car prefabs.
        move.aiCollideObstacles = 1 << ObstacleLayer;
        // Only the top speeds differ: AI racers get 18 and 22 crouching, against 20 and 24 for
        // players. Every other stat is the same for both.
        move.stats = new PlayerMove.PlayerStats {
            maxSpeed = ai ? 18f : 20f, maxCrouchSpeed = ai ? 22f : 24f, acceleration = 8f, accelerationRecover = 4f,
            accelerationHit = -10f, grindSpeedModifier = 1.1f, grindSpeedMin = 12f, grindAcceleration = 1f, nHitsToFall = 3,
            maxHitTime = 1.5f, maxGrindFallTime = 2f, grindToBoostGrind = 1.5f, topSpeedModifier = 0.1f,
            boostModifier = 0.4f, slowModifier = 0.4f, boostDecay = 2f, slowDecay = 2f };
        move.endGame = Flag("endGame");
        move.mustDodge = Flag("mustDodge");
        move.difficulty = Difficulty;
        move.ParticleEffectsOn = ParticleEffectsOn;

        GameObject character = Make("character", go.transform, typeof(Animation), typeof(TriggerGetHitEvent));
        Animation animation = character.GetComponent<Animation>();
        var clips = new Dictionary<string, AnimationClip>();
        foreach (var c in s_clips) {
            // Steady states loop (as their import settings would have it); the rest play once.
            bool loop = c.Key.EndsWith("Loop") || c.Key == "Run" || c.Key == "SpeedUp" || c.Key == "Cover" || c.Key == "Idle_Stand";
            // Each clip is added under its own name, which is also how RaceStatus reports the clip
            // that is playing.
            var clip = new AnimationClip { name = c.Key, length = c.Value, wrapMode = loop ? WrapMode.Loop : WrapMode.Once };
            clips[c.Key] = clip;
            animation.AddClip(clip, c.Key);
        }
        // The punch lands on the hit frame of the Fight clips; the board touches down in the jump and landing clips.
        foreach (string fight in s_clips.Keys.Where(k => k.StartsWith("Fight_") && !k.EndsWith("to_Run")))
            clips[fight].AddEvent(new AnimationEvent { functionName = "TriggerGetHit", time = clips[fight].length / 2 });
        // Like the Fight events, which fire at half a clip's length (Fight_01 is 0.6 long, so it
        // fires at 0.3; clips ending in to_Run get none), these fire at fixed times. Ollie_Car is
        // 0.8 long and lands at 0.6; Land fires at 0.1.
        clips["Ollie_Car"].AddEvent(new AnimationEvent { functionName = "TriggerGetLand", time = 0.6f });
        clips["Land"].AddEvent(new AnimationEvent { functionName = "TriggerGetLand", time = 0.1f });
        move.character = animation;
        // Eight grind tricks. The five full Into/Loop/to_Run sets score 10 each. The last three
        // wrap a single clip in Ollie_Into and Ollie_to_Run and score 15.
        move.trickGrind = new List<PlayerMove.TrickStats> {
            Trick(clips, "Ollie_Into", "Ollie_(grind)_Loop", "Ollie_to_Run", 10), Trick(clips, "DarkSlide_Into", "DarkSlide_Loop", "DarkSlide_to_Run", 10),
            Trick(clips, "BoadrSlide_Into", "BoadrSlide_Loop", "BoadrSlide_to_Run", 10), Trick(clips, "50/50_Into", "50/50_Loop", "50/50_to_Run", 10),
            Trick(clips, "NoseSlide_Into", "NoseSlide_Loop", "NoseSlide_To_Run", 10), Trick(clips, "Ollie_Into", "PopShoveIt", "Ollie_to_Run", 15),
            Trick(clips, "Ollie_Into", "Manual", "Ollie_to_Run", 15), Trick(clips, "Ollie_Into", "KickFlip", "Ollie_to_Run", 15) };
        // The flip tricks have only a start clip, so Trick leaves the loop and end clips null,
        // sets looping false and gives each 20.
        move.trickFlip = new List<PlayerMove.TrickStats> {
            Trick(clips, "Ramp_Trick_Axial_900", null, null, 20), Trick(clips, "Ramp_Trick_Moon_720", null, null, 20),
            Trick(clips, "Ramp_Trick_900_McTwist", null, null, 20) };

        Make("Body", character.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
        // Hips and its four children are empty transforms with these names and no components.
        GameObject hips = Make("Hips", character.transform);
        Make("Dummy_Skate_CNT", hips.transform);
        Make("LeftHand", hips.transform);
        Make("RightHand", hips.transform);
        Make("Head", hips.transform);
        // The skate is made as its own root object rather than under the racer.
        move.mySkatePrefab = Simulation.MarkPrefab(Make("Skate", null, typeof(MeshRenderer)));

        move.boostParticlesPrefab = Particles("BoostParticles");
        move.midAirTrickParticlesPrefabs = new[] { Particles("MidAirTrailLeft"), Particles("MidAirTrailRight") };
        move.grindParticlesPrefab = Particles("GrindSparks");
        move.collectParticlesPrefab = Particles("CollectSparkle");
        move.hitParticlesPrefab = Particles("HitStars");
        move.punchParticlesPrefabs = new[] { Particles("PunchFlash") };
        // An empty array rather than null, so there are simply no glow particles.
        move.powerGlowParticles = new GameObject[0];
        move.GrindCarParticlesPrefab = Particles("GrindCarSparks");
        move.LandParticlesPrefab = Particles("LandDust");
        move.SwapLanesParticlesPrefab = Particles("SpeedLines");
        move.SelfIlummLightPrefab = Particles("SelfIllumLight");

        // One clip per name of the Sounds enum, in enum order. Moving and GrindingLoop are 2 long;
        // every other clip is 0.5.
        GameObject sounds = Make("Sounds", go.transform, typeof(AudioSource), typeof(SoundController));
        sounds.GetComponent<SoundController>().sounds = System.Enum.GetNames(typeof(Sounds))
            .Select(s => Clip(s, s == "Moving" || s == "GrindingLoop" ? 2f : 0.5f)).ToArray();
        return Simulation.MarkPrefab(go);
    }

    /// <summary>
    /// Clips are looked up by name, so a name missing from s_clips throws KeyNotFoundException. A
    /// null loop or end gives a null clip, and looping is true only when a loop clip is given.
    /// Every trick caps speed at 20.
    /// </summary>
    static PlayerMove.TrickStats Trick(Dictionary<string, AnimationClip> clips, string start, string loop, string end, int score) {
        return new PlayerMove.TrickStats { clipS = clips[start], clipL = loop == null ? null : clips[loop], clipE = end == null ? null : clips[end],
                                           looping = loop != null, maxSpeed = 20f, scoreToAdd = score };
    }

    static GameObject Particles(string name) { return Simulation.MarkPrefab(Make(name, null, typeof(ParticleSystem))); }

    /// <summary>A race-only bool variable asset, one per name.</summary>
    static GUIVariableBool Flag(string name) { return Variable<GUIVariableBool, bool>(name, false, false); }

    /// <summary>
    /// What a race shows on the screen besides the GUI (for `show`): each racer's lane, distance,
    /// speed, lap and clip, the order, Score and finish, the HalfPipe texture, the camera and the
    /// music. Empty when no race runs.
    /// </summary>
    public static List<string> RaceStatus() {
        var lines = new List<string>();
        SkateGameManager manager = Object.FindObjectOfType<SkateGameManager>();
        // No manager means no race, so the list comes back empty.
        if (manager == null) return lines;
        foreach (PlayerMove r in manager.racers.Where(r => r != null)) {
            // Takes the first animation state whose clip is currently playing, or "-" when none
            // is.
            AnimationState clip = r.character.Cast<AnimationState>().FirstOrDefault(s => r.character.IsPlaying(s.name));
            // The invariant culture keeps decimals written with a dot, whatever the machine's
            // locale.
            lines.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "racer {0}{1}: lane {2} at {3:F1} speed {4:F1} lap {5} anim {6} pos {7}",
                r.name, r.isAi ? "" : " (player)", r.spline == null ? "-" : r.spline.name, r.position, r.speed, r.lap,
                clip == null ? "-" : clip.name, r.transform.position));
        }
        // LastRacePosition is counted from zero, so it is shown plus one: 0 reads as position 1.
        // The finish part appears only when racers[0] exists and its match has ended.
        lines.Add("order: " + string.Join(", ", GlobalInformation.positionInTrack.Select(p => p == null ? "-" : p.name)) +
                  " | Score " + GlobalInformation.Score + " | race time " + manager.raceTime.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) +
                  (manager.racers[0] != null && manager.racers[0].MatchHasEnded() ? " | finished, position " + (GlobalInformation.LastRacePosition + 1) : "") +
                  (manager.IsPaused() ? " | paused" : ""));
        // One line per HalfPipe in the scene, naming the main texture of its first child renderer.
        foreach (HalfPipe pipe in Object.FindObjectsOfType<HalfPipe>())
            lines.Add("halfpipe texture " + pipe.GetComponentInChildren<MeshRenderer>().material.mainTexture.name);
        Camera cam = Camera.main;
        // The camera line is left out when no camera is tagged MainCamera.
        if (cam != null) lines.Add("camera at " + cam.transform.position + " fov " + cam.fieldOfView.ToString("F1", System.Globalization.CultureInfo.InvariantCulture));
        lines.Add("music " + (manager.SoundtrackSource.clip == null ? "-" : manager.SoundtrackSource.clip.name) + (manager.SoundtrackSource.isPlaying ? " playing" : " stopped"));
        // The feature lines come last. RaceFeatures.Status adds nothing when the manager has no
        // startupTrack.
        lines.AddRange(RaceFeatures.Status());
        return lines;
    }
}
