/*
 * Joins or hosts a session through the master server, then keeps level loading in step. Start
 * refreshes the host list; Update then joins the first host with room, or starts and registers a
 * server if no host has room. The server sends StartLevel to all peers from OnGUI through Buffer;
 * each client reports its load through OnLoadComplete, and once every connection has reported, the
 * server spawns the game manager and sends StartLevelNow.
 */
using UnityEngine;
using System.Collections;

public class NetworkManager : MonoBehaviour {

    public static NetworkManager instance;

    // Game structure
	public string m_gameName = "Enter game name";
	public string m_uniqueID = "UniqueID";
	
    public bool IsRefreshing { get; private set; }
    public bool connected = false;
	public bool disconnecting = false;
	public int usersOnLevel;
	public bool levelStarted = false;
	public bool checkBuffer = false;
	private const float m_refreshHostsTimer = 1.5f;
	private HostData[] m_hosts = new HostData[0];
	/// <summary>
	/// Stays true when every listed host is full or the list is empty, which makes Update start a
	/// server.
	/// </summary>
	private bool needNewConnection = true;
	/// <summary>
	/// Index of the first host with room, which is also the count of full hosts before it; it
	/// offsets the server port.
	/// </summary>
	private int targetConnection;
    public int connectedPlayers;
    private int bufferCounter = 0;
    private int lastLevelPrefix = 0;
	public GameObject skateGameManager;

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this);
        networkView.group = 1;
    }

    private void Start()
    {
        GlobalInformation.SinglePlayer = false;
        GlobalInformation.ReadyToStartRace = false;
        StartCoroutine(RefreshHosts());
    }
	
	private IEnumerator RefreshHosts()
    {
		targetConnection = 0;
		needNewConnection = true;
        IsRefreshing = true;
        
        Debug.Log("Refreshing hosts...");
        MasterServer.RequestHostList(m_uniqueID);
		// Yield until refresh time
		yield return new WaitForSeconds(m_refreshHostsTimer);
        
        IsRefreshing = false;

        Debug.Log("Hosts refresh complete");
		// Request Host list
        m_hosts = MasterServer.PollHostList();
		
		// Check if a new host is needed. Also calculate TargetConnection
		foreach (HostData host in m_hosts)
		{
			// For example, hosts at 2/2, 2/2 and 1/2 give targetConnection 2 and a join to the
			// third; with all three full it ends at 3 and a server starts on port 50004.
			if (host.connectedPlayers == host.playerLimit) {
				targetConnection++;
				needNewConnection = true;
			} else {
				needNewConnection = false;
				break;
			}
		}
    }

    private void Update()
    {
        // Create a new SERVER if there is no connection active.
        // Connect to a HOST if they are available
        if (IsRefreshing == false && connected == false )
        {
            // Set before connecting, so this branch runs only once whatever the result.
            connected = true;
            
            if (needNewConnection == false)
            {
                // Conectar a HOST
                Network.Connect(m_hosts[targetConnection]);
            }
            else
            {
                // Nueva conexión para HOST
                Network.InitializeServer(2, 50001 + targetConnection, !Network.HavePublicAddress());
                
                MasterServer.RegisterHost(m_uniqueID, m_gameName);
            }
        }
        // All clients have loaded once usersOnLevel equals the connection count; levelStarted
        // stops the manager being spawned twice.
        if (Network.isServer && Network.connections.Length > 0 && NetworkManager.instance.usersOnLevel == Network.connections.Length && !levelStarted ) {
			levelStarted = true;
			GameObject manager = Network.Instantiate(skateGameManager,Vector3.zero, Quaternion.identity,0) as GameObject;
			manager.SetActive(true);
			networkView.RPC("StartLevelNow", RPCMode.AllBuffered);
        }
		
    }

    [RPC]
    public void StartLevelNow()
    {
        GlobalInformation.ReadyToStartRace = true;
    }
	
	private void OnGUI() {
        // Called every OnGUI pass, so bufferCounter grows several times per frame; StartLevel is
        // sent at exactly the third call, and Buffer then waits for the next Start.
        if (Network.isServer && !levelStarted && checkBuffer) {
			Buffer();
		}
	}
	
    public void Buffer()
    {
        if (GlobalInformation.SelectedLevel != string.Empty)
        {
            bufferCounter++;
            if (bufferCounter == 3)
            {
                // Counted afresh for the next level chosen in this session.
                bufferCounter = 0;
                checkBuffer = false;
                if (Network.isServer)
                {
                    // Clearing both groups drops earlier buffered calls, including a previous
                    // StartLevel, before the new one is buffered.
                    Network.RemoveRPCsInGroup(0);
                    Network.RemoveRPCsInGroup(1);
                }
                // The prefix goes up by one for each level, so network messages from the previous
                // level are kept apart from the new one.
                networkView.RPC("StartLevel", RPCMode.AllBuffered, GlobalInformation.SelectedLevel, lastLevelPrefix + 1);
            }
        }
    }

    [RPC]
    public void StartLevel(string level, int levelPrefix)
    {
		lastLevelPrefix = levelPrefix;
		
        Network.SetSendingEnabled(0, false);	
        Network.isMessageQueueRunning = false;

        Network.SetLevelPrefix(levelPrefix);
		
		// Starts at zero so the server counts fresh OnLoadComplete reports for this level.
		usersOnLevel = 0;
		
        Application.LoadLevel(level);
        Network.isMessageQueueRunning = true;

        Network.SetSendingEnabled(0, true);
        foreach (GameObject go in FindObjectsOfType<GameObject>())
            go.SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
    }


    /// <summary>
    /// Each client reports to the server that its level finished loading.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        if (Network.isClient)
        {
            // Only clients report, so the count matches Network.connections.Length, which excludes
            // the server itself.
            networkView.RPC("OnLoadComplete", RPCMode.Server);
        }
    }
	
	private void OnPlayerConnected() {
		// On the server, the count includes itself, added in OnServerInitialized, plus each
		// client; the buffered broadcast gives every peer the same number.
		connectedPlayers++;
        networkView.RPC("PlayerCounter",RPCMode.AllBuffered,connectedPlayers);
        NotifyLevel();
	}

	private void OnPlayerDisconnected() {
		connectedPlayers--;
        networkView.RPC("PlayerCounter",RPCMode.AllBuffered,connectedPlayers);
	}
	
	private void OnServerInitialized() {
		connectedPlayers++;
        networkView.RPC("PlayerCounter",RPCMode.AllBuffered,connectedPlayers);
	}

    [RPC]
    public void PlayerCounter(int playersConnected)
    {
        connectedPlayers = playersConnected;
    }


	[RPC]
	public void OnLoadComplete ()
	{
		// Each report clears levelStarted, so the server can spawn the manager again after a new
		// level loads.
		levelStarted = false;
		usersOnLevel++;
	}
	
	public void Disconnect() {
		disconnecting = true;
		// Set first, so OnDisconnectedFromServer does not call Disconnect again.
		if (Network.isServer)
		{
			for (int i = 0; i < Network.connections.Length; i++)
			{
				Network.CloseConnection(Network.connections[i], true);
			}
			Network.Disconnect();
		}
		else if (Network.isClient)
		{
			Network.Disconnect();
		}
		Destroy(this.gameObject);
		Application.LoadLevel("Main");
	}

	private void OnDisconnectedFromServer(NetworkDisconnection info) {
		if (!disconnecting)
			if (Network.isServer || Network.isClient) {
				Disconnect();
			}
	}
	
	public void NotifyLevel() {
		networkView.RPC("ChangeLevelRPC",RPCMode.AllBuffered,GlobalInformation.SelectedLevel);
	}
	
	[RPC]
	public void ChangeLevelRPC(string level) {
		if (NetworkSceneController.instance != null)
			NetworkSceneController.instance.ChangeImage(level);
		GlobalInformation.SelectedLevel = level;
	}
    
    public void ToggleStoppingPlayer()
    {
        networkView.RPC("ToggleStoppingPlayerCall",RPCMode.AllBuffered,Network.player);
    }
}
