// The race level's track features as the game joins them: rails and the grind gauge,
// boost, slow, ramp, fork and coins, crashes and fights, the AI rivals and the obstacles; and the
// rules they rest on.
using System.Linq;
using UnityEngine;
using Xunit;
using F = Scenes.RaceFeatures;

/// <summary>
/// Each test builds a race with Race, moves the player with Put, and runs frames through script
/// waits or Simulation.Step. Distances come from Scenes.RaceFeatures, aliased F, so positions
/// follow the track's features.
/// </summary>
public class RaceFeatureTests {
    /// <summary>A single player race on Town, the player on the left lane; rivals off unless kept.</summary>
    static PlayerMove Race(bool rivals = false, string difficulty = "medium") {
        GlobalInformation.SinglePlayer = GlobalInformation.ReadyToStartRace = true;
        GlobalInformation.SelectedCharacter = -1;
        GlobalInformation.posID = 0;
        // Seed 7 makes the random choices repeat, so spawns and rival decisions are the same on
        // every run.
        Random.seed = 7;
        Game.Start("Town");
        Scenes.Difficulty.Value = difficulty;
        // Rivals are disabled unless a test keeps them, so only the player moves.
        foreach (PlayerMove r in Rivals()) r.enabled = rivals;
        // One second lets the race begin before racers[0], the player, is returned.
        Game.Play("wait 1");
        return SkateGameManager.Instance.racers[0];
    }

    static PlayerMove[] Rivals() { return SkateGameManager.Instance.racers.Where(r => r.isAi).ToArray(); }

    /// <summary>Puts a racer at this distance on its lane, in the next frame.</summary>
    static void Put(PlayerMove racer, float d) { racer.position = d; Simulation.Step(); }

    static string Clip(PlayerMove racer) {
        // Returns the name of the first clip the character's Animation is playing, or null when
        // none is; the Animation is enumerated as AnimationState items.
        return racer.character.Cast<AnimationState>().Where(s => racer.character.IsPlaying(s.name)).Select(s => s.name).FirstOrDefault();
    }

    static GameObject Box(Vector3 at) {
        // A trigger box tagged Obstacle on the obstacle layer, 2 x 2 x 3. It is raised one unit,
        // half its height, so its bottom sits at the given point's height.
        GameObject box = new GameObject("Test box", typeof(BoxCollider), typeof(MeshRenderer)) { tag = "Obstacle", layer = Scenes.ObstacleLayer };
        box.transform.position = at + Vector3.up;
        box.GetComponent<BoxCollider>().isTrigger = true;
        box.GetComponent<BoxCollider>().size = new Vector3(2, 2, 3);
        return box;
    }

    [Fact]
    public void SwipeOntoTheRailGrindsWithTheNeedleAndTheButtonsUntilItFails() {
        PlayerMove player = Race();
        SkateMinigame game = Object.FindObjectOfType<SkateMinigame>();
        // Five units before the rails. The leftward swipe moves onto the left rail, and the click
        // at x 920 pushes the grind gauge right.
        Put(player, F.Rails - 5);
        Game.Play("swipe 460 400 400 400", "click 920 183", "wait 0.5");
        Assert.True(player.IsInTrickMode());
        Assert.Equal("Rail left spline", player.spline.name);
        Assert.True(game.enabled);
        float pushedRight = game.GetTilt();
        Assert.True(pushedRight > 0.2f);
        // A click on the left side pulls the needle back.
        Game.Play("click 100 183", "wait 0.5");
        Assert.True(game.GetTilt() < pushedRight);
        // Without more input the grind fails within 2 s and the rider falls. After 2.5 s more it
        // is back on SplineL, past the rail's end.
        Game.Play("wait 2");
        Assert.False(player.IsInTrickMode());
        Assert.True(player.OnGround());
        Game.Play("wait 2.5");
        Assert.Equal("SplineL", player.spline.name);
        Assert.True(player.position >= F.Rails + F.RailLength);
    }

