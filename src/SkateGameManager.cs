/*
 * Runs a race scene: Update waits until GlobalInformation.ReadyToStartRace, then Init spawns the
 * local racer and, in single player, AI racers, assigns their lanes, hooks up the camera and calls
 * ResetGame. After that, each frame Step advances the race timer, polls input, applies queued
 * events whose frame has come, steps the racers this client owns and drives the minigame.
 * OrderPositions then ranks racers by distance along the centre spline plus completed laps, and
 * writes the ranking into GlobalInformation.positionInTrack. Pausing is broadcast to every scene
 * object by message, and multiplayer state is shared through RPCs.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkateGameManager : MonoBehaviour {

	public enum SkateAction {
		ACTION_NONE = 0,
		ACTION_MOVE_LEFT = 1,
		ACTION_MOVE_RIGHT = 2,
		ACTION_MOVE_CROUCH_ENTER = 3,
		ACTION_MOVE_CROUCH_LEAVE = 4,
		ACTION_MOVE_JUMP = 5,
		ACTION_HIT = 6,
		ACTION_TRICK_FLIP = 7
	}

	/// <summary>
	/// One queued input: applied once its frame is reached, then marked done. Step skips done
	/// entries rather than removing them.
	/// </summary>
	[System.Serializable]
	public class GameEvent {
		public long frame;
		public SkateAction action;
		public byte playerId;

		public bool done;
	}

	public delegate void OnResetEvent();

	protected List<GameEvent> events = new List<GameEvent>();
	public GUIVariableBool ParticleEffectsOn = null;

	public bool racersInLine = true;
	public bool randomPos = true;
	public int nLaps = 1;
	public float aiCatchUpTime = 5f;

	[HideInInspector]
	public Track startupTrack = null;
	public List<GameObject> players = new List<GameObject>();
	public List<GameObject> enemies = new List<GameObject>();
	public List<PlayerMove> racers = new List<PlayerMove>();
	public float comboTimer = 5f;
	public float maximumSpeedAllowed = 30f;
	/// <summary>
	/// Replaced in Init by the number of racer slots, which also bounds random lane choice.
	/// </summary>
	private int nLanes = 3;
	
	private Object[] collectableObjects = null;
	private Object[] collidableObjects = null;
	
	public AudioSource SoundtrackSource;
	public AudioClip SkyCityMusic, TownMusic, ChinaMusic, CountryMusic;
	public SkateCamera skateCamera = null;
	
	
	public bool debug = false;
	private bool isInit = false;
	public float testIconScale = 200;
	protected bool pause = false;
	
	public int testRotateIcon = 0;
	public Texture testRotateL = null;
	public Texture testRotateR = null;
	public GameObject movingObstacles = null;

	public bool raceFinished = false;
	public float raceTime = 0f;
	public GUIStyle raceTimeText;

	private long updateFrame = 0L;

	public int charsThatEndedRace = 0;

	public bool selectingChar = true;

	// singleton
	private static SkateGameManager _instance = null;

	private SkateMinigame miniGame = null;


	public event OnResetEvent OnReset = null;
	
	/// <summary>
	/// Restarts every racer. When racers are not in line, their lateral position comes from their
	/// spline: 0 for left, 1.5 for centre, 3 otherwise. The music clip is picked by the first
	/// matching scene-name substring, checked in order China, Country, Sky, otherwise Town.
	/// </summary>
	public void ResetGame() {
		InputManager.instance.ResetGame();
	
		foreach (PlayerMove racer in racers) {
			racer.Begin();
			
			if ( !racersInLine ) {
				if ( racer.currentTrack.mainTrackLeft == racer.spline )
					racer.position = 0f;
					
				else if ( racer.currentTrack.mainTrackCenter == racer.spline )
					racer.position = 1.5f;
					
				else
					racer.position = 3f;
			}
		}
		
		foreach ( Collectable collectableObject in collectableObjects )
			collectableObject.Reset();
		
		foreach ( GameObject collidableObject in collidableObjects )
			collidableObject.SetActive(true);  

		selectingChar = true;
		raceFinished = false;
		raceTime = 0;

		SkateCamera skateCamera = Camera.main.GetComponent<SkateCamera>();

		if ( skateCamera != null )
			skateCamera.ResetGame();

		if ( OnReset != null )
			OnReset();
		
		// The source is enabled so Stop and the clip swap take effect, then returned to its
		// earlier state; it plays again only if it was on.
		bool wasMusicOn = SoundtrackSource.enabled;
		SoundtrackSource.enabled = true;
		
		SoundtrackSource.Stop();

		string s = Application.loadedLevelName;

		if ( s.Contains("China") )
			SoundtrackSource.clip = ChinaMusic;
		else if ( s.Contains("Country") )
			SoundtrackSource.clip = CountryMusic;
		else if ( s.Contains("Sky") )
			SoundtrackSource.clip = SkyCityMusic;
		else
			SoundtrackSource.clip = TownMusic;

		if ( wasMusicOn )
			SoundtrackSource.Play();

		SoundtrackSource.enabled = wasMusicOn;
	}
	
	
	
	public bool IsPaused() {
		return pause;
	}
	/// <summary>
	/// Every active GameObject receives OnPauseGame or OnResumeGame, and a time scale of 0 makes
	/// Time.deltaTime zero, which freezes delta-based movement and the race timer.
	/// </summary>
	public void PauseToggle() {
		pause = !pause;
		
		Object[] gameObjs = FindObjectsOfType(typeof(GameObject));
		foreach (GameObject go in gameObjs) {
			go.SendMessage (pause ? "OnPauseGame" : "OnResumeGame", SendMessageOptions.DontRequireReceiver);
		}
		
		Time.timeScale = pause ? 0.0f : 1.0f;
	}
	/// <summary>
	/// Only clips currently playing are frozen, and nothing happens while the object is inactive in
	/// the hierarchy.
	/// </summary>
	public static void Pause(Animation anim) {
		if (anim.gameObject.activeInHierarchy) {
			foreach (AnimationState state in anim) {
				if (anim.IsPlaying(state.clip.name))
					state.speed = 0.0f;
			}
		}
	}
	/// <summary>
	/// Playing states resume at speed 1, so any other speed they had before pausing is not
	/// restored.
	/// </summary>
	public static void Resume(Animation anim) {
		if (anim.gameObject.activeInHierarchy) {
			float speed = 1.0f;
			foreach (AnimationState state in anim) {
				if (anim.IsPlaying(state.clip.name))
					state.speed = speed;
			}
		}
	}
	
	
	/// <summary>
	/// Looks up the scene's manager on first use and caches it; returns null while none exists.
	/// </summary>
	public static SkateGameManager Instance {
		get {
			if (!_instance) {
				_instance = FindObjectOfType(typeof(SkateGameManager)) as SkateGameManager;
				if (!_instance) {
					return null;
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Events are scheduled two frames ahead: at updateFrame 10 the event gets frame 12 and Step
	/// applies it once updateFrame is at least 12. The id is cast to byte, so 256 becomes 0.
	/// </summary>
	public void AddEvent(int _id, SkateAction _action){
		GameEvent newEvent = new GameEvent();
		newEvent.playerId = (byte)_id;
		newEvent.action = _action;
		newEvent.frame = updateFrame + 2;
		newEvent.done = false;

		events.Add (newEvent);
	}

	private void Init() {
		isInit = true;
		
		// Single player adds two empty slots that the AI loop fills; nLanes then equals the number
		// of racer slots.
		if ( GlobalInformation.SinglePlayer ) {
			racers.Add(null);
			racers.Add(null);
		}
		
		nLanes = racers.Count;

		GameObject terrainTrack = GameObject.FindGameObjectWithTag("MainTrack");
		if ( terrainTrack != null ) {
			startupTrack = terrainTrack.GetComponent<Track>();
		} else {
			Debug.LogError("can't find track in level");
		}

		miniGame = FindObjectOfType(typeof(SkateMinigame)) as SkateMinigame;
		
		collectableObjects = FindObjectsOfType(typeof(Collectable));
		
		collidableObjects = GameObject.FindGameObjectsWithTag("Obstacle");
		
		

		GameObject prefab = null;
		
		// Character choice: the selected index if set, otherwise a random prefab when slot 0 is
		// empty, otherwise slot 0's existing object.
		if ( GlobalInformation.SelectedCharacter >= 0 ) {
			prefab = players[GlobalInformation.SelectedCharacter];
		} else if ( racers[0] == null )
			prefab = players[ Random.Range(0, players.Count) ];
		else 
			prefab = racers[0].gameObject;

		// player
		PlayerMove playerMove;

		GameObject newPlayer;
		// MULTIPLAYER - SPAWN CHARACTER PER PLAYER
		if ( !GlobalInformation.SinglePlayer ) {
			// Spawn and configure it: the character picked above, so that the name below matches
			SpawnPlayer( players.IndexOf(prefab) );
			// Finds the locally spawned object by its clone name followed by a suffix, so the
			// spawned object must carry exactly that name.
			newPlayer = GameObject.Find(prefab.name + "(Clone)Mine!");
		} else {
			// SINGLE PLAYER
			newPlayer = Instantiate(prefab) as GameObject;
		}
		
		playerMove = newPlayer.GetComponent<PlayerMove>();
		
		racers[0] = playerMove;
        
		skateCamera.target = playerMove.transform;
		skateCamera.targetPlayer = playerMove;
		
		playerMove.comboMaxTimer = comboTimer;
		playerMove.maximumSpeedPermitted = maximumSpeedAllowed;
		
		playerMove.ParticleEffectsOn = ParticleEffectsOn;
		
		int myId;
		
		// The lane is random unless a posID was given and randomPos is off.
		if ( GlobalInformation.posID == -1 || randomPos )
			myId = Random.Range (0, nLanes);			// track selection
		else
			myId = GlobalInformation.posID;
		
		PositionPlayerInTrack(playerMove, myId);

		if ( GlobalInformation.SelectedCharacter != -1) {
			GlobalInformation.positionInTrack[0] = playerMove;       //lista de todos os players
		}
		
		// AI'S
		if ( GlobalInformation.SinglePlayer ) {
			
			GlobalInformation.nPlayers = 1; 	
			
			// AI racers fill slots from firstIndex down to 1, while slot 0 holds the player.
			int firstIndex = nLanes - GlobalInformation.nPlayers;
			GameObject go;
			for (int i = nLanes - 1; i >= 0 ; i--) {
				// Each chosen enemy prefab is removed from enemies, so no prefab is used twice.
				int randomPrefabChar = Random.Range(0, enemies.Count);
				go = enemies[randomPrefabChar];
				enemies.Remove(go);
				newPlayer = Instantiate(go) as GameObject;
				
				racers[firstIndex] =  newPlayer.GetComponent<PlayerMove>();
			    
				PlayerMove player = newPlayer.GetComponent<PlayerMove>();
				int index;
				// This skips the player's lane by decrementing i. With 3 lanes and myId 1, the AI
				// racers take lanes 2 and 0 and fill slots 2 and 1, and the loop stops when
				// firstIndex reaches 0.
				if ( i == myId ) {
					index = --i;
				} else {
					index = i;
				}
				
				PositionPlayerInTrack( player, index );
                
				newPlayer.GetComponent<PlayerMove>().thePlayer = playerMove;
				newPlayer.GetComponent<PlayerMove>().TimeToCatchUp = aiCatchUpTime;
				newPlayer.GetComponent<PlayerMove>().comboMaxTimer = comboTimer;
				newPlayer.GetComponent<PlayerMove>().maximumSpeedPermitted = maximumSpeedAllowed;
				
				newPlayer.GetComponent<PlayerMove>().ParticleEffectsOn = ParticleEffectsOn;
				
				GlobalInformation.positionInTrack[i] = newPlayer.GetComponent<PlayerMove>();             //lista de todos os players
				
				if ( (--firstIndex) == 0)
					break;
			}
		}

		ResetGame();
	}
	
	/// <summary>
	/// Lanes 0, 1 and 2 map to the left, centre and right splines; any other value leaves
	/// splineStart unchanged.
	/// </summary>
	private void PositionPlayerInTrack(PlayerMove charToPlace, int track) {
		switch( track ) {
		case 0: 
			charToPlace.splineStart = startupTrack.mainTrackLeft;
			
			break;
		case 1:
			charToPlace.splineStart = startupTrack.mainTrackCenter;
			
			break;
		case 2:
			charToPlace.splineStart = startupTrack.mainTrackRight;
			
			break;
		}
	}

	/// <summary>
	/// Every finisher gets its end time, but only a human finisher sets raceFinished, which stops
	/// the race timer in Step.
	/// </summary>
	public void NotifyEndMatch(PlayerMove _player){

		_player.SetEndTime (raceTime);

		if(!_player.isAi)
			raceFinished = true;
	}

	[RPC]
	public void ActivateManualObstaclesMP() {
		foreach ( PlayerMove player in racers ) {
			if ( player.networkView.isMine ) {
        			
				player.dropObstacles = true;
        		
				return;
			}
		}
	}


	/// <summary>
	/// In single player every racer except the caller drops obstacles; in multiplayer each other
	/// client flags its own racer through the RPC.
	/// </summary>
	public void ActivateManualObstacles(PlayerMove caller) {
		if ( GlobalInformation.SinglePlayer ) {
			foreach ( PlayerMove player in racers ) {
	        	if ( player != caller )
					player.dropObstacles = true;
	        }
		} else {
			networkView.RPC( "ActivateManualObstaclesMP", RPCMode.Others );
		}
	}

	private void Step(float dt) {
		if( !Instance.IsPaused() && !raceFinished) {
			raceTime += dt;
		}

		// update players
		foreach(PlayerMove move in racers) {
			if ( move.enabled == false )
				continue;
			
			move.GetInput(dt);

			// Events are checked in list order; the break stops at this racer's first event that
			// is not yet due, so its later events wait behind it.
			foreach(GameEvent myEvent in events) {
				if(myEvent.done)
					continue;
				
				if(myEvent.playerId == move.playerId) {
					if(myEvent.frame <= updateFrame) {
						move.HandleInput(myEvent);
						myEvent.done = true;
					}
					else break;
				}
			}
			
			if ( GlobalInformation.SinglePlayer ) {
				move.Step(dt);
			} 
			else {
				// MULTIPLAYER
				if(move.networkView.isMine){
        	   		move.Step(dt);
				}
			} 
			
			// The minigame is re-linked to each non-AI racer in turn and enabled only while that
			// racer is in trick mode.
			if ( miniGame != null && !move.isAi ) {
				miniGame.linkToPlayer = move;
				miniGame.EnableGame(move.IsInTrickMode());
				miniGame.UpdateGame(dt);
			}
			
		}
		
		updateFrame++;
		
		OrderPositions();
	}
	
	
	/// <summary>
	/// Sorts the known names by descending distance with an insertion sort and returns the player's
	/// 0-based rank, or -1 if the name is unknown. Example: A at 50 and B at 80 give B rank 0 and A
	/// rank 1; with equal values, the name seen earlier stays ahead.
	/// </summary>
	public int GetPositionOf(string player){
		//order array list of floats
		List<float> positionList=new List<float> ();
		List<string> nameList=new List<string> ();
		bool passou=true;
		foreach (string racerName in positions.Keys) {
			passou=true;
			for(int i=0; i<positionList.Count; i++){
				
				if(positions[racerName]>positionList[i]){
				
					positionList.Insert(i, positions[racerName]);
					nameList.Insert(i,racerName);
					passou=false;
					break;
				}
				
			}
			
			if(passou){
				positionList.Add (positions[racerName]);
				nameList.Add (racerName);
			
			}
		}
	
		int plyrPos=-1;
		for(int i=0; i<nameList.Count; i++){
			if(nameList[i]==player){
				plyrPos=i;
				break;
			}
		}
		
		return plyrPos;
	}
	
	private void OrderPositions(){
		//order array list of floats
		List<float> positionList=new List<float> ();
		List<string> nameList=new List<string> ();
		foreach (PlayerMove player in racers) {
			// Distance is the closest centre-spline point converted to length, plus laps times
			// spline length: 300 along a 1000-unit spline on lap 2 gives 2300.
			float actualPos = startupTrack.mainTrackCenter.ConvertNormalizedParameterToDistance( startupTrack.mainTrackCenter.GetClosestPointParam( player.transform.position,5,0,1,0.01f ) ) ;
			
			// ADICIONA A VOLTA EM ANDAMENTO AO TEMPO DE PERCURSO NO CARRO	
			actualPos += startupTrack.mainTrackCenter.Length*player.lap;
			SendPosition( player.name,actualPos);
			
			if(!GlobalInformation.SinglePlayer){
				//MULTIPLAYER
				networkView.RPC("SendPosition", RPCMode.Others, player.name+"bosta",actualPos);
			}
		}
		
		bool passou=true;
		foreach (string racerName in positions.Keys) {
			passou=true;
			for(int i=0; i<positionList.Count; i++){
				
				if(positions[racerName]>positionList[i]){
				
					positionList.Insert(i, positions[racerName]);
					nameList.Insert(i,racerName);
					passou=false;
					break;
				}
				
			}
			
			if(passou){
				positionList.Add (positions[racerName]);
				nameList.Add (racerName);
			
			}
		}
		
		
		// Multiplayer only places the local racer: slots ranked before it are set to null and
		// slots after it are left as they were.
		if(!GlobalInformation.SinglePlayer){
			//MULTIPLAYER
			for(int i=0; i<nameList.Count; i++){
				if(racers[0].name.Equals(nameList[i])){
					GlobalInformation.positionInTrack[i] = racers[0];
					break;
				}
				else
					GlobalInformation.positionInTrack[i] = null;
				
			}
		}
		else{
		
		// Single player maps each rank to the racer with the same name.
		for(int i=0; i<nameList.Count; i++){
			foreach (PlayerMove player in racers) {
				if(player.name.Equals(nameList[i])){
					GlobalInformation.positionInTrack[i] = player;
				break;
				}
				
			}
		}
		}
	}
	
	
	
	[RPC]
	public void  GetPosition() {
		float actualPos=0;	
		
		PlayerMove player = Instance.racers[0];
		if(player != null && player.spline != null){
			actualPos = startupTrack.mainTrackCenter.ConvertNormalizedParameterToDistance( startupTrack.mainTrackCenter.GetClosestPointParam( player.transform.position,5,0,1,0.01f ) );
			SendPosition(player.name,actualPos);	
		}
	}
	
	[RPC]
	public void  SendPosition(string name, float pos) {
		if(positions.ContainsKey(name)){
			positions[name]=pos;
		}
		else
		{
			positions.Add (name,pos);
		}
	}

	
	private Dictionary<string,float> positions = new Dictionary<string, float>();
	
	/// <summary>
	/// Step keeps running while paused, but the zero time scale gives it a dt of 0.
	/// </summary>
	void Update () {
		if ( !isInit ) {
			if ( GlobalInformation.ReadyToStartRace )
				Init();
		} else {
			if ( Input.GetKeyDown(KeyCode.P) ) {
				PauseToggle();
			}	
			Step( Time.deltaTime );
		}
	}	
	
	
	
	public void ShowTurn(int _turn){
		testRotateIcon = _turn;
	}
	
	[RPC]
	public void  CharEndedRaceMP() {
		charsThatEndedRace ++;
	}
	
	/// <summary>
	/// LastRacePosition is the number of racers that finished earlier, so the first finisher gets
	/// 0. In multiplayer, RPCMode.All also increments this client's count.
	/// </summary>
	public void  CharEndedRace(PlayerMove character) {
		if ( !GlobalInformation.SinglePlayer ) {
			if ( character.networkView.isMine ) {
				GlobalInformation.LastRacePosition = charsThatEndedRace;
				networkView.RPC("CharEndedRaceMP", RPCMode.All );
			}
		} 
		else {
			if ( !character.isAi )
				GlobalInformation.LastRacePosition = charsThatEndedRace;
			charsThatEndedRace++;
		}
	}
	
	
	// MULTIPLAYER SPAWN STUFF
	public void  SpawnPlayer(int charId) {
		
		// Uses the same prefab choice as Init, then creates the racer on every client in network
		// group 0.
		GameObject prefab;
		
		// Establish who will spawn on this client
		if( charId >= 0 ) {
			prefab = players[ charId ];
		} else if ( racers[0] == null ) {
			prefab = players[ Random.Range(0, players.Count) ];
		} else 
			prefab = racers[0].gameObject;

		PlayerMove newPlayer = Network.Instantiate(prefab, prefab.transform.position, prefab.transform.rotation, 0) as PlayerMove;
	}
	
}
