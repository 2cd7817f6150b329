using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

/// <summary>
/// The local player's controller on the "FPSControllerBhop" prefab. It runs at speed along the
/// view, turned by touch drags, the gyro and the strafe buttons, jumps while jump is held on the
/// ground, falls by gravity and gains speed by air strafes that turn the same way. The HUD is
/// handed over by obmanka, which then calls SStart.
/// </summary>
public class BHopController : Photon.MonoBehaviour {

	public float speed = 6f;
	public float defSpeed = 6f;
	public float maxSpeed = 30f;
	public float gravity = 15f;
	public float jumpSpeed = 6f;
	public float airAccel = 4f;
	public float turnRate = 120f;
	public float sensivity = 0.2f;
	public float surfcoef = 0.5f;
	public int finishBP = 10;
	public int recordBP = 50;

	public Camera playa_cam;
	public Camera playa_cam2;
	public AudioListener playa_audio;
	public GameObject player_body;
	public GameObject knife;

	public GameObject countFPS;
	public GameObject startText;
	public GameObject blackScreen;
	public GameObject deadScreen;
	public GameObject pauseScreen;
	public GameObject finishScreen;

	public Button respButton;
	public Text yourtimeUI;
	public Text besttimeUI;
	public Text rewardUI;
	public Text wrUI;

	public GameObject useButtons_panel;
	public GameObject useJoystick_panel;

	private CharacterController cc;
	private RPCHandler rpc;
	private AdMobManager ads;
	private gameManager gm;
	private bool running, jumpHeld, surf;
	private int strafe, lookTouch = -1;
	private float vy, gyroYaw, syncTimer;

	void Awake() {
		cc = GetComponent<CharacterController>();
		rpc = GetComponent<RPCHandler>();
		ads = GetComponent<AdMobManager>();
		if(Globals.isSpeedrun)
			gravity = 12f;
	}

	/// <summary>
	/// Shows the start text and the chosen control panel, and holds the game until the first touch
	/// or jump. A new run is neither dead nor finished.
	/// </summary>
	public void SStart() {
		gm = FindObjectOfType<gameManager>();
		Globals.Dead = false;
		Globals.Finish = false;
		startText.SetActive(true);
		useJoystick_panel.SetActive(PlayerPrefs.GetInt("useJoystick") == 1);
		useButtons_panel.SetActive(PlayerPrefs.GetInt("useJoystick") != 1);
		finishScreen.SetActive(false);
		Time.timeScale = 0.0000001F;
	}

	void Begin() {
		if(running || startText == null)
			return;
		running = true;
		startText.SetActive(false);
		Time.timeScale = 1F;
		rpc.TimeStart(Globals.Time);
	}

	void Update() {
		if(!photonView.isMine || !running)
			return;
		float dt = Time.deltaTime;
		float turn = strafe * turnRate * dt;
		for(int i = 0; i < Input.touchCount; i++) {
			Touch t = Input.GetTouch(i);
			if(t.phase == TouchPhase.Moved && t.fingerId != lookTouch)
				turn += t.deltaPosition.x * sensivity;
		}
		if(Input.gyro.enabled) {
			float g = Input.gyro.attitude.eulerAngles.y;
			turn += Mathf.DeltaAngle(gyroYaw, g) * sensivity;
			gyroYaw = g;
		}
		transform.rotation = Quaternion.Euler(0f, transform.eulerAngles.y + turn, 0f);
		// The spectator host's restarts, respawns and pauses (Globals.status_last, set by
		// gameManager) reach its viewers' clocks once each.
		if(Globals.status_last == 1)
			rpc.TimeStart(Globals.Time);
		else if(Globals.status_last == 2)
			rpc.TimeStop(Globals.Time);
		Globals.status_last = 0;
		// While the run stands (dead or finished) the player neither moves nor falls.
		if(Globals.Dead || Globals.Finish)
			return;

		if(Globals.isSurfMode && !surf && jumpHeld)
			SurfEnable(true);
		if(cc.isGrounded) {
			vy = jumpHeld ? jumpSpeed : -1f;
			if(!jumpHeld)
				speed = Mathf.Max(defSpeed, speed - airAccel * 2f * dt);
		} else {
			// An air strafe gains speed only while the view turns the same way.
			if(strafe != 0 && turn * strafe > 0f)
				speed = Mathf.Min(maxSpeed, speed + airAccel * dt);
			vy -= gravity * dt * ((surf && strafe != 0) ? (1f - surfcoef) : 1f);
		}
		Globals.Time += dt;
		cc.Move(transform.forward * speed * dt + Vector3.up * vy * dt);

		syncTimer -= dt;
		if(syncTimer <= 0f) {
			rpc.SyncSpeed(speed);
			syncTimer = 0.5f;
		}
	}

