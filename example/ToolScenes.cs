// The example's tools: AnimationTest, the animation preview (AnimationTester and AnimationFamilyHelper)
// on a racer's character with every racer clip and the skateboard on its bone, under an orthographic
// camera with a logo that Aligner places at a screen fraction; and on the race levels, a marker that
// SplineTester keeps on the centre lane.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes {
    // ---- AnimationTest --------------------------------------------------------------------------

    static void AnimationTest() {
        // Orthographic, as Aligner needs: it takes the world point at depth 0 of its screen fraction.
        Camera cam = Make("Main Camera", null, typeof(Camera)).GetComponent<Camera>();
        cam.gameObject.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 1, -10);
        cam.orthographic = true;
        cam.orthographicSize = 1.5f;

        // The racer prefab's character, with its Animation, and its skateboard on the skate bone.
        PlayerMove racer = Racer(Characters[0], 0, false).GetComponent<PlayerMove>();
        GameObject character = (GameObject)Object.Instantiate(racer.character.gameObject);
        character.name = Characters[0];
        var tester = character.AddComponent<AnimationTester>();
        tester.animList = new List<string>();
        tester.attachObject = (GameObject)Object.Instantiate(racer.mySkatePrefab);
        tester.attachedToObject = character.transform.Find("Hips/Dummy_Skate_CNT").gameObject;
        tester.families = Families(character.animation, racer);
        Make("AnimationFamilyHelper", null, typeof(AnimationFamilyHelper)).GetComponent<AnimationFamilyHelper>().tester = tester;

        GameObject logo = Make("Logo", null, typeof(MeshRenderer), typeof(Aligner));
        logo.renderer.sharedMaterial = Mat("Logo");
        var aligner = logo.GetComponent<Aligner>();
        aligner.cam = cam;
        aligner.position = new Vector2(0.85f, 0.85f);
        aligner.scale = 0.5f;
    }

    /// <summary>
    /// What follows each clip: a grind trick's start goes on to its loops (at random when several),
    /// a loop to its end; Idle_Stand starts the run, Into_X goes on to X, a clip to its own _Loop or
    /// _to_Run, and steady clips play on. The rest have no family: the tester falls back to Run. Names
    /// are set as AnimationFamilyHelper left them in the editor (it runs in edit mode).
    /// </summary>
    static List<AnimationFamily> Families(Animation anim, PlayerMove racer) {
        var next = new Dictionary<AnimationClip, List<AnimationClip>>();
        void Add(AnimationClip from, AnimationClip to) {
            if (!next.ContainsKey(from)) next[from] = new List<AnimationClip>();
            if (!next[from].Contains(to)) next[from].Add(to);
        }
        foreach (PlayerMove.TrickStats t in racer.trickGrind) { Add(t.clipS, t.clipL); Add(t.clipL, t.clipE); }
        foreach (AnimationState s in anim) {
            string to = s.name == "Idle_Stand" ? "Into_Run" : s.name.StartsWith("Into_") ? s.name.Substring(5)
                      : s.clip.wrapMode == WrapMode.Loop ? s.name : anim[s.name + "_Loop"] != null ? s.name + "_Loop" : s.name + "_to_Run";
            if (!next.ContainsKey(s.clip) && anim[to] != null) Add(s.clip, anim[to].clip);
        }
        return next.Select(n => new AnimationFamily { name = n.Key.name, thisAnim = n.Key, nextAnim = n.Value.ToArray() }).ToList();
    }

    // ---- race levels ----------------------------------------------------------------------------

    static partial void AddRaceTools(GameObject track) {
        var tester = Make("SplineTester", track.transform.parent, typeof(SplineTester)).GetComponent<SplineTester>();
        tester.spline = track.GetComponent<Track>().mainTrackCenter;
        tester.go = Make("SplineMarker", track.transform.parent);
        tester.perc = 0.25f;
    }

    /// <summary>
    /// What the tools show (for `show`): the preview's playing clip and where its board is, Aligner's
    /// object with the screen fraction at which the camera sees it, SplineTester's object with the
    /// spline's point at its perc.
    /// </summary>
    public static List<string> ToolStatus() {
        var lines = new List<string>();
        foreach (AnimationTester t in Object.FindObjectsOfType<AnimationTester>())
            lines.Add("animation tester " + t.name + ": playing " + string.Join(", ", t.animation.Cast<AnimationState>().Where(s => s.enabled).Select(s => s.name)) +
                      " | " + t.attachObject.name + " at " + P(t.attachObject.transform.position) + ", " + t.attachedToObject.name + " at " + P(t.attachedToObject.transform.position));
        foreach (Aligner a in Object.FindObjectsOfType<Aligner>())
            lines.Add("aligner " + a.name + " at " + P(a.transform.position) + " scale " + P(a.transform.localScale) + ": screen fraction " + P(a.position) +
                      ", seen by " + a.cam.name + " at " + P((Vector2)a.cam.WorldToViewportPoint(a.transform.position)));
        foreach (SplineTester s in Object.FindObjectsOfType<SplineTester>())
            if (s.go != null && s.spline != null)
                lines.Add("spline tester: " + s.go.name + " at " + P(s.go.transform.position) + " facing " + P(s.go.transform.forward) +
                          ": " + s.spline.name + " at perc " + s.perc + " is " + P(s.spline.GetPositionOnSpline(s.perc)));
        return lines;
    }

    /// <summary>A point with two decimals (Unity's ToString rounds to one).</summary>
    static string P(Vector3 v) { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", v.x, v.y, v.z); }
    static string P(Vector2 v) { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", v.x, v.y); }
}
