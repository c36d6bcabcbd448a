// Screen placement, effects, animation preview and editor drawing, run by the engine on
// the example's scenes or on small scenes of their own.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class UtilityTests {
    /// <summary>A new start of the player on a scene of the test's own, at this screen size.</summary>
    static void Scene(System.Action build, int width = 1024, int height = 768) {
        // Reset clears the previous scene and screen state; the build callback runs while the
        // scene loads, so objects it stores in captured locals are ready when Scene returns.
        Simulation.Reset();
        Simulation.SetScreen(width, height);
        Simulation.RegisterScene("Test", build);
        Simulation.LoadScene("Test");
    }

    /// <summary>
    /// Vector2 arguments convert to Vector3 with z 0, and two values count as equal when they are
    /// within 0.001 of each other.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual); }

    /// <summary>
    /// The nodes are children named Node0, Node1 and so on, placed at the given world positions in
    /// order.
    /// </summary>
    static GameObject Spline(string name, Transform parent, params Vector3[] nodes) {
        GameObject go = Scenes.Make(name, parent, typeof(Spline));
        for (int i = 0; i < nodes.Length; i++) Scenes.Make("Node" + i, go.transform, typeof(SplineNode)).transform.position = nodes[i];
        return go;
    }

    // ---- 33: screen placement ---------------------------------------------------------------------

    [Fact]
    public void MainMenuScalesItsLayoutsAndSwapsThemWithTheOrientation() {
        Game.Start("Main");
        GUIText text = GameObject.Find("Single player").GetComponent<GUIText>();
        Assert.Equal("LandscapeView", text.transform.parent.name);
        // 36.07 here and 43.51 in portrait both keep only the whole part, so font sizes are
        // truncated, not rounded.
        Assert.Equal(36, text.fontSize);                                   // 28 * 1024/795
        // In landscape, x is scaled by the screen width over 795 and y by the height over 530.
        Near(new Vector2(-80 * 1024f / 795, 14 * 768f / 530), text.pixelOffset);
        Assert.Equal("[0,0,1024,768]", Simulation.Px(GameObject.Find("LandscapeBackground").GetComponent<GUITexture>().GetScreenRect()));

        // FaceUp after Portrait keeps the portrait layout rather than switching back.
        Game.Play("orient Portrait", "orient FaceUp");
        text = GameObject.Find("Single player").GetComponent<GUIText>();
        Assert.Equal("PortraitView", text.transform.parent.name);
        Assert.Null(GameObject.Find("LandscapeView"));
        Assert.Equal(43, text.fontSize);                                   // 20 * 768/353
        Assert.Equal("[128,-128,768,1024]", Simulation.Px(GameObject.Find("PortraitBackground").GetComponent<GUITexture>().GetScreenRect()));
        // Sending OnMouseDown to the Single player text loads LevelSelection.
        Game.Play("send \"Single player\" OnMouseDown", "wait 0.1");
        Assert.Equal("LevelSelection", Application.loadedLevelName);
    }

    [Fact]
    public void ScaleFactorsComeFromTheScreensShortAndLongSides() {
        GUIText Text(string name, Transform parent) {
            GUIText t = Scenes.Make(name, parent, typeof(GUIText)).GetComponent<GUIText>();
            t.fontSize = 10; t.pixelOffset = new Vector2(100, 100);
            return t;
        }
        GUIText portrait = null, landscape = null;
        GUITexture box = null;
        Scene(() => {
            var adjust = Scenes.Make("Adjust", null, typeof(adjustScreenSize)).GetComponent<adjustScreenSize>();
            adjust.PortraitView = Scenes.Make("P"); adjust.LandscapeView = Scenes.Make("L");
            portrait = Text("PText", adjust.PortraitView.transform);
            landscape = Text("LText", adjust.LandscapeView.transform);
            box = Scenes.Make("LBox", adjust.LandscapeView.transform, typeof(GUITexture)).GetComponent<GUITexture>();
            box.pixelInset = new Rect(10, 10, 100, 100);
        }, 720, 1280);
        // One Step after the orientation is set is enough for both layouts to be scaled.
        Simulation.SetOrientation(DeviceOrientation.Unknown);
        Simulation.Step();

        // Portrait scales x by the short side over 353 and y by the long side over 530; landscape
        // scales x by the long side over 795 and y by the short side over 530.
        Near(new Vector2(100 * 720f / 353, 100 * 1280f / 530), portrait.pixelOffset);     // about 2.04 and 2.42
        // Font size uses the x factor, truncated: 10 × 2.04 gives 20 and 10 × 1.61 gives 16.
        Assert.Equal(20, portrait.fontSize);
        Near(new Vector2(100 * 1280f / 795, 100 * 720f / 530), landscape.pixelOffset);    // about 1.61 and 1.36
        Assert.Equal(16, landscape.fontSize);
        // A GUITexture's pixelInset is scaled by the landscape factors in all four fields;
        // Rect.ToString rounds to two decimals, so that is the precision checked.
        Assert.Equal(new Rect(16.1f, 13.58f, 161.01f, 135.85f).ToString(), box.pixelInset.ToString());
        Assert.True(landscape.gameObject.activeInHierarchy);                               // unknown starts in landscape
        Assert.False(portrait.gameObject.activeInHierarchy);
    }

    [Fact]
    public void AlignerPutsItsObjectAtAScreenFractionAndScalesItOnce() {
        Game.Start("AnimationTest");
        Game.Play("wait 0.1");
        Transform logo = GameObject.Find("Logo").transform;
        // The camera at (0, 1, -10) sees 1.5 units above its centre and 1.5 * 4/3 beside it; 0.85 of the screen is 0.7 of that off centre.
        Near(new Vector3(0.7f * 2, 1 + 0.7f * 1.5f, 0), logo.position);
        Near(new Vector3(0.5f, 0.5f, 0.5f), logo.localScale);
    }

    // ---- 34: effects ------------------------------------------------------------------------------

    [Fact]
    public void RaceSceneryScrollsSwapsFacadesAndDrawsTheGauge() {
        Game.Start("Town");
        Game.Play("wait 1");
        Assert.Equal(-31 / 30f * 0.25f, GameObject.Find("River").renderer.material.mainTextureOffset.y, 3);
        Assert.Equal(new[] { "FacadeTown", "Roof (Instance)" }, GameObject.Find("House2").renderer.materials.Select(m => m.name));
        // House1 and House3 hold the same first material object, not two copies.
        Assert.Same(GameObject.Find("House1").renderer.materials[0], GameObject.Find("House3").renderer.materials[0]);

        GameObject gauge = GameObject.Find("Gauge");
        Mesh mesh = gauge.GetComponent<MeshFilter>().mesh;
        // An unset gauge has only two vertices and no triangles; each segment adds one vertex and
        // three triangle indices, so there are segments + 2 vertices in all.
        Assert.Equal((2, 0), (mesh.vertices.Length, mesh.triangles.Length));
        Assert.Equal(Color.red, gauge.renderer.material.color);
        gauge.GetComponent<DynamicGauge>().SetValue(0.5f);                 // 16 segments, clockwise from the top
        Assert.Equal((18, 48), (mesh.vertices.Length, mesh.triangles.Length));
        // With 32 segments to the circle, vertex 9 is expected at (1, 0, 0), a quarter turn
        // clockwise from the top, and the half-disc spans 1 by 2.
        Near(new Vector3(1, 0, 0), mesh.vertices[9]);
        Near(new Vector3(1, 2, 0), mesh.bounds.size);

        HalfPipe pipe = Object.FindObjectOfType<HalfPipe>();
        for (int i = 0; i < 4; i++) pipe.ChangeTextures();                // stays on lap 4
        Assert.Equal("Lap4", pipe.GetComponentInChildren<MeshRenderer>().material.mainTexture.name);
    }

    [Fact]
    public void TextureOffsetWrapsAtMinusOneAndTheGaugeFollowsTheValue() {
        Material shared = new Material(Shader.Find("Diffuse")) { name = "Water" };
        GameObject water = null;
        DynamicGauge gauge = null;
        Scene(() => {
            water = Scenes.Make("Water", null, typeof(MeshRenderer), typeof(AnimateTexture));
            water.renderer.sharedMaterial = shared;
            water.GetComponent<AnimateTexture>().dir = 2;
            water.GetComponent<AnimateTexture>().speed = 4.5f;              // 0.15 a frame
            gauge = Scenes.Make("Gauge", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(DynamicGauge)).GetComponent<DynamicGauge>();
        });
        // Six Steps of 0.15 move both offset axes to -0.9, since dir 2 scrolls x and y together.
        for (int i = 0; i < 6; i++) Simulation.Step();
        Near(new Vector2(-0.9f, -0.9f), water.renderer.material.mainTextureOffset);
        Simulation.Step();                                                  // -1.05 wraps to 0
        Near(Vector2.zero, water.renderer.material.mainTextureOffset);
        Assert.Equal(Vector2.zero, shared.mainTextureOffset);               // the shared material is not scrolled

        Mesh mesh = gauge.GetComponent<MeshFilter>().mesh;
        gauge.SetValue(0.25f);
        // Eight segments give 8 + 2 vertices.
        Vector3[] quarter = mesh.vertices;
        Assert.Equal(10, quarter.Length);
        gauge.SetValue(0.26f);                                              // still 8 segments: not rebuilt
        Assert.Same(quarter, mesh.vertices);
        gauge.SetValue(-0.5f);                                              // negative changes nothing
        Assert.Same(quarter, mesh.vertices);
        gauge.SetValue(3f);                                                 // clamps to the full circle
        // The full circle has 32 segments, 34 vertices and 96 indices, and the disc is 2 across.
        Assert.Equal((34, 96), (mesh.vertices.Length, mesh.triangles.Length));
        Near(new Vector3(2, 2, 0), mesh.bounds.size);
    }

    // ---- 35: animation preview --------------------------------------------------------------------

    [Fact]
    public void AnimationTesterChainsFamiliesFallsBackToRunAndOffersAButtonPerClip() {
        Game.Start("AnimationTest");
        Animation anim = GameObject.Find("Kai").animation;
        AnimationTester tester = anim.GetComponent<AnimationTester>();
        Transform bone = GameObject.Find("Dummy_Skate_CNT").transform;
        // The skate is expected to be placed on this bone during the update, so moving the bone by
        // hand shows up in Skate(Clone)'s position.
        bone.position = new Vector3(1, 2, 3);
        Game.Play("wait 0.1");                                              // Idle_Stand's family starts the run
        Assert.True(anim.IsPlaying("Into_Run"));
        Near(bone.position, GameObject.Find("Skate(Clone)").transform.position);
        Assert.Equal(new[] { "Ollie_Into" }, tester.families.Where(f => f.random).Select(f => f.name));   // it goes on to four loops

        Game.Play("wait 0.5");
        Assert.True(anim.IsPlaying("Run"));
        var buttons = Simulation.Drawn.Where(d => d.kind == "button").ToList();
        // The buttons are 134 wide and 50 high, stacked down from y 0.
        Assert.Equal(tester.animList.Take(16), buttons.Select(b => b.text));   // a screen's worth of the list
        Assert.Equal(new Rect(0, 50, 134, 50), buttons[1].rect);
        // The name of the clip now playing is drawn as a label.
        Assert.Contains(Simulation.Drawn, d => d.kind == "label" && d.text == "Run" && d.rect == new Rect(512, 0, 150, 20));
        Game.Play("click 67 343");                                          // the "HeelFlip" button
        Assert.True(anim.IsPlaying("HeelFlip"));
        Game.Play("wait 1");                                                // HeelFlip has no family: back to Run
        Assert.True(anim.IsPlaying("Run"));
        // A clip with no family is followed by Run, and a log line says no next animation was
        // found.
        Assert.Contains(Simulation.Log, l => l.Contains("Next Animation Not Found"));
        tester.families.Add(new AnimationFamily { thisAnim = anim["Land"].clip, nextAnim = new AnimationClip[0] });
        Game.Play("click 67 243", "wait 1");                                // "Land", whose family has no next clip yet: back to Run
        Assert.True(anim.IsPlaying("Run"));

        Game.Play("swipe 67 100 200 700", "swipe 67 100 200 700", "swipe 67 100 200 700", "swipe 67 100 200 700");
        // Four long swipes scroll the list, so the buttons drawn run from index 39 to its end.
        Assert.Equal(tester.animList.Skip(39), Simulation.Drawn.Where(d => d.kind == "button").Select(b => b.text));
        Assert.True(anim.IsPlaying("Run"));                                 // scrolling clicks nothing
    }

    // ---- 36: editor drawing and spline tools ------------------------------------------------------

    [Fact]
    public void TrackPieceDrawsItsLanesWithArrowheadsAndTheGeneratorItsEnds() {
        Simulation.Reset();
        GameObject piece = Scenes.Make("Piece", null, typeof(TrackPiece));
        Spline("SplineL", piece.transform, new Vector3(-2, 0, 0), new Vector3(-2, 0, 10), new Vector3(-2, 0, 20));
        GameObject centre = Spline("SplineC", piece.transform, new Vector3(0, 0, 0), new Vector3(0, 0, 10));
        Spline("Other", piece.transform, Vector3.zero, Vector3.one);
        GameObject gen = Scenes.Make("Generator", null, typeof(ObstacleGenerator));
        gen.transform.position = new Vector3(10, 0, 0);
        var generator = gen.GetComponent<ObstacleGenerator>();
        generator.startingPoint = new Vector3(0, 0, 5); generator.endingPooint = new Vector3(0, 0, -5);

        List<GizmoDrawn> drawn = Simulation.DrawGizmos();
        // The gizmos are four red lines, then three green ones; the last two green lines are the
        // arrowhead barbs.
        Assert.Equal(new[] { Color.red, Color.red, Color.red, Color.red, Color.green, Color.green, Color.green }, drawn.Select(d => d.color));
        // drawn[1] is SplineL's second segment, from node 1 to node 2.
        Near(new Vector3(-2, 0, 10), drawn[1].from);
        Near(new Vector3(-2, 0, 20), drawn[1].to);
        // Barbs: 1 unit long, 20 degrees either side of the way back.
        float s = Mathf.Sin(20 * Mathf.Deg2Rad), c = Mathf.Cos(20 * Mathf.Deg2Rad);
        // The barbs end on either side of the line back from the centre lane's last node, (0, 0,
        // 10).
        Near(new Vector3(s, 0, 10 - c), drawn[5].to);
        Near(new Vector3(-s, 0, 10 - c), drawn[6].to);

        drawn = Simulation.DrawGizmos(gen);
        // With no spline set, the spheres sit at the generator's position plus startingPoint
        // (green) and plus endingPooint (red).
        Assert.Equal(new[] { ("sphere", Color.green, new Vector3(10, 0, 5)), ("sphere", Color.red, new Vector3(10, 0, -5)) },
                     drawn.Skip(7).Select(d => (d.kind, d.color, d.from)));
        // Locked to a spline, the distances act as fractions of its length: 0.5 and 1 on the
        // 10-unit centre lane give z 5 and 10, and the generator's own position no longer counts.
        generator.lockToSpline = centre.GetComponent<Spline>();
        generator.startingDistanceOnSpline = 0.5f; generator.endingDistanceOnSpline = 1;
        drawn = Simulation.DrawGizmos(gen);
        Near(new Vector3(0, 0, 5), drawn[7].from);
        Near(new Vector3(0, 0, 10), drawn[8].from);
    }

    [Fact]
    public void SplineTesterRidesItsSplineAndTrackFindsItsLanesByName() {
        Game.Start("Town");
        Transform marker = GameObject.Find("SplineMarker").transform;       // a quarter along the centre lane
        Near(new Vector3(0, 0, Scenes.TrackLength / 4), marker.position);
        // The marker faces along the lane, toward +z.
        Near(Vector3.forward, marker.forward);

        Track track = null;
        Scene(() => {
            // These are three straight lanes, 50 long, at x -2, 0 and 2; only the centre one is
            // assigned, and the Step lets the Track find the others by name.
            foreach (var (lane, x) in new[] { ("Spline2L", -2f), ("Spline2C", 0f), ("Spline2R", 2f) })
                Spline(lane, null, new Vector3(x, 0, 0), new Vector3(x, 0, 50));
            track = Scenes.Make("Fork", null, typeof(Track)).GetComponent<Track>();
            track.mainTrackCenter = GameObject.Find("Spline2C").GetComponent<Spline>();
            track.inverted = true;
        });
        Simulation.Step();
        Assert.Equal("Spline2R", track.mainTrackLeft.name);                // inverted swaps the lanes found
        Assert.Equal("Spline2L", track.mainTrackRight.name);
        // Points at x -1.8 and 0.2 go to the lanes nearest them.
        Assert.Equal("Spline2L", track.GetClosestSplineToPos(new Vector3(-1.8f, 0, 20)).name);
        Assert.Equal("Spline2C", track.GetClosestSplineToPos(new Vector3(0.2f, 0, 20)).name);
        // With inverted set, Spline2L is the track's right lane, and x -1 is 1 unit from both it
        // and the centre.
        Assert.Equal("Spline2L", track.GetClosestSplineToPos(new Vector3(-1, 0, 20)).name);   // the right lane wins a tie with the centre
        Assert.True(track.DoesTrackContainSpline(track.mainTrackRight));
    }
}
