// Stand-in for the Unity engine (UnityEngine): Unity 4 networking (Network, NetworkView, RPCs and the
// master server) inside one process, with no sockets. Declared here; filled in with the lobby.
using System;

namespace UnityEngine {

public enum RPCMode { Server, Others, OthersBuffered, All, AllBuffered }
public enum NetworkConnectionError { NoError = 0, ConnectionFailed = 15 }
public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }

public struct NetworkPlayer {
    internal int m_index;
    public override string ToString() { return m_index.ToString(); }
}

public class HostData {
    public string gameName;
    public string gameType;
    public int connectedPlayers { get; set; }
    public int playerLimit { get; set; }
}

public class NetworkView : Behaviour {
    public bool isMine { get { return true; } }
    public int group { get; set; }
    public void RPC(string name, RPCMode mode, params object[] args) { }
}

public static class Network {
    public static bool isServer { get { return false; } }
    public static bool isClient { get { return false; } }
    public static bool isMessageQueueRunning { get; set; } = true;
    public static NetworkPlayer player { get { return new NetworkPlayer(); } }
    public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
    public static bool HavePublicAddress() { return false; }
    public static NetworkConnectionError Connect(HostData hostData) { return NetworkConnectionError.ConnectionFailed; }
    public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) { return NetworkConnectionError.NoError; }
    public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) { return Object.Instantiate(prefab, position, rotation); }
    public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification) { }
    public static void Disconnect() { }
    public static void RemoveRPCsInGroup(int group) { }
    public static void SetLevelPrefix(int prefix) { }
    public static void SetSendingEnabled(int group, bool enabled) { }
}

public static class MasterServer {
    public static HostData[] PollHostList() { return new HostData[0]; }
    public static void RegisterHost(string gameTypeName, string gameName) { }
    public static void RequestHostList(string gameTypeName) { }
}
}
