// Stand-in for the Unity engine (UnityEngine): Unity 4 networking (Network, NetworkView, RPCs and the
// master server) inside one process. No socket is made, no port opened, no address named: the master
// server is a list in this process, this process is the server or a client, and the other peers are
// simulated through the Simulation class (they join, leave and send RPCs when a script says so).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

public enum RPCMode { Server, Others, OthersBuffered, All, AllBuffered }
public enum NetworkConnectionError { NoError = 0, ConnectionFailed = 15, TooManyConnectedPlayers = 18 }
public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }

public struct NetworkPlayer {
    internal int m_index;
    internal NetworkPlayer(int index) { m_index = index; }
    public override bool Equals(object o) { return o is NetworkPlayer p && p.m_index == m_index; }
    public override int GetHashCode() { return m_index; }
    public override string ToString() { return m_index.ToString(); }
}

public class HostData {
    public string gameName;
    public string gameType;
    public int connectedPlayers { get; set; }
    public int playerLimit { get; set; }
}

public class NetworkView : Behaviour {
    /// <summary>The player that owns the view: the server (0) for scene objects, the instantiator
    /// for Network.Instantiate. Not copied by Instantiate: a clone takes the owner being spawned.</summary>
    [NonSerialized] internal int m_owner = Network.s_spawnOwner;

    public bool isMine { get { return m_owner == Network.player.m_index; } }
    public int group { get; set; }

