// The race level as the game joins it: start, control by swipes, laps and finish,
// pause and the camera; and the rules they rest on.
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests {
    /// <summary>A single player race on this level, the player starting on lane posID.</summary>
    static SkateGameManager Race(string level = "Town", int posID = 0, int character = -1) {
        GlobalInformation.SinglePlayer = true;
        GlobalInformation.ReadyToStartRace = true;
        GlobalInformation.SelectedCharacter = character;
        GlobalInformation.posID = posID;
        // A fixed seed makes UnityEngine.Random repeat its sequence on each run, so the race plays
        // out the same way every time.
        Random.seed = 7;
        Game.Start(level);
        return SkateGameManager.Instance;
    }

    /// <summary>
    /// Returns the first clip the racer's Animation reports as playing, or null if none is; when
    /// several play, enumeration order decides.
    /// </summary>
    static string Clip(PlayerMove racer) {
        return racer.character.Cast<AnimationState>().Where(s => racer.character.IsPlaying(s.name)).Select(s => s.name).FirstOrDefault();
    }

    [Fact]
    public void RaceStartsWithTheChosenCharacterAndTwoRivalsOnTheThreeLanes() {
        SkateGameManager m = Race(character: 1);
        PlayerMove player = m.racers[0];
        // Character 1 is expected to be Mia, and Unity's Instantiate adds (Clone) to the copy's
        // name.
        Assert.Equal("Mia(Clone)", player.name);
        Assert.False(player.isAi);
        // The names are sorted, so only the set of lanes is checked, not which racer rides which.
        Assert.Equal(new[] { "SplineC", "SplineL", "SplineR" }, m.racers.Select(r => r.spline.name).OrderBy(n => n));
        Assert.All(m.racers.Skip(1), r => { Assert.True(r.isAi); Assert.Same(player, r.thePlayer); });
        Assert.Equal("TownMusic", m.SoundtrackSource.clip.name);
        Assert.True(m.SoundtrackSource.isPlaying);
        Assert.Same(player.transform, m.skateCamera.target);
    }

    [Theory]
    [InlineData("ChinaTown", "ChinaMusic")]
    [InlineData("Country", "CountryMusic")]
    [InlineData("SkyCity", "SkyCityMusic")]
    [InlineData("TownReverse", "TownMusic")]
    public void MusicFollowsTheLevelName(string level, string music) {
        // TownReverse expects the same clip as Town, so one soundtrack can serve two level names.
        Assert.Equal(music, Race(level).SoundtrackSource.clip.name);
    }

    [Theory]
    [InlineData(0, "SplineL")]
    [InlineData(1, "SplineC")]
    [InlineData(2, "SplineR")]
    public void LaneIndexPicksTheSpline(int posID, string lane) {
        SkateGameManager m = Race(posID: posID);
        Assert.Equal(lane, m.racers[0].spline.name);
        Assert.DoesNotContain(lane, m.racers.Skip(1).Select(r => r.spline.name));
    }

    [Fact]
    public void SwipesChangeLanesJumpAndCrouch() {
        PlayerMove player = Race().racers[0];
        // posID 0 starts the player on SplineL; a 300 px swipe rising in x moves it to SplineC,
        // and the reverse swipe moves it back.
        Game.Play("wait 3.5", "swipe 400 400 700 400", "wait 0.5");
        Assert.Equal("SplineC", player.spline.name);
        Game.Play("swipe 700 400 400 400", "wait 0.5");
        Assert.Equal("SplineL", player.spline.name);
        // A swipe from y 300 to 500 jumps and one from 500 to 300 crouches with the Cover clip; a
        // rise of only 15 px is enough to end the crouch.
        Game.Play("swipe 500 300 500 500");
        Assert.True(player.InJump());
        Game.Play("wait 1", "swipe 500 500 500 300", "wait 0.2");
        Assert.True(player.crouchMode);
        Assert.Equal("Cover", Clip(player));
        Game.Play("swipe 500 300 500 315", "wait 0.2");
        Assert.False(player.crouchMode);
        Assert.Equal("Run", Clip(player));
    }

    [Fact]
    public void EventsApplyTwoUpdatesAfterTheyAreAdded() {
        SkateGameManager m = Race();
        PlayerMove player = m.racers[0];
        Game.Play("wait 3");
        // The action is queued, not applied: two Steps leave crouchMode false, and only the third
        // sets it.
        m.AddEvent(player.playerId, SkateGameManager.SkateAction.ACTION_MOVE_CROUCH_ENTER);
        Simulation.Step();
        Simulation.Step();
        Assert.False(player.crouchMode);
        Simulation.Step();
        Assert.True(player.crouchMode);
    }

    [Fact]
    public void RacersRideLapsToTheFinish() {
        SkateGameManager m = Race();
        PlayerMove player = m.racers[0];
        // The half pipe's material shows the current lap through its texture name, starting at
        // Lap1.
        Material pipe = Object.FindObjectOfType<HalfPipe>().GetComponentInChildren<MeshRenderer>().material;
        Assert.Equal("Lap1", pipe.mainTexture.name);
        Game.Play("wait 3");
        Assert.All(m.racers, r => Assert.True(r.position > 10f));
        string afterLap = null;
        // This allows up to 100 s of race. lap counts from 0, and afterLap keeps the texture first
        // seen on lap 1 outside the lap-start transition.
        for (int i = 0; i < 200 && !player.MatchHasEnded(); i++) {
            Game.Play("wait 0.5");
            if (player.lap == 1 && !player.TransitioningToLapStart()) afterLap = afterLap ?? pipe.mainTexture.name;
        }
        Assert.Equal("Lap2", afterLap);
        Assert.True(player.MatchHasEnded());
        Assert.True(player.endGame.Value);
        Assert.InRange(GlobalInformation.LastRacePosition, 0, 2);
        // Once the race is over, positionInTrack holds the same three racers, in whatever order.
        Assert.Equal(m.racers.OrderBy(r => r.name), GlobalInformation.positionInTrack.OrderBy(r => r.name));
        // raceTime stops when the match ends.
        float finished = m.raceTime;
        Game.Play("wait 5");
        Assert.Equal(finished, m.raceTime);
        // Only the distance across the ground plane is checked; y is ignored.
        Vector3 orbit = Camera.main.transform.position - player.transform.position;
        Assert.InRange(new Vector2(orbit.x, orbit.z).magnitude, 1.5f, 2.5f);
    }

    [Fact]
    public void TheLapCinematicTakesThreeSecondsAndARivalALapAheadRidesOn() {
        SkateGameManager m = Race();
        PlayerMove rival = m.racers[1];
        Game.Play("wait 1");
        // Placed 1 unit before its spline's end, the rival reaches the lap end at once, and the
        // two loops time the transition in raceTime.
        rival.position = rival.spline.Length - 1f;
        while (!rival.TransitioningToLapStart()) Simulation.Step();
        float start = m.raceTime;
        while (rival.TransitioningToLapStart()) Simulation.Step();
        Assert.InRange(m.raceTime - start, 2.9f, 3.2f);
        // The rival is now a lap ahead and rides on without waiting for the player.
        Assert.True(rival.lap > m.racers[0].lap);
        Game.Play("wait 1");
        Assert.True(rival.position > 10f);
    }

    [Fact]
    public void PositionsFollowLapThenDistance() {
        SkateGameManager m = Race();
        Game.Play("wait 2");
        PlayerMove[] order = GlobalInformation.positionInTrack.ToArray();
        // With no lap finished yet, the order is by z, furthest forward first.
        Assert.Equal(order.OrderByDescending(r => r.transform.position.z), order);
        // Lap counts before distance: the last racer, given lap 1, leads after one Step even
        // though it is behind on z.
        order[2].lap = 1;
        Simulation.Step();
        Assert.Same(order[2], GlobalInformation.positionInTrack[0]);
    }

    [Fact]
    public void PKeyAndPauseButtonHoldAndResumeTheRace() {
        SkateGameManager m = Race();
        PlayerMove player = m.racers[0];
        Game.Play("wait 2", "key P down", "key P up");
        Assert.True(m.IsPaused());
        // Pause sets timeScale to 0 and stops the clip, so a wait moves no racer and raceTime
        // stays put.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(0f, player.character[Clip(player)].speed);
        Vector3[] held = m.racers.Select(r => r.transform.position).ToArray();
        float time = m.raceTime;
        Game.Play("wait 1");
        Assert.Equal(held, m.racers.Select(r => r.transform.position));
        Assert.Equal(time, m.raceTime);
        // This click is expected to resume the race.
        Game.Play("click 964 708");
        Assert.False(m.IsPaused());
        Assert.Equal(1f, player.character[Clip(player)].speed);
        Game.Play("wait 0.5");
        Assert.True(player.transform.position.z > held[0].z + 5f);
    }

    [Fact]
    public void CameraFollowsThePlayerAndWidensWithSpeed() {
        SkateGameManager m = Race();
        PlayerMove player = m.racers[0];
        Game.Play("wait 2");
        Camera cam = Camera.main;
        Assert.Same(m.skateCamera.gameObject, cam.gameObject);
        Vector3 seen = cam.WorldToViewportPoint(player.transform.position);
        // The player is centred in the viewport, 20 to 25 units deep, and the camera sits
        // skateCamera.height above the player.
        Assert.Equal(0.5f, seen.x, 2);
        Assert.Equal(0.5f, seen.y, 2);
        Assert.InRange(seen.z, 20f, 25f);
        Assert.Equal(player.transform.position.y + m.skateCamera.height, cam.transform.position.y, 2);
        // This takes at most 300 Steps, stopping once speed passes stats.maxSpeed.
        for (int i = 0; i < 300 && player.speed <= player.stats.maxSpeed; i++) Simulation.Step();
        Game.Play("wait 0.3");
        Assert.True(cam.fieldOfView > m.skateCamera.FOV);
        Assert.Equal(0.5f, cam.WorldToViewportPoint(player.transform.position).x, 2);
    }
}