    [Fact]
    public void GrindFailsOnlyPastTheFailValue() {
        PlayerMove player = Race();
        SkateMinigame game = Object.FindObjectOfType<SkateMinigame>();
        Put(player, F.Rails - 5);
        Game.Play("swipe 460 400 400 400", "wait 0.2");
        // A zero time step keeps the gauge still while each value is checked. Exactly failValue
        // still holds, while 0.01 past the negative limit fails with Fall_Back.
        game.tiltFactor = game.failValue;
        game.UpdateGame(0f);
        Assert.True(player.IsInTrickMode());
        game.tiltFactor = -game.failValue - 0.01f;
        game.UpdateGame(0f);
        Assert.False(player.IsInTrickMode());
        Assert.Equal("Fall_Back", Clip(player));
    }

    [Fact]
    public void CoinsBoostSlowRampAndFork() {
        PlayerMove player = Race();
        // Starting at 100 and waiting 2 s brings the player up to speed before the boost.
        Put(player, 100);
        Game.Play("wait 2");
        Put(player, F.BoostAt - 5);
        Game.Play("wait 0.5");
        // The boost takes the speed above topSpeed. A second later the slow zone has cut it to at
        // most topSpeed - slowSpeed.
        Assert.True(player.speed > player.topSpeed);
        Game.Play("wait 1");
        Assert.True(player.speed <= player.topSpeed - player.slowSpeed);

        Put(player, F.RampAt - 20);
        // Steps at most 90 frames, until the player is 0.5 high on the ramp, then the tap starts a
        // trick. Landing adds 5 to the score.
        for (int i = 0; i < 90 && player.transform.position.y < 0.5f; i++) Simulation.Step();
        Game.Play("click 512 384", "wait 0.2");
        Assert.Equal("Ramp left", player.spline.name);
        Assert.StartsWith("Ramp_Trick", Clip(player));
        Game.Play("wait 2");
        Assert.Equal("SplineL", player.spline.name);
        Assert.Equal(5, GlobalInformation.Score);

        // The leftward swipe before the fork takes its left branch, and 6 s later the player is
        // back on SplineL.
        Put(player, F.ForkAt - 30);
        Game.Play("swipe 460 400 400 400", "wait 1.5");
        Assert.Equal("Fork L", player.spline.name);
        Assert.Equal("Fork", player.currentTrack.name);
        Game.Play("wait 6");
        Assert.Equal("SplineL", player.spline.name);

        Put(player, F.Coins - 5);
        Game.Play("wait 2.5");
        // The coin row adds 13 to the 5 from the ramp.
        Assert.Equal(5 + 13, GlobalInformation.Score);
    }

    [Fact]
    public void EveryFifthCoinMakesTheRivalsDropTheirObstacleOnce() {
        PlayerMove player = Race();
        PlayerMove rival = Rivals()[0];
        GameObject trigger = GameObject.Find("Barrel drop");
        Put(player, F.Coins - 5);
        // Steps until 4 coins and checks nothing is triggered, then steps until the 5th. The rival
        // is flagged to drop and the player is not. Nothing drops until the rival reaches the
        // Barrel drop trigger, after which the flag clears.
        for (int i = 0; i < 300 && player.NCoinsCollected < 4; i++) Simulation.Step();
        Assert.False(rival.dropObstacles);
        for (int i = 0; i < 300 && player.NCoinsCollected < 5; i++) Simulation.Step();
        Assert.True(rival.dropObstacles);
        Assert.False(player.dropObstacles);
        Assert.Null(GameObject.Find("Barrel"));
        rival.transform.position = trigger.transform.position;
        Game.Play("wait 0.1");
        Assert.NotNull(GameObject.Find("Barrel"));
        Assert.False(rival.dropObstacles);
    }

    [Fact]
    public void CrashBlinksAndRecoversThenTheRiderIsInvincible() {
        PlayerMove player = Race();
        Put(player, F.Box - 5);
        Game.Play("wait 0.5");
        // Hitting the box at F.Box plays Fall_Back and attaches a FlickerObject to the player.
        Assert.Equal("Fall_Back", Clip(player));
        Assert.Contains(Object.FindObjectsOfType<FlickerObject>(), f => f.target == player.gameObject);
        Game.Play("wait 2");
        Assert.Null(GameObject.Find("Box pack"));
        Assert.False(player.OnGround());
        // After 2 s the box pack is gone and the rider is up. A box placed at once leaves it
        // standing, while one placed after 2.5 s more knocks it down, so the invincibility has
        // ended.
        Box(player.transform.position);
        Game.Play("wait 0.3");
        Assert.False(player.OnGround());
        Game.Play("wait 2.5");
        Box(player.transform.position);
        Game.Play("wait 0.2");
        Assert.True(player.OnGround());
    }