    /// <summary>Calls the [RPC] method here when the mode includes this peer; buffered modes keep the
    /// call for peers that join later; modes that include other peers send it to them.</summary>
    public void RPC(string name, RPCMode mode, params object[] args) {
        args = args ?? new object[0];
        if (!Network.isServer && !Network.isClient) {
            Debug.LogError("Can't send RPC function since no connection was started");
            return;
        }
        string call = name + "(" + string.Join(", ", args) + ")";
        bool here = mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.isServer);
        bool toOthers = mode != RPCMode.Server || Network.isClient;
        if (mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered)
            Network.s_buffer.Add(new Network.Buffered { group = group, call = call });
        if (toOthers && Network.s_connections.Count > 0 && !Network.s_sendingDisabled.Contains(group))
            Simulation.SentRPCs.Add(call + " to " + mode);
        if (here) Invoke(name, args);
    }

    internal void Invoke(string name, object[] args) {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        bool found = false;
        foreach (MonoBehaviour b in gameObject.GetComponents<MonoBehaviour>()) {
            MethodInfo m = b.GetType().GetMethods(flags).FirstOrDefault(x => x.Name == name
                && x.GetCustomAttribute<RPC>() != null && x.GetParameters().Length == args.Length);
            if (m == null) continue;
            found = true;
            ParameterInfo[] ps = m.GetParameters();
            object[] values = args.Select((a, i) => a is string s && ps[i].ParameterType != typeof(string)
                ? Convert.ChangeType(s, ps[i].ParameterType, System.Globalization.CultureInfo.InvariantCulture) : a).ToArray();
            try { m.Invoke(b, values); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
        if (!found)
            Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to'" + gameObject.name + "'");
    }
}

public static class Network {
    internal class Buffered { public int group; public string call; }

    internal static bool s_server, s_client, s_queueRunning = true, s_closing;
    internal static int s_me, s_maxConnections, s_levelPrefix, s_spawnOwner;
    internal static readonly List<NetworkPlayer> s_connections = new List<NetworkPlayer>();
    internal static readonly List<Buffered> s_buffer = new List<Buffered>();
    internal static readonly HashSet<int> s_sendingDisabled = new HashSet<int>();
    internal static readonly List<Action> s_incoming = new List<Action>();
    /// <summary>The host this process registered (as server) or joined (as client).</summary>
    internal static HostData s_host;

    public static bool isServer { get { return s_server; } }
    public static bool isClient { get { return s_client; } }
    /// <summary>While false, RPCs from the peers wait; set true, they are delivered in order.</summary>
    public static bool isMessageQueueRunning {
        get { return s_queueRunning; }
        set {
            s_queueRunning = value;
            while (s_queueRunning && s_incoming.Count > 0) {
                Action a = s_incoming[0];
                s_incoming.RemoveAt(0);
                a();
            }
        }
    }
    public static NetworkPlayer player { get { return new NetworkPlayer(s_me); } }
    public static NetworkPlayer[] connections { get { return s_connections.ToArray(); } }
    /// <summary>No address is looked at: this machine has none to offer.</summary>
    public static bool HavePublicAddress() { return false; }

    /// <summary>Joins a host of the master server's list as a client (OnConnectedToServer).</summary>
    public static NetworkConnectionError Connect(HostData hostData) {
        if (s_server || s_client || !MasterServer.s_hosts.Contains(hostData)) return Fail(NetworkConnectionError.ConnectionFailed);
        if (hostData.connectedPlayers >= hostData.playerLimit) return Fail(NetworkConnectionError.TooManyConnectedPlayers);
        s_client = true;
        s_host = hostData;
        s_me = hostData.connectedPlayers;
        hostData.connectedPlayers++;
        s_connections.Add(new NetworkPlayer(0));
        Debug.Log("Network: connected to '" + hostData.gameName + "' as player " + s_me);
        Tell("OnConnectedToServer", null);
        return NetworkConnectionError.NoError;
    }

    static NetworkConnectionError Fail(NetworkConnectionError error) {
        Debug.Log("Network: failed to connect: " + error);
        Tell("OnFailedToConnect", error);
        return error;
    }

    /// <summary>Makes this process the server for up to this many clients (OnServerInitialized). No
    /// port is opened.</summary>
    public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) {
        if (s_server || s_client) return NetworkConnectionError.ConnectionFailed;
        s_server = true;
        s_me = 0;
        s_maxConnections = connections;
        Debug.Log("Network: server initialized for " + connections + " players");
        Tell("OnServerInitialized", null);
        return NetworkConnectionError.NoError;
    }

    /// <summary>Instantiates here, the clone's network views being mine and in this group.</summary>
    public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) {
        return Instantiate(prefab, position, rotation, group, s_me);
    }

    /// <summary>Instantiates here, the clone's network views being this player's and in this group.</summary>
    internal static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group, int owner) {
        s_spawnOwner = owner;
        Object clone;
        try { clone = Object.Instantiate(prefab, position, rotation); } finally { s_spawnOwner = 0; }
        GameObject go = clone as GameObject ?? (clone as Component)?.gameObject;
        if (go != null) {
            if (go.GetComponent<NetworkView>() == null) go.AddComponent<NetworkView>().m_owner = owner;
            foreach (NetworkView v in go.GetComponentsInChildren<NetworkView>(true)) v.group = group;
        }
        return clone;
    }

    public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification) {
        if (s_client) { Disconnect(); return; }
        if (!s_connections.Remove(target)) return;
        if (s_host != null) s_host.connectedPlayers--;
        Debug.Log("Network: player " + target + " disconnected");
        Tell("OnPlayerDisconnected", target);
    }

    /// <summary>Ends the server or the client (OnDisconnectedFromServer, the state still set while it
    /// is told, as in Unity).</summary>
    public static void Disconnect() { Disconnect(NetworkDisconnection.Disconnected); }

    internal static void Disconnect(NetworkDisconnection how) {
        if (!(s_server || s_client) || s_closing) return;
        s_closing = true;
        Debug.Log("Network: " + (how == NetworkDisconnection.Disconnected ? "disconnected" : "lost the connection"));
        Tell("OnDisconnectedFromServer", how);
        if (s_server) MasterServer.s_hosts.Remove(s_host);
        else if (s_host != null) s_host.connectedPlayers--;
        Clear();
    }

    internal static void Clear() {
        s_server = s_client = s_closing = false;
        s_queueRunning = true;
        s_me = s_maxConnections = s_levelPrefix = 0;
        s_host = null;
        s_connections.Clear(); s_buffer.Clear(); s_sendingDisabled.Clear(); s_incoming.Clear();
    }

    /// <summary>Forgets the buffered RPCs of the views in this group.</summary>
    public static void RemoveRPCsInGroup(int group) { s_buffer.RemoveAll(b => b.group == group); }
    /// <summary>The prefix of the level being loaded, which the peers' level loads are matched by.</summary>
    public static void SetLevelPrefix(int prefix) { s_levelPrefix = prefix; }
    public static void SetSendingEnabled(int group, bool enabled) {
        if (enabled) s_sendingDisabled.Remove(group); else s_sendingDisabled.Add(group);
    }

    /// <summary>Takes what a peer sent: run now, or in order once the message queue runs again.</summary>
    internal static void Receive(Action message) {
        if (s_queueRunning) message(); else s_incoming.Add(message);
    }

    /// <summary>Sends a network message to every script of the scene.</summary>
    internal static void Tell(string message, object value) {
        foreach (MonoBehaviour b in Simulation.LiveBehaviours())
            if (b) Messages.Send(b, message, value, value != null);
    }
}

