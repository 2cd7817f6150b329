/*
 * Runs one level. Start picks online or offline Photon play, and Photon's callbacks then join or
 * create a room and spawn the local player as playa_local. Update waits for that object, caches
 * its controller and PhotonView once, and resumes from a saved checkpoint when Globals.inGame is
 * set. The public methods handle pause, restart, respawn, exit and next level, resetting the
 * Globals fields that setRespawn fills as checkpoints are reached.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;
using UnityEngine.SceneManagement;

public class gameManager : MonoBehaviour
{
	public BHopController _controller;
	public string chat_id;
	public GameObject player;
	public GameObject playerLocal;
	public Vector3 playerStartPos;
	public Quaternion playerStartRot;
	public GameObject[] respawn_point;
	public int lastrespID;
	public GameObject startText;
	public GameObject deadScreen;
	public GameObject respSplash;
	public ChatNewGui chatManager;

	public GameObject play_canvas;
	public GameObject view_canvas;
	public GameObject loading_panel;

	public PhotonView pl_photonView;

	private bool isSet;

	string[] chat_ids = new string[] {"YOUR_CHAT_APP_ID_1", "YOUR_CHAT_APP_ID_2", "YOUR_CHAT_APP_ID_3"};
	void Start()
	{
		if(GameObject.Find("gameCanvas/respSplash")) {
			respSplash = GameObject.Find("gameCanvas/respSplash");
			respSplash.SetActive(false);
		}
		
		// The start pose is read from the scene's player placeholder before any network player
		// exists; restarts and respawns without a checkpoint return here.
		playerStartPos = player.transform.position;
		playerStartRot = player.transform.rotation;
		if(GameObject.Find("CanvasChat") != null && PlayerPrefs.GetInt("enableChat") == 1)
			chatManager = GameObject.Find("CanvasChat").GetComponent(typeof(ChatNewGui)) as ChatNewGui;

		chatEnable();

		// Online play needs an authenticated local user unless running in the Windows editor or
		// player; otherwise offline mode is forced and a room is created at once through
		// OnPhotonRandomJoinFailed.
		if(!Globals.isOffline && Social.localUser.authenticated) {
			PhotonNetwork.offlineMode = false;
			OnJoinedLobby();
		} else if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer) {
			PhotonNetwork.offlineMode = false;
			OnJoinedLobby();
		} else {
			PhotonNetwork.offlineMode = true;
			OnPhotonRandomJoinFailed();
		}

		play_canvas = GameObject.Find("gameCanvas");
		view_canvas = GameObject.Find("viewCanvas");
		loading_panel = GameObject.Find("viewCanvas/loading_panel");

		// Playing modes show the game canvas; a spectator view shows the view canvas with its
		// loading panel until OnJoinedRoom spawns the spectator.
		if(Globals.isOffline || Globals.isSpeedrun || Globals.isMP_Shadows || Globals.isMP_SpectatorHost) {
			play_canvas.SetActive(true);
			view_canvas.SetActive(false);
		}

		if(Globals.isMP_SpectatorView) {
			play_canvas.SetActive(false);
			view_canvas.SetActive(true);
			loading_panel.SetActive(true);
		}
	}

	void Update()
	{
		// The body runs only once, on the first frame after OnJoinedRoom has spawned and renamed
		// playa_local.
		if(!isSet && GameObject.Find("playa_local") != null) {
			playerLocal = GameObject.Find("playa_local");
			pl_photonView = GameObject.Find("playa_local").GetComponent(typeof(PhotonView)) as PhotonView;
			_controller = GameObject.Find("playa_local").GetComponent(typeof(BHopController)) as BHopController;
			// inGame is set by setRespawn or resetRespawn, so here the saved checkpoint and time
			// are restored, then the saved values are cleared so a later load starts fresh.
			if(Globals.inGame) {
				Globals.inGame = false;
				Globals.Time = Globals.lastTime;
				lastrespID = Globals.lastRespawn;
				playerRespawn();
				// playerRespawn set the time scale to 1; it is then dropped to near zero, leaving
				// play frozen until PauseOff or another call restores 1.
				Time.timeScale = 0.0000001F;
				lastrespID = 0;
				Globals.lastTime = 0f;
				Globals.lastRespawn = 0;
			} else {
				Globals.inGame = false;
				Globals.Time = 0f;
				lastrespID = 0;
				Globals.lastTime = 0f;
				Globals.lastRespawn = 0;
			}
			isSet = true;
		}
	}

	public void PauseOn() {
		if(chatManager != null)
			chatManager.openChat();
		Time.timeScale = 0.0000001F;
		// status_last is written only when hosting for spectators: 2 on pause, 1 on resume,
		// restart or respawn, 5 on exit or next level.
		if(Globals.isMP_SpectatorHost)
			Globals.status_last = 2;
	}
	public void PauseOff() {
		if(chatManager != null)
			chatManager.closeChat();
		// Time resumes only once the start text is hidden, except in a spectator view.
		if(!startText.activeSelf || Globals.isMP_SpectatorView)
			Time.timeScale = 1F;
		if(Globals.isMP_SpectatorHost)
			Globals.status_last = 1;
	}
	public void gameRestart() {
		Globals.Dead = false;
		Globals.Finish = false;
		if(chatManager != null)
			chatManager.closeChat();
		lastrespID = 0;
		playerLocal.transform.position = playerStartPos;
		playerLocal.transform.rotation = playerStartRot;
		Globals.Time = 0;
		deadScreen.SetActive(false);
		_controller.speed = _controller.defSpeed;
		if(Globals.isSurfMode)
			_controller.SurfEnable(false);
		Time.timeScale = 1F;
		if(Globals.isMP_SpectatorHost)
			Globals.status_last = 1;

		// Clears isPlayed on every soundTrigger so their sounds can play again on the new run.
		soundTrigger[] st = UnityEngine.Object.FindObjectsOfType<soundTrigger>();
            
        foreach (soundTrigger a in st)
        {
			a.isPlayed = false;
        }
	}

	public void gameExit() {
		if(Globals.isMP_SpectatorHost)
			Globals.status_last = 5;
		Globals.Dead = false;
		if(chatManager != null) {
			chatManager.closeChat();
			chatDisable();
		}
		Globals.inGame = false;
		lastrespID = 0;
		Globals.lastTime = 0f;
		Globals.lastRespawn = 0;
		PlayerPrefs.Save();
		Time.timeScale = 1F;
		PhotonNetwork.LeaveRoom();
		SceneManager.LoadScene("menu");
	}

	public void gameNext() {
		if(Globals.isMP_SpectatorHost)
			Globals.status_last = 5;
		Globals.Dead = false;
		Globals.Finish = false;
		if(chatManager != null) {
			chatManager.closeChat();
			chatDisable();
		}
		Globals.inGame = false;
		lastrespID = 0;
		Globals.lastTime = 0f;
		Globals.lastRespawn = 0;
		PlayerPrefs.Save();
		Time.timeScale = 1F;

		PhotonNetwork.LeaveRoom();

		// Build indices below 52 advance by one; from 52 on it wraps to index 3, e.g. index 52
		// loads scene 3.
		if(SceneManager.GetActiveScene().buildIndex < 52)
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
		else
			SceneManager.LoadScene(3);
	}

	public void playerRespawn() {
		print("U");
		Globals.Dead = false;
		Globals.Finish = false;
		if(chatManager != null)
			chatManager.closeChat();
		// Index 0 means no checkpoint: the player returns to the start pose and the run timer
		// restarts; a positive index keeps the timer running.
		if(lastrespID > 0) {
			playerLocal.transform.position = respawn_point[lastrespID].transform.position;
			playerLocal.transform.rotation = respawn_point[lastrespID].transform.rotation;
		} else {
			playerLocal.transform.position = playerStartPos;
			playerLocal.transform.rotation = playerStartRot;
			Globals.Time = 0f;
		}
		deadScreen.SetActive(false);
		_controller.speed = _controller.defSpeed;
		Time.timeScale = 1F;
		if(Globals.isMP_SpectatorHost)
			Globals.status_last = 1;
	}

	public void setRespawn(int resp, PhotonView ph_v) {
		
		// Only the local player's view counts, and only a higher index is accepted, so touching an
		// earlier checkpoint never moves the respawn back. Globals keeps the point and time for
		// Update to restore.
		if(ph_v.isMine && lastrespID < resp) {
			lastrespID = resp;
			Globals.inGame = true;
			Globals.lastTime = Globals.Time;
			Globals.lastRespawn = resp;
			StartCoroutine("checkpointSplash");
		}
	}

	/// <summary>
	/// Marks a run as in progress from the start, with no checkpoint and zeroed timers.
	/// </summary>
	public void resetRespawn() {
		lastrespID = 0;
		Globals.inGame = true;
		Globals.Time = 0f;
		Globals.lastTime = 0f;
		Globals.lastRespawn = 0;
	}

	/// <summary>
	/// Started by name from setRespawn; shows the splash for one second of scaled time.
	/// </summary>
	IEnumerator checkpointSplash() {
		respSplash.SetActive(true);
		yield return new WaitForSeconds(1);
		respSplash.SetActive(false);
	}

	public void chatEnable() {
		if(chatManager != null) {
			// The channel is the race room name in races, else the scene name; the app id index is
			// 2 for races, 1 for speedruns, 0 otherwise.
			if(Social.localUser.authenticated || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
				chatManager.EnableChat((Globals.isRace)?Globals.raceRoomName:SceneManager.GetActiveScene().name, chat_ids[(Globals.isRace)?2:((Globals.isSpeedrun)?1:0)]);
		}
	}

	public void chatDisable() {
		if(chatManager != null) {
			chatManager.DisableChat();
		}
	}

	public void openTerms() {
		Application.OpenURL("http://game-site.example/termsofuse.htm");
	}
	public void openPrivacy() {
		Application.OpenURL("http://game-site.example/privacypolicy.htm");
	}
	


	/// <summary>
	/// Photon callback: builds a visible, open room for up to 100 players and joins or creates it
	/// according to the host or spectator mode.
	/// </summary>
	void OnJoinedLobby()
    {
		RoomOptions roomOptions = new RoomOptions() { isVisible = true, isOpen = true, maxPlayers = 100};

		// Race rooms store "scene:raceMap" plus "private:" and the password when one is set, e.g.
		// scene "a", map "b", pass "c" gives "a:bprivate:c"; other rooms store the scene name.
		// "val" holds the Photon time as text, in the invariant culture.
		ExitGames.Client.Photon.Hashtable roomCustomProperties = new ExitGames.Client.Photon.Hashtable() {{"map", (Globals.isRace)?SceneManager.GetActiveScene().name + ":" + Globals.raceMap + ((Globals.racePass.Length > 0)?(("private:" + Globals.racePass)):string.Empty):SceneManager.GetActiveScene().name }, {"val", PhotonNetwork.time.ToString(CultureInfo.InvariantCulture)}};
        roomOptions.CustomRoomProperties = roomCustomProperties;
        roomOptions.CustomRoomPropertiesForLobby = new string[] { "map", "val" };
        
		TypedLobby goalTypedLobby = new TypedLobby();

		if(Globals.isOffline) {
			PhotonNetwork.offlineMode = true;
			OnPhotonRandomJoinFailed();
			print("offline");
		}

		if(Globals.isMP_SpectatorHost && !Globals.isSpeedrun) {
			PhotonNetwork.JoinOrCreateRoom((Globals.isRace)?Globals.raceRoomName:SceneManager.GetActiveScene().name, roomOptions, goalTypedLobby);
			print("mp bhop host");
		}

		// Speedrun rooms add "_speed" to the scene name; in races the ternary yields raceRoomName
		// alone, without the suffix. Viewers build the same names as hosts, so they land in the
		// matching host's room.
		if(Globals.isMP_SpectatorHost && Globals.isSpeedrun) {
			PhotonNetwork.JoinOrCreateRoom((Globals.isRace)?Globals.raceRoomName:SceneManager.GetActiveScene().name + "_speed", roomOptions, goalTypedLobby);
			print("mp speed host");
		}

		if(Globals.isMP_SpectatorView && !Globals.isSpeedrun) {
			PhotonNetwork.JoinOrCreateRoom((Globals.isRace)?Globals.raceRoomName:SceneManager.GetActiveScene().name, roomOptions, goalTypedLobby);
			print("mp bhop view");
		}

		if(Globals.isMP_SpectatorView && Globals.isSpeedrun) {
			PhotonNetwork.JoinOrCreateRoom((Globals.isRace)?Globals.raceRoomName:SceneManager.GetActiveScene().name + "_speed", roomOptions, goalTypedLobby);
			print("mp speed view");
		}
	}

	/// <summary>
	/// Also called directly from Start and OnJoinedLobby: creates a scene-named room for offline
	/// play or a speedrun not hosted for spectators, and sends a spectator view back to the menu.
	/// </summary>
	void OnPhotonRandomJoinFailed()
    {
		RoomOptions roomOptions = new RoomOptions() { IsVisible = true, IsOpen = true, MaxPlayers = 0 };
		TypedLobby goalTypedLobby = new TypedLobby();
		if(Globals.isOffline || (Globals.isSpeedrun && !Globals.isMP_SpectatorHost))
			PhotonNetwork.CreateRoom(SceneManager.GetActiveScene().name, roomOptions, goalTypedLobby);

		if(Globals.isMP_SpectatorView)
			gameExit();
	}

	void OnJoinedRoom()
    {
		if(Globals.isOffline || Globals.isMP_SpectatorHost) {
			PhotonNetwork.playerName = Globals.nickname;
			// The networked player spawns at the placeholder's pose and is renamed playa_local,
			// the name Update and liftTrigger search for; this local copy gets cameras and audio
			// enabled and its body hidden.
			GameObject playa_local = PhotonNetwork.Instantiate("FPSControllerBhop", player.transform.position, player.transform.rotation, 0);
			playa_local.name = "playa_local";
			BHopController playa_script = playa_local.GetComponent(typeof(BHopController)) as BHopController;
			playa_script.playa_cam.enabled = true;
			playa_script.playa_cam2.enabled = true;
			playa_script.playa_audio.enabled = true;
			playa_script.player_body.SetActive(false);
		}

		if(Globals.isMP_SpectatorView) {
			PhotonNetwork.playerName = Globals.nickname;
			// A spectator view spawns a spectator instead and hides the loading panel once in the
			// room.
			GameObject spec_local = PhotonNetwork.Instantiate("FPSControllerSpectator", player.transform.position, player.transform.rotation, 0);
			spec_local.name = "spectator_local";
			loading_panel.SetActive(false);
		}
	}
	
	void OnPhotonPlayerConnected()
    {
        
	}

	void OnPhotonPlayerDisconnected()
    {
        
	}
}