    [Fact]
    public void PunchFromTheFightAreaHitsTheRivalAlongside() {
        PlayerMove player = Race();
        PlayerMove rival = Rivals()[0];
        rival.PlayAnim(PlayerMove.Animations.Run);
        // Speeds are cut to 1 and the rival is set 2 to the right and 1 ahead, so it stays
        // alongside. The rightward swipe then punches it, the player keeps its lane and gains 5
        // points.
        player.stats.maxSpeed = player.topSpeed = player.speed = 1f;
        rival.transform.position = player.transform.position + new Vector3(2, 0, 1);
        int score = GlobalInformation.Score;
        Game.Play("wait 0.1", "swipe 400 400 460 400", "wait 0.3");
        Assert.StartsWith("Fight_01", Clip(player));
        Assert.Equal("Get_Hit_Back", Clip(rival));
        Assert.Equal(score + 5, GlobalInformation.Score);
        Assert.Equal("SplineL", player.spline.name);
    }

    [Fact]
    public void HitsUpToTheCountKnockDown() {
        Race();
        PlayerMove rival = Rivals()[0];
        rival.PlayAnim(PlayerMove.Animations.Run);
        // Each hit before nHitsToFall leaves the rival standing. The hit at the count plays
        // Fall_Left, and one more puts it down.
        for (int hit = 1; hit < rival.stats.nHitsToFall; hit++) {
            rival.GetStruck(false);
            Assert.False(rival.OnGround());
        }
        rival.GetStruck(false);
        Assert.Equal("Fall_Left", Clip(rival));
        rival.GetStruck(false);
        Assert.True(rival.OnGround());
    }

    [Theory]
    [InlineData("easy")]
    [InlineData("medium")]
    public void RivalLeavesItsLaneForAnObstacleAhead(string difficulty) {
        Race(rivals: true, difficulty: difficulty);
        // Tests the rival on the centre lane and moves the other one 50 units aside, disabled. A
        // box 12 ahead on its lane sends it to SplineR within 30 frames, on easy and on medium.
        PlayerMove rival = Rivals().First(r => r.spline.name == "SplineC"), other = Rivals().First(r => r != rival);
        other.enabled = false;
        other.transform.position = new Vector3(50, 0, 0);
        Box(F.At(rival.spline, rival.position + 12));
        for (int i = 0; i < 30 && rival.spline.name == "SplineC"; i++) Simulation.Step();
        Assert.Equal("SplineR", rival.spline.name);
    }

    [Fact]
    public void GeneratorsSpawnMoveAndRemoveTheirObstacles() {
        Race();
        Game.Play("wait 6");
        // A crossing car exists after 6 s and is removed 2.5 s later. The check uses == null
        // because Unity's overloaded == treats a destroyed object as null.
        ObstacleAI crossing = Object.FindObjectsOfType<ObstacleAI>().First(o => o.movementMode == ObstacleAI.ObstacleMovement.FOLLOW_LINE);
        Game.Play("wait 2.5");
        Assert.True(crossing == null);
        ObstacleAI car = Object.FindObjectsOfType<ObstacleAI>().First(o => o.movementMode == ObstacleAI.ObstacleMovement.FOLLOW_SPLINE);
        Assert.Equal("SplineC", car.spline.name);
        float at = car.position;
        Game.Play("wait 1");
        // The oncoming car moves back along its spline by objectSpeed each second, compared to one
        // decimal place.
        Assert.Equal(at - car.objectSpeed, car.position, 1);
        Transform mover = GameObject.Find("Moving car").transform;
        Vector3 before = mover.position;
        Game.Play("wait 1");
        Assert.NotEqual(before, mover.position);
        // The moving car changes position but stays between x -2 and 2.
        Assert.InRange(mover.position.x, -2f, 2f);

        GameObject oneWay = new GameObject("One way");
        oneWay.transform.parent = new GameObject("Raised").transform;
        oneWay.transform.parent.position = Vector3.up * 50;
        SimpleMovingAI run = oneWay.AddComponent<SimpleMovingAI>();
        // Two units right at speed 1 take 2 s. With loopOneWay the object jumps back to its start
        // and moves on, keeping its parent's height of 50.
        run.v2 = Vector3.right * 2; run.Speed = 1f; run.loopOneWay = true;
        Game.Play("wait 2.5");                  // past the end of the run: back to its start, and on
        Assert.Equal(50f, oneWay.transform.position.y);
        Assert.InRange(oneWay.transform.localPosition.x, 0.1f, 2f);
    }

