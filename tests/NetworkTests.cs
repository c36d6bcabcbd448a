/*
 * Tests the lobby and race against simulated peers and hosts. After 2 s the lobby joins the first
 * listed host with room, or hosts itself. "peer" script lines make the other side join, leave,
 * instantiate or call RPCs. The tests check Network state, NetworkManager's player count, and the
 * RPCs recorded as sent or buffered. xUnit makes a new instance for each test, so the constructor
 * and Dispose reset the static GlobalInformation choices around every test.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The NetworkTest lobby and the network race, with simulated peers and hosts. Screen
// points: carousel slots at y 499 (x 256, 512, 768), arrows at x 82 and 942, Start (512, 307),
// Exit (68, 721), the server screen's next button (662, 88), Play (782, 88) and leave button (934, 723).
public class NetworkTests : IDisposable {
    public NetworkTests() { GlobalInformation.SelectedLevel = string.Empty; GlobalInformation.SelectedCharacter = 0; }

    public void Dispose() {
        // Puts back single-player mode and clears the choices, so tests in other classes don't
        // start in network mode.
        GlobalInformation.SinglePlayer = GlobalInformation.ReadyToStartRace = true;
        GlobalInformation.SelectedLevel = string.Empty;
        GlobalInformation.SelectedCharacter = -1;
    }

    /// <summary>
    /// Starts the lobby with no host listed and waits 2 s, which makes it the server, then lets the
    /// peers join.
    /// </summary>
    static void Host(int peers) {
        Game.Start("NetworkTest");
        Game.Play("wait 2");
        for (int i = 0; i < peers; i++) Game.Play("peer join");
    }

    [Fact]
    public void WithNoHostListedTheGameHostsAndCountsThePlayers() {
        Host(1);
        Assert.True(Network.isServer);
        // connectedPlayers counts the host itself, so one peer gives 2.
        Assert.Equal(2, NetworkManager.instance.connectedPlayers);
        Assert.Contains(Simulation.Drawn, d => d.text == "Leave");      // its texts, not their keys
        Game.Play("peer leave");
        Assert.Equal(1, NetworkManager.instance.connectedPlayers);

        // The leave button disconnects and returns to Main even while a peer is still joined.
        Game.Play("peer join", "click 934 723", "wait 0.1");
        Assert.False(Network.isServer);
        Assert.Equal("Main", Application.loadedLevelName);
    }

    [Fact]
    public void JoinsTheFirstHostThatIsNotFullElseHosts() {
        Game.Start("NetworkTest");
        // The host with 3 of 3 players is skipped and the open one with 1 of 3 is joined, its
        // count rising to 2. When every listed host is full, the game hosts instead.
        Simulation.AddHost("Full", 3, 3);
        HostData open = Simulation.AddHost("Open", 1, 3);
        Game.Play("wait 2");
        Assert.True(Network.isClient);
        Assert.Equal(2, open.connectedPlayers);

        Game.Start("NetworkTest");
        Simulation.AddHost("Full", 3, 3);
        Game.Play("wait 2");
        Assert.True(Network.isServer);
    }

    [Fact]
    public void ClientSeesTheServersMapAndExitsToMain() {
        Game.Start("NetworkTest");
        Simulation.AddHost("Ana", 1, 3);
        Game.Play("wait 2", "peer rpc NetworkManager ChangeLevelRPC SkyCity");
        // The server's ChangeLevelRPC sets the client's chosen level and the lobby's map image.
        Assert.Equal("SkyCityIcon", NetworkSceneController.instance.mapImage.image.name);
        Assert.Equal("SkyCity", GlobalInformation.SelectedLevel);

        Game.Play("click 68 721", "wait 0.1");
        Assert.False(Network.isClient);
        Assert.Equal("Main", Application.loadedLevelName);

        // Back through the menus to the same host: the new lobby shows the map again.
        Game.Play("send Multiplayer OnMouseDown", "wait 0.1", "send Mia OnMouseDown", "wait 2", "peer rpc NetworkManager ChangeLevelRPC SkyCity");
        // Multiplayer goes to character selection, and choosing Mia leads to the lobby, which
        // joins Ana's host again after 2 s.
        Assert.True(Network.isClient);
        Assert.Equal("SkyCityIcon", NetworkSceneController.instance.mapImage.image.name);
    }

    [Fact]
    public void LevelCarouselWrapsAroundBothWays() {
        Host(1);
        // The right arrow then the first slot picks Country, and the left arrow then the first
        // slot picks Town. Each choice goes out as a ChangeLevelRPC buffered for all.
        Game.Play("click 942 499", "click 256 499");
        Assert.Equal("Country", GlobalInformation.SelectedLevel);
        Game.Play("click 82 499", "click 256 499");
        Assert.Equal("Town", GlobalInformation.SelectedLevel);
        Assert.Contains("ChangeLevelRPC(Town) to AllBuffered", Simulation.SentRPCs);

        // The server screen's next button steps the level to ChinaTown.
        Game.Play("click 662 88");
        Assert.Equal("ChinaTown", GlobalInformation.SelectedLevel);
    }

    [Fact]
    public void BufferedRPCsAreClearedBeforeANewLevel() {
        Host(1);
        Assert.Contains(Simulation.BufferedRPCs, c => c.StartsWith("PlayerCounter"));
        // Picking Town and pressing Start loads Town. The RPC buffer then starts with StartLevel
        // and holds none of the lobby's PlayerCounter or ChangeLevelRPC calls.
        Game.Play("click 256 499", "click 512 307", "wait 0.2");
        Assert.Equal("Town", Application.loadedLevelName);
        Assert.Equal("StartLevel(Town, 1)", Simulation.BufferedRPCs.First());
        Assert.DoesNotContain(Simulation.BufferedRPCs, c => c.StartsWith("PlayerCounter") || c.StartsWith("ChangeLevelRPC"));

        // The race starts; back in a menu (the client's load reported too), the host picks a second level.
        Game.Play("peer rpc NetworkManager OnLoadComplete", "wait 0.1");
        Assert.True(GlobalInformation.ReadyToStartRace);
        Application.LoadLevel("LevelSelection");
        Game.Play("wait 0.1", "peer rpc NetworkManager OnLoadComplete");
        Menu.Click("<");
        Menu.Click("Select");
        Menu.Click("Play");
        Game.Play("wait 0.2");
        Assert.Equal("Country", Application.loadedLevelName);
        // StartLevel's second argument goes from 1 to 2 with the second level started.
        Assert.Equal("StartLevel(Country, 2)", Simulation.BufferedRPCs.First());
    }

    [Fact]
    public void TheServerWindowStartsTheLevelSteppedToAndTheRaceWaitsForTheClient() {
        Host(1);
        // With no character chosen, the race spawns a random one, which is checked below.
        GlobalInformation.SelectedCharacter = -1;                       // started with no character chosen
        Game.Play("click 662 88", "click 782 88", "wait 0.5");
        Assert.Equal("ChinaTown", Application.loadedLevelName);
        // Until the client reports OnLoadComplete, the race is not ready and no SkateGameManager
        // exists, and nothing in the meantime logs an exception.
        Assert.False(GlobalInformation.ReadyToStartRace);
        Assert.Null(SkateGameManager.Instance);
        Assert.DoesNotContain(Simulation.Log, l => l.StartsWith("Exception"));

        Game.Play("peer rpc NetworkManager OnLoadComplete", "wait 0.1");
        Assert.True(GlobalInformation.ReadyToStartRace);
        Assert.NotNull(SkateGameManager.Instance.racers[0]);          // the random character that was spawned
        Assert.DoesNotContain(Simulation.Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void NetworkRaceRunsTheLocalRacerAndItsRPCs() {
        Host(1);
        // Picks Town, starts, lets the client report its load, then races for 6 s. The local racer
        // is named with "Mine!" and is racers[0].
        Game.Play("click 256 499", "click 512 307", "wait 0.5", "peer rpc NetworkManager OnLoadComplete", "wait 6");
        GameObject mine = GameObject.Find("Kai(Clone)Mine!");
        Assert.Same(mine.GetComponent<PlayerMove>(), SkateGameManager.Instance.racers[0]);
        Assert.Same(mine, mine.GetComponent<PlayerRemote>().localPlayer);
        Assert.True(mine.transform.position.z > 50f);
        Assert.Contains(Simulation.SentRPCs, c => c.StartsWith("SyncTransformMP("));
        Assert.Contains(Simulation.SentRPCs, c => c.StartsWith("SendPosition(Kai(Clone)Mine!bosta, "));
        Assert.Contains(Simulation.SentRPCs, c => c.StartsWith("PlayAnimMP("));
        // Collecting and obstacle activation go to Others only. The other RPCs are matched by
        // prefix because their arguments vary.
        Assert.Contains("CollectMP() to Others", Simulation.SentRPCs);
        Assert.Contains("ActivateManualObstaclesMP() to Others", Simulation.SentRPCs);

        // A rival far ahead and finished: the local racer is second.
        Game.Play("peer rpc SkateGameManager(Clone) SendPosition Mia 10000", "peer rpc SkateGameManager(Clone) CharEndedRaceMP");
        // Index 1 of positionInTrack is second place, behind Mia at 10000, and charsThatEndedRace
        // counts Mia's finish.
        Assert.Same(mine.GetComponent<PlayerMove>(), GlobalInformation.positionInTrack[1]);
        Assert.Equal(1, SkateGameManager.Instance.charsThatEndedRace);
    }

    [Fact]
    public void AClientRidesItsOwnRacerOnTheManagerThatTheServerSpawns() {
        Game.Start("NetworkTest");
        Simulation.AddHost("Ana", 1, 3);
        // As a client, the server's StartLevel loads SkyCity, and the client answers with
        // OnLoadComplete sent to the server only.
        Game.Play("wait 2", "peer rpc NetworkManager StartLevel SkyCity 1", "wait 0.5");
        Assert.Equal("SkyCity", Application.loadedLevelName);
        Assert.Contains("OnLoadComplete() to Server", Simulation.SentRPCs);

        Game.Play("peer instantiate SkateGameManager", "peer rpc NetworkManager StartLevelNow", "wait 3");
        // The peer instantiated the manager, so its networkView is not this player's, yet the
        // local racer is still racers[0].
        Assert.False(SkateGameManager.Instance.networkView.isMine);
        GameObject mine = GameObject.Find("Kai(Clone)Mine!");
        Assert.Same(mine.GetComponent<PlayerMove>(), SkateGameManager.Instance.racers[0]);
        Assert.True(mine.transform.position.z > 20f);
        Assert.Contains(Simulation.SentRPCs, c => c.StartsWith("SyncTransformMP("));
        Assert.DoesNotContain(Simulation.Log, l => l.StartsWith("Exception"));
    }
}
