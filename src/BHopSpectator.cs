using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The viewer's controller on the "FPSControllerSpectator" prefab. It watches a player of the
/// room through SpectatorCamera, tells that host it is watching (RPC_Connect, RPC_Disconnect on
/// the host's RPCHandler) and shows the time, speed and spectators that the host sends.
/// </summary>
public class BHopSpectator : Photon.MonoBehaviour {

	public SpectatorCamera spec_cam;
	public Text time_text;
	public Text speed_text;
	public Text viewers_text;

	private PhotonView host;
	private int targetNum = -1;
	private float hostTime;
	private bool hostRunning;
	private bool firstPerson;

	void Start() {
		if(!photonView.isMine)
			return;
		time_text = GameObject.Find("viewCanvas/hostTime").GetComponent<Text>();
		speed_text = GameObject.Find("viewCanvas/hostSpeed").GetComponent<Text>();
		viewers_text = GameObject.Find("viewCanvas/hostViewers").GetComponent<Text>();
		nextTarget();
	}

	void Update() {
		if(!photonView.isMine)
			return;
		if(host == null)
			nextTarget();
		if(hostRunning)
			hostTime += Time.deltaTime;
		time_text.text = "Time: " + hostTime.ToString("F3");
	}

	/// <summary>Leaves the watched host and connects to the next player of the room.</summary>
	public void nextTarget() {
		BHopController[] players = FindObjectsOfType<BHopController>();
		sendExit();
		if(players.Length == 0) {
			targetNum = -1;
			spec_cam.target = null;
			return;
		}
		targetNum = (targetNum + 1) % players.Length;
		host = players[targetNum].photonView;
		spec_cam.target = host.transform;
		hostTime = 0f;
		hostRunning = false;
		host.RPC("RPC_Connect", host.owner, Globals.nickname, photonView.viewID);
	}

	/// <summary>Switches between the orbit view and the host's own eyes.</summary>
	public void changeView() {
		firstPerson = !firstPerson;
		spec_cam.minDistance = firstPerson ? 0f : 0.5f;
		spec_cam.maxDistance = firstPerson ? 0f : 1.5f;
	}

	public void sendExit() {
		if(host != null)
			host.RPC("RPC_Disconnect", host.owner, Globals.nickname, photonView.viewID);
		host = null;
	}

	[PunRPC]
	void RPC_SyncSpeed(float s) {
		speed_text.text = "Speed: " + s.ToString("F1");
	}

	[PunRPC]
	void RPC_TimeStart(float t) {
		hostTime = t;
		hostRunning = true;
	}

	[PunRPC]
	void RPC_TimeStop(float t) {
		hostTime = t;
		hostRunning = false;
	}

	[PunRPC]
	void RPC_WantForShow() {
		speed_text.text = "Finished!";
	}

	[PunRPC]
	void RPC_PListSync(int count, string[] list) {
		viewers_text.text = "Spectators: " + count + "\n" + string.Join("\n", list);
	}
}