    [Fact]
    public void GeneratorsPickEveryPrefabAndCollectible() {
        Race();
        ObstacleGenerator oncoming = GameObject.Find("Oncoming cars").GetComponent<ObstacleGenerator>();
        ObstacleGenerator crossing = GameObject.Find("Crossing cars").GetComponent<ObstacleGenerator>();
        // The extra prefabs and a 0.2 s maximum spawn time let each list be seen picked from both
        // its entries within 5 s.
        crossing.spawnableObject.Add(Simulation.MarkPrefab(new GameObject("Other car")));
        oncoming.spawnableCollectibles.Add(Simulation.MarkPrefab(new GameObject("Other coin")));
        oncoming.spawnTimeMax = crossing.spawnTimeMax = 0.2f;
        Game.Play("wait 5");
        ObstacleAI[] spawned = Object.FindObjectsOfType<ObstacleAI>();
        Assert.Equal(new[] { "Crossing car(Clone)", "Other car(Clone)" },
                     spawned.Where(o => o.movementMode == ObstacleAI.ObstacleMovement.FOLLOW_LINE).Select(o => o.name).Distinct().OrderBy(n => n));
        Assert.Equal(new[] { "Car coin(Clone)", "Other coin(Clone)" },
                     spawned.Where(o => o.spline != null).Select(o => o.transform.GetChild(0).name).Distinct().OrderBy(n => n));
    }

    [Fact]
    public void GeneratorSkipsASpawnWhereTheCameraSeesIt() {
        Race();
        ObstacleGenerator oncoming = GameObject.Find("Oncoming cars").GetComponent<ObstacleGenerator>();
        Camera.main.GetComponent<SkateCamera>().enabled = false;
        // With SkateCamera off, the camera stays 30 back and 3 up from the generator's spawn
        // point, facing along z. Spawns there would be seen, so none is made in 9.5 s.
        Camera.main.transform.position = oncoming.lockToSpline.GetPositionOnSpline(oncoming.startingDistanceOnSpline) + new Vector3(0, 3, -30);
        Camera.main.transform.rotation = Quaternion.identity;
        Game.Play("wait 9.5");
        Assert.DoesNotContain(Object.FindObjectsOfType<ObstacleAI>(), o => o.spline != null);
    }

    [Fact]
    public void DroppedObstacleResetsAfterItsHit() {
        Race();
        // The barrel under the drop trigger is activated by hand and rolls away from v1. Hit
        // disables its collider at once. Within 1.2 s the barrel deactivates, its collider and
        // script are enabled again, and it is back at v1.
        GameObject barrel = GameObject.Find("Barrel drop").GetComponent<ActivateObjectOnTime>().objectToActivate;
        SimpleObstacleAI roll = barrel.GetComponent<SimpleObstacleAI>();
        barrel.SetActive(true);
        Game.Play("wait 0.5");
        Assert.NotEqual(roll.v1, barrel.transform.position);
        roll.Hit();
        Assert.False(barrel.GetComponent<Collider>().enabled);
        Game.Play("wait 1.2");
        Assert.False(barrel.activeSelf);
        Assert.True(barrel.GetComponent<Collider>().enabled && roll.enabled);
        Assert.Equal(roll.v1, barrel.transform.position);
    }
}