	void OnTriggerEnter(Collider other) {
		if(!photonView.isMine)
			return;
		tpHandler tp = other.GetComponent<tpHandler>();
		if(tp != null) {
			transform.position = tp.dest_point.position;
			transform.rotation = tp.dest_point.rotation;
		}
		if(other.name == "dead" && !Globals.Dead)
			Die();
		if(other.name == "finish" && !Globals.Finish && !Globals.Dead)
			Finish();
	}

	void Die() {
		Globals.Dead = true;
		vy = 0f;
		ads.GameOver();
		if(Globals.AutoR)
			gm.playerRespawn();
		else
			deadScreen.SetActive(true);
	}

	/// <summary>
	/// In a race the winner is set for the room; a finish during the countdown, or faster than the
	/// race has run, is a cheat. Otherwise the time, the best time (kept under the map's name,
	/// with "_speed" in speedrun), the BP reward and the top score of the map's board are shown.
	/// </summary>
	void Finish() {
		Globals.Finish = true;
		rpc.TimeStop(Globals.Time);
		rpc.WantForShow();
		if(Globals.isRace) {
			raceController rc = FindObjectOfType<raceController>();
			if(rc.racebegan)
				rc.CheaterInform(1);
			else if(Globals.Time < rc.racingtimemain - 1f)
				FindObjectOfType<obmanka>().cheatInforming();
			else
				rc.RaceWinnerSet(Globals.nickname, Globals.Time.ToString("F3"), finishBP);
			return;
		}
		string key = SceneManager.GetActiveScene().name + (Globals.isSpeedrun ? "_speed" : string.Empty);
		bool record = !PlayerPrefs.HasKey(key) || Globals.Time < PlayerPrefs.GetFloat(key);
		if(record)
			PlayerPrefs.SetFloat(key, Globals.Time);
		int bp = record ? recordBP : finishBP;
		Globals.receivePoints(bp);
		if(Social.localUser.authenticated) {
			Social.ReportScore((long)System.Math.Round(Globals.Time * 1000.0), key, null);
			PlayGamesPlatform.Instance.LoadScores(key, LeaderboardStart.TopScores, 1, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, (data) => {
				if(data.Valid)
					wrUI.text = "World record: " + (data.Scores[0].value / 1000f).ToString("F3");
			});
		}
		finishScreen.SetActive(true);
		yourtimeUI.text = "Your time: " + Globals.Time.ToString("F3");
		besttimeUI.text = "Best time: " + PlayerPrefs.GetFloat(key).ToString("F3");
		rewardUI.text = "+" + bp + " BP";
		ads.GameOver();
	}

	public void SurfEnable(bool on) {
		surf = on;
	}

	public void openRecords() {
		PlayGamesPlatform.Instance.ShowLeaderboardUI(SceneManager.GetActiveScene().name + (Globals.isSpeedrun ? "_speed" : string.Empty));
	}

	public void AddTouch() {
		jumpHeld = true;
		Begin();
	}

	public void DropTouch() {
		jumpHeld = false;
	}

	/// <summary>The finger that holds a button, so that it doesn't turn the view.</summary>
	public void lastTouch(int i) {
		lookTouch = i;
	}

	public void leftStrafeOn() {
		strafe = -1;
		Begin();
	}

	public void rightStrafeOn() {
		strafe = 1;
		Begin();
	}

	public void leftStrafeOff() {
		if(strafe < 0)
			strafe = 0;
	}

	public void rightStrafeOff() {
		if(strafe > 0)
			strafe = 0;
	}

	public void joystickJump() {
		AddTouch();
	}

	public void joystickNotJump() {
		DropTouch();
	}

	public void resetGyro() {
		Input.gyro.enabled = true;
		gyroYaw = Input.gyro.attitude.eulerAngles.y;
	}

	public void SetSurfcoef(Slider val) {
		surfcoef = val.value;
	}

	public void SetGravity(Slider val) {
		gravity = val.value;
	}

	public void SetSensivity(Slider val) {
		sensivity = val.value;
	}

	/// <summary>Swings the knife; it comes back after a moment.</summary>
	public void Slash() {
		knife.transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
		Invoke("SlashBack", 0.3f);
	}

	void SlashBack() {
		knife.transform.localRotation = Quaternion.identity;
	}
}
