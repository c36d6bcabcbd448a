// The race level's track features, placed by distance along the lanes of the track that
// the race builder hands over: coins, a dropped barrel (ActivateObjectOnTime), rails with the grind
// minigame's pad, a ramp, a fork, a boost pad, a slow zone, obstacles (standing, moving, spawned
// along a lane and across the track) and the racers' fight areas.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes {
    static partial void AddTrackFeatures(GameObject track) { RaceFeatures.Build(track); }

    public static class RaceFeatures {
        /// <summary>Where the features are, in units along the lanes (the oncoming cars: spline parameter).</summary>
        public const float Coins = 30f, DropTrigger = 90f, Barrel = 130f, Rails = 170f, Crossing = 270f, RampAt = 300f,
                           ForkAt = 390f, BoostAt = 480f, SlowAt = 510f, Box = 545f, Mover = 575f, Oncoming = 0.95f;
        public const float RailLength = 80f;

        static Spline left, center, right;
        static Transform root;

        public static void Build(GameObject track) {
            Track t = track.GetComponent<Track>();
            left = t.mainTrackLeft; center = t.mainTrackCenter; right = t.mainTrackRight;
            root = Make("Track features").transform;
            float w = Vector3.Distance(At(left, 10f), At(center, 10f));

            // Coins: five on the left lane; the fifth sets the rivals' dropObstacles.
            for (int i = 0; i < 5; i++) Trigger("Coin " + (i + 1), "Collectable", left, Coins + 5f * i, new Vector3(1.5f, 1.5f, 1.5f), 0.5f, typeof(Collectable), typeof(NetworkView));

            // A racer whose dropObstacles is set rolls the barrel down the centre lane toward the racers.
            GameObject barrel = Trigger("Barrel", "Obstacle", center, Barrel, new Vector3(1.5f, 1.5f, 1.5f), 0f, typeof(MeshRenderer), typeof(SimpleObstacleAI));
            barrel.layer = ObstacleLayer;
            var roll = barrel.GetComponent<SimpleObstacleAI>();
            roll.v1 = At(center, Barrel + 30f) + Vector3.up * 4f;
            roll.v2 = At(center, Barrel);
            roll.bounceFloor = roll.v2.y; roll.bounceForce = 1f; roll.fakeGravity = 4f; roll.objectSpeed = 8f; roll.loop = false;
            barrel.transform.position = roll.v1;
            barrel.SetActive(false);
            Trigger("Barrel drop", "Untagged", center, DropTrigger, new Vector3(3 * w + 2, 3f, 2f), 1f, typeof(ActivateObjectOnTime))
                .GetComponent<ActivateObjectOnTime>().objectToActivate = barrel;

            // Rails: a grind spline beside the outer lanes, back to the lane at the end.
            Rail("Rail left", "TrickLeft", left, Rails, -w);
            Rail("Rail right", "TrickRight", right, Rails, w);

            // Ramp: a trigger across the lanes, one flight spline per lane.
            GameObject ramp = Trigger("Ramp", "Ramp", center, RampAt, new Vector3(3 * w + 2, 3f, 2f), 1f, typeof(Ramp));
            Ramp r = ramp.GetComponent<Ramp>();
            r.splineLeft = Flight("Ramp left", ramp.transform, left).gameObject;
            r.spineMiddle = Flight("Ramp middle", ramp.transform, center).gameObject;
            r.splineRight = Flight("Ramp right", ramp.transform, right).gameObject;

            Fork(w);

            Trigger("Boost pad", "Boost", center, BoostAt, new Vector3(3 * w + 2, 2f, 3f), 0.5f, typeof(TrackBoost));
            Trigger("Slow zone", "Slow", center, SlowAt, new Vector3(3 * w + 2, 2f, 10f), 0.5f);

            // Obstacles: a box on the left lane, a car going to and fro across the lanes, cars spawned
            // on the centre lane coming toward the racers and cars crossing the track.
            Obstacle("Box pack", left, Box);
            GameObject mover = Obstacle("Moving car", center, Mover);
            var to = mover.AddComponent<SimpleMovingAI>();
            to.v1 = At(left, Mover); to.v2 = At(right, Mover); to.Speed = 4f;

            var oncoming = Make("Oncoming cars", root, typeof(ObstacleGenerator)).GetComponent<ObstacleGenerator>();
            oncoming.lockToSpline = center; oncoming.asideSpline = right;
            oncoming.startingDistanceOnSpline = Oncoming; oncoming.endingDistanceOnSpline = 0f; oncoming.dir = -1;
            oncoming.objectSpeed = 10f; oncoming.spawnTimeMax = 8f; oncoming.timeToStartSpawning = 1f;
            oncoming.spawnableObject = new List<GameObject> { Prefab("Car"), Prefab("Van") };
            GameObject coin = Simulation.MarkPrefab(Make("Car coin", null, typeof(Collectable), typeof(BoxCollider)));
            coin.tag = "Collectable";
            Solid(coin, new Vector3(1.5f, 1.5f, 1.5f));
            oncoming.spawnableCollectibles = new List<GameObject> { coin };

            var crossing = Make("Crossing cars", root, typeof(ObstacleGenerator)).GetComponent<ObstacleGenerator>();
            crossing.transform.position = At(center, Crossing);
            crossing.transform.rotation = Along(center, Crossing);
            crossing.startingPoint = new Vector3(-3 * w, 0, 0); crossing.endingPooint = new Vector3(3 * w, 0, 0);
            crossing.objectSpeed = 6f; crossing.spawnTimeMax = 6f;
            crossing.spawnableObject = new List<GameObject> { Prefab("Crossing car") };
            crossing.spawnableCollectibles = new List<GameObject>();

            FightAreas(w);
        }

        /// <summary>
        /// What the features show (for `show`): the grind gauge while it runs, the racers' coins and
        /// obstacle flags, every obstacle on the track with its lane and distance, and what blinks.
        /// </summary>
        public static List<string> Status() {
            var lines = new List<string>();
            SkateGameManager manager = Object.FindObjectOfType<SkateGameManager>();
            if (manager == null || manager.startupTrack == null) return lines;
            Track track = manager.startupTrack;
            SkateMinigame game = Object.FindObjectOfType<SkateMinigame>();
            if (game != null && game.enabled) lines.Add("grind gauge tilt " + N(game.GetTilt()) + " (fails past " + N(game.failValue) + ")");
            lines.Add("coins " + string.Join(", ", manager.racers.Where(r => r != null).Select(r =>
                r.name + " " + r.NCoinsCollected + (r.dropObstacles ? " (drops obstacles)" : ""))));
            var blinking = Object.FindObjectsOfType<FlickerObject>().Where(f => f.target != null).Select(f => f.target).ToList();
            foreach (GameObject o in GameObject.FindGameObjectsWithTag("Obstacle")) {
                Vector3 p = o.transform.position;
                Spline lane = track.GetClosestSplineToPos(p);
                lines.Add("obstacle " + o.name + " on " + lane.name + " at " + N(lane.ConvertNormalizedParameterToDistance(lane.GetClosestPointParam(p, 5, 0, 1, 0.01f))) +
                          (p.y > 0.5f ? " height " + N(p.y) : "") + (blinking.Contains(o) ? " blinking" : ""));
            }
            foreach (PlayerMove r in manager.racers.Where(r => r != null && r.isAi && r.spline != null))
                foreach (GameObject o in GameObject.FindGameObjectsWithTag("Obstacle")) {
                    float ahead = r.spline.ConvertNormalizedParameterToDistance(r.spline.GetClosestPointParam(o.transform.position, 5, 0, 1, 0.01f)) - r.position;
                    if (track.GetClosestSplineToPos(o.transform.position) == r.spline && ahead > 0 && ahead < 20)
                        lines.Add(r.name + " sees " + o.name + " " + N(ahead) + " ahead on its lane");
                }
            foreach (GameObject o in blinking.Where(o => o.GetComponent<PlayerMove>() != null))
                lines.Add(o.name + " blinking, " + (o.GetComponentInChildren<Renderer>().enabled ? "shown" : "hidden"));
            return lines;
        }

        static string N(float f) { return f.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture); }

        /// <summary>Point of a lane at a distance along it.</summary>
        public static Vector3 At(Spline lane, float d) {
            return lane.GetPositionOnSpline(lane.ConvertDistanceToNormalizedParameter(d));
        }

        static Quaternion Along(Spline lane, float d) {
            return Quaternion.LookRotation(lane.GetTangentToSpline(lane.ConvertDistanceToNormalizedParameter(d)));
        }

        /// <summary>A trigger box on a lane at distance d, turned along it, lifted by y.</summary>
        static GameObject Trigger(string name, string tag, Spline lane, float d, Vector3 size, float y, params System.Type[] components) {
            GameObject go = Make(name, root, components);
            go.tag = tag;
            go.transform.position = At(lane, d) + Vector3.up * y;
            go.transform.rotation = Along(lane, d);
            Solid(go, size);
            return go;
        }

        static void Solid(GameObject go, Vector3 size) {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = true;
        }

        static GameObject Obstacle(string name, Spline lane, float d) {
            GameObject go = Trigger(name, "Obstacle", lane, d, new Vector3(2f, 2f, 3f), 1f, typeof(MeshRenderer));
            go.layer = ObstacleLayer;
            return go;
        }

        static GameObject Prefab(string name) {
            GameObject go = Make(name, null, typeof(MeshRenderer));
            go.tag = "Obstacle";
            go.layer = ObstacleLayer;
            Solid(go, new Vector3(2f, 2f, 3f));
            return Simulation.MarkPrefab(go);
        }

        static void Rail(string name, string tag, Spline lane, float d, float side) {
            GameObject rail = Trigger(name, tag, lane, d + 12.5f, new Vector3(2f, 3f, 45f), 1f, typeof(TrackGrind));
            rail.GetComponent<TrackGrind>().splineToGoBackTo = lane;
            var points = new List<Vector3>();
            for (float s = 5f; s <= RailLength + 5f; s += RailLength / 4)
                points.Add(At(lane, d + s) + Along(lane, d + s) * Vector3.right * side + Vector3.up);
            Path(name + " spline", rail.transform, points);
        }

        /// <summary>Up from the lane and down again onto it, 40 units on.</summary>
        static Spline Flight(string name, Transform ramp, Spline lane) {
            float[] heights = { 0f, 3f, 5f, 3f, 0f };
            var points = new List<Vector3>();
            for (int i = 0; i < heights.Length; i++) points.Add(At(lane, RampAt + 10f * i) + Vector3.up * heights[i]);
            return Path(name, ramp, points);
        }

        /// <summary>
        /// A fork to the left off the left lane. PlayerMove takes it in the fork object's frame: the
        /// rider comes along its -z at x 1.43 and curves to its +x, so the object looks back along the
        /// track, 1.43 to the right of the left lane. Its three lanes run out to the left, along and
        /// back to the left lane, where the ForkExit hands the rider back to the main track's lanes.
        /// </summary>
        static void Fork(float w) {
            Vector3 f = Along(left, ForkAt) * Vector3.forward, side = Vector3.Cross(f, Vector3.up);
            Vector3 origin = At(left, ForkAt) - side * 1.432671f;
            Trigger("Fork prepare", "ForkPrepareLeft", left, ForkAt - 27f, new Vector3(2f, 3f, 36f), 1f);
            GameObject fork = Make("Fork", root, typeof(BoxCollider), typeof(Track));
            fork.tag = "ForkLeft";
            fork.transform.position = origin;
            fork.transform.rotation = Quaternion.LookRotation(-f);
            BoxCollider box = fork.GetComponent<BoxCollider>();
            box.isTrigger = true; box.center = new Vector3(1.432671f, 1f, 4f); box.size = new Vector3(2f, 3f, 6f);

            // Centre line of the fork: (out to the left, along the track) from the origin.
            Vector2[] line = { new Vector2(4, -1), new Vector2(12, 4), new Vector2(16, 20), new Vector2(16, 50), new Vector2(10, 66), new Vector2(5, 72) };
            Track track = fork.GetComponent<Track>();
            Spline[] lanes = new Spline[3];
            for (int k = 0; k < 3; k++) {
                var points = new List<Vector3>();
                for (int i = 0; i < line.Length; i++) {
                    Vector2 dir = line[Mathf.Min(i + 1, line.Length - 1)] - line[Mathf.Max(i - 1, 0)];
                    Vector2 normal = new Vector2(dir.y, -dir.x).normalized * (1 - k) * w;   // k 0: the left lane
                    Vector2 p = line[i] + normal;
                    points.Add(origin + side * p.x + f * p.y + Vector3.up * (At(left, ForkAt).y - origin.y));
                }
                lanes[k] = Path(new[] { "Fork L", "Fork C", "Fork R" }[k], fork.transform, points);
            }
            track.mainTrackLeft = lanes[0]; track.mainTrackCenter = lanes[1]; track.mainTrackRight = lanes[2];

            Vector3 end = lanes[1].GetPositionOnSpline(1f);
            GameObject exit = Make("Fork exit", root, typeof(BoxCollider));
            exit.tag = "ForkExit";
            Vector3 ahead = lanes[1].GetTangentToSpline(1f).normalized;
            exit.transform.position = end - ahead * 4f + Vector3.up;
            exit.transform.rotation = Quaternion.LookRotation(ahead);
            exit.GetComponent<BoxCollider>().isTrigger = true;
            exit.GetComponent<BoxCollider>().size = new Vector3(3 * w + 2, 3f, 12f);
            Track back = Make("Main track", exit.transform, typeof(Track)).GetComponent<Track>();
            back.mainTrackLeft = left; back.mainTrackCenter = center; back.mainTrackRight = right;
        }

        /// <summary>
        /// A trigger tagged FightArea on every racer prefab, reaching the next lane on each side, so
        /// that racers side by side can punch each other.
        /// </summary>
        static void FightAreas(float w) {
            SinglePlayerManager spm = Object.FindObjectOfType<SinglePlayerManager>();
            SkateGameManager manager = spm != null && spm.skateManagerPrefab != null ? spm.skateManagerPrefab.GetComponent<SkateGameManager>() : null;
            if (manager == null) return;
            foreach (GameObject racer in manager.players.Concat(manager.enemies)) {
                if (racer.transform.Find("FightArea") != null) continue;
                GameObject area = Make("FightArea", racer.transform, typeof(BoxCollider));
                area.tag = "FightArea";
                area.transform.localPosition = Vector3.up;
                area.transform.localRotation = Quaternion.identity;
                BoxCollider box = area.GetComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = new Vector3(2 * w + 1, 2f, 4f);
            }
        }
    }
}