public static class MasterServer {
    internal static readonly List<HostData> s_hosts = new List<HostData>();
    internal static string s_requested;

    /// <summary>The hosts of the requested game type: the master server's answer, as it is now.</summary>
    public static HostData[] PollHostList() {
        return s_requested == null ? new HostData[0] : s_hosts.Where(h => h.gameType == null || h.gameType == s_requested).ToArray();
    }
    /// <summary>Registers this server under the game type; hosts added by Simulation.AddHost without
    /// a type are listed for every type.</summary>
    public static void RegisterHost(string gameTypeName, string gameName) {
        if (!Network.isServer) { Debug.LogError("It's not possible to register a host until it is running."); return; }
        s_hosts.Remove(Network.s_host);
        Network.s_host = new HostData { gameType = gameTypeName, gameName = gameName,
            connectedPlayers = 1 + Network.s_connections.Count, playerLimit = 1 + Network.s_maxConnections };
        s_hosts.Add(Network.s_host);
        Debug.Log("Network: master server lists '" + gameName + "'");
    }
    public static void RequestHostList(string gameTypeName) { s_requested = gameTypeName; }
}

public static partial class Simulation {
    /// <summary>The RPCs sent to other peers, as "Name(args) to Mode".</summary>
    public static readonly List<string> SentRPCs = new List<string>();

    /// <summary>Lists a host of another machine on the master server (gameType null: any game).</summary>
    public static HostData AddHost(string name, int connected, int limit, string gameType = null) {
        var host = new HostData { gameName = name, gameType = gameType, connectedPlayers = connected, playerLimit = limit };
        MasterServer.s_hosts.Add(host);
        return host;
    }

    /// <summary>A simulated client joins this server (OnPlayerConnected); the buffered RPCs go to it.
    /// Returns false when this is no server or it is full.</summary>
    public static bool AddPeer() {
        if (!Network.isServer || Network.s_connections.Count >= Network.s_maxConnections) {
            Debug.Log("Network: a peer could not join (" + (Network.isServer ? "server full" : "this is no server") + ")");
            return false;
        }
        int index = 1;
        while (Network.s_connections.Any(p => p.m_index == index)) index++;
        var peer = new NetworkPlayer(index);
        Network.s_connections.Add(peer);
        if (Network.s_host != null) Network.s_host.connectedPlayers++;
        Debug.Log("Network: player " + index + " connected (" + Network.s_buffer.Count + " buffered RPCs sent to it)");
        Network.Tell("OnPlayerConnected", peer);
        return true;
    }

    /// <summary>The last peer that joined leaves (OnPlayerDisconnected); for a client, the server goes
    /// and the connection is lost (OnDisconnectedFromServer).</summary>
    public static bool DropPeer() {
        if (Network.isClient) { Network.Disconnect(NetworkDisconnection.LostConnection); return true; }
        if (Network.s_connections.Count == 0) return false;
        Network.CloseConnection(Network.s_connections[Network.s_connections.Count - 1], false);
        return true;
    }

    /// <summary>A peer (the server, for a client) calls an RPC on the network view of the named object
    /// here; string arguments are converted to the method's parameter types.</summary>
    public static bool PeerRPC(string objectName, string method, params object[] args) {
        NetworkView view = GameObject.Find(objectName)?.GetComponent<NetworkView>();
        if (view == null || (!Network.isServer && !Network.isClient)) return false;
        Network.Receive(() => { if (view) view.Invoke(method, args ?? new object[0]); });
        return true;
    }

    /// <summary>A peer (the server, for a client; the last to join, for a server) network-instantiates
    /// the prefab of this name that this process holds, at the origin: the clone is that peer's. Waits,
    /// as an RPC does, while the message queue is stopped. False when there is no such prefab or peer.</summary>
    public static bool PeerInstantiate(string prefabName) {
        GameObject prefab = s_objects.LastOrDefault(g => g.m_prefab && !g.m_destroyed && g.name == prefabName);
        if (prefab == null || Network.s_connections.Count == 0) return false;
        int owner = Network.s_connections[Network.s_connections.Count - 1].m_index;
        Network.Receive(() => Network.Instantiate(prefab, Vector3.zero, Quaternion.identity, 0, owner));
        return true;
    }

    /// <summary>The RPCs buffered for peers that join later, as "Name(args)".</summary>
    public static IEnumerable<string> BufferedRPCs { get { return Network.s_buffer.Select(b => b.call); } }

    static partial void ResetNetwork() {
        Network.Clear();
        MasterServer.s_hosts.Clear();
        MasterServer.s_requested = null;
        SentRPCs.Clear();
    }
}
}
