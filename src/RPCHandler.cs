/*
 * Keeps the spectator host's list of connected viewers and pushes timing, speed and list updates
 * to them. Every method acts only when Globals marks this client as spectator host, the PhotonView
 * is locally owned and no race is running. Viewers are added and removed through RPC_Connect and
 * RPC_Disconnect, which edit the paired name and PhotonView arrays, refresh the two host labels
 * and then call PListSync. The broadcast methods loop over playersViews and send a named RPC to
 * each view's owner. Start shows the host labels only in that same host, non-race case.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class RPCHandler : Photon.MonoBehaviour {

	public int playersCount;
	public string[] playersList;
	public PhotonView[] playersViews;

	public Text host_View;
	public Text host_List;

	void Start () {
		if (GameObject.Find ("gameCanvas/hostViewers"))
			host_View = GameObject.Find ("gameCanvas/hostViewers").GetComponent<Text> ();
		
		if (GameObject.Find ("gameCanvas/hostVList"))
			host_List = GameObject.Find ("gameCanvas/hostVList").GetComponent<Text> ();

		if (Globals.isMP_SpectatorHost && !Globals.isRace) {
			if (host_View)
				host_View.gameObject.SetActive (true);
			if (host_List)
				host_List.gameObject.SetActive (true);
		} else {
			if (host_View)
				host_View.gameObject.SetActive (false);
			if (host_List)
				host_List.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Sends t to the owner of each stored viewer view; with no viewers registered the loop sends
	/// nothing.
	/// </summary>
	public void SyncSpeed(float t) {
		if (Globals.isMP_SpectatorHost && photonView.isMine && !Globals.isRace) {
			foreach (PhotonView PV in playersViews)
				PV.RPC ("RPC_SyncSpeed", PV.owner, t);
		}
	}

	public void TimeStart(float t) {
		if (Globals.isMP_SpectatorHost && photonView.isMine && !Globals.isRace) {
			foreach (PhotonView PV in playersViews)
				PV.RPC ("RPC_TimeStart", PV.owner, t);
		}
	}

	public void TimeStop(float t) {
		if (Globals.isMP_SpectatorHost && photonView.isMine && !Globals.isRace) {
			foreach (PhotonView PV in playersViews)
				PV.RPC ("RPC_TimeStop", PV.owner, t);
		}
	}

	public void WantForShow() {
		if (Globals.isMP_SpectatorHost && photonView.isMine && !Globals.isRace) {
			foreach (PhotonView PV in playersViews)
				PV.RPC ("RPC_WantForShow", PV.owner);
		}
	}

	public void PListSync() {
		if (Globals.isMP_SpectatorHost && photonView.isMine && !Globals.isRace) {
			foreach (PhotonView PV in playersViews)
				PV.RPC ("RPC_PListSync", PV.owner, playersCount, playersList);
		}
	}

	/// <summary>
	/// Appends the name and the view found by id as a pair, then rebuilds the label text from
	/// scratch, so playersCount ends equal to playersList.Length; e.g. names A and B give
	/// "Spectators: 2" and "A\nB\n".
	/// </summary>
	[PunRPC]
	void RPC_Connect(string nick, int id) {
		if (Globals.isMP_SpectatorHost && photonView.isMine && !Globals.isRace) {
			playersCount = 0;
			string templist = string.Empty;

			List<string> tempList = new List<string>(playersList);  
			tempList.Add(nick);
			playersList = tempList.ToArray();

			List<PhotonView> tempList2 = new List<PhotonView>(playersViews);
			tempList2.Add(PhotonView.Find(id));
			playersViews = tempList2.ToArray();

			foreach (string name in playersList) {
				templist += (name + "\n");
				playersCount ++;
			}

			host_View.text = "Spectators: " + playersCount.ToString();
			host_List.text = templist;

			if (!Globals.isRace)
				PListSync ();
		}
	}

	/// <summary>
	/// List.Remove drops only the first matching name, so if the same nick is present twice, one
	/// copy stays in the list.
	/// </summary>
	[PunRPC]
	void RPC_Disconnect(string nick, int id) {
		if (Globals.isMP_SpectatorHost && photonView.isMine && !Globals.isRace) {
			playersCount = 0;
			string templist = string.Empty;

			List<string> tempList = new List<string>(playersList);   
			tempList.Remove(nick);
			playersList = tempList.ToArray();

			List<PhotonView> tempList2 = new List<PhotonView>(playersViews);
			tempList2.Remove(PhotonView.Find(id));
			playersViews = tempList2.ToArray();

			foreach (string name in playersList) {
				templist += (name + "\n");
				playersCount ++;
			}

			host_View.text = "Spectators: " + playersCount.ToString();
			host_List.text = templist;

			if (!Globals.isRace)
				PListSync ();
		}
	}

}
