/*
 * Connects the spectator scene's UI to the local spectator. It polls for "spectator_local", keeps
 * its BHopSpectator for the view buttons and hands raseUIs to the raceController. Start shows the
 * mode button and deactivateobjs only in spectator sessions outside a race. changeMode turns a
 * viewer back into the host before leaving the room, and the Photon callbacks reload the scene or
 * return to the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class obmanka2 : MonoBehaviour {

	public BHopSpectator bhop_spectator;
	private bool isSet;

	public gameManager gm_Manager;
	public GameObject chMode_btn;

	public Text[] raseUIs;
	
	public GameObject[] deactivateobjs;

	private void Start () {
		gm_Manager = FindObjectOfType (typeof(gameManager)) as gameManager;

		if (Globals.isMP_SpectatorHost || Globals.isMP_SpectatorView) {
			if (!Globals.isRace) {
				chMode_btn.SetActive(true);
				for (int i = 0; i < deactivateobjs.Length; i++)
					deactivateobjs[i].SetActive(true);
			} else {
				for (int i = 0; i < deactivateobjs.Length; i++)
					deactivateobjs[i].SetActive(false);
				chMode_btn.SetActive(false);
			}
		} else {
			for (int i = 0; i < deactivateobjs.Length; i++)
				deactivateobjs[i].SetActive(false);
			chMode_btn.SetActive(false);
		}
	}

	private void Update () {
		if (!isSet && GameObject.Find("spectator_local") != null) {

			bhop_spectator = GameObject.Find ("spectator_local").GetComponent (typeof(BHopSpectator)) as BHopSpectator;
			// This assignment repeats every frame until a BHopSpectator is found, because isSet is
			// set only in the check below.
			FindObjectOfType<raceController>().raceUIs = raseUIs;
		}

		if (!isSet && bhop_spectator != null) {
			isSet = true;
		}
	}


	public void PauseOn() {
		gm_Manager.PauseOn ();
	}

	public void PauseOff() {
		gm_Manager.PauseOff ();
	}
	
	public void gameRestart() {
		// Restart here calls resetRespawn rather than gameRestart.
		gm_Manager.resetRespawn ();
	}

	public void gameExit() {
		gm_Manager.gameExit ();
	}

	public void nextTarget() {
		bhop_spectator.nextTarget ();
	}

	public void changeView() {
		bhop_spectator.changeView ();
	}

	/// <summary>
	/// The flags are set before LeaveRoom so that the reloaded scene reads host mode.
	/// </summary>
	public void changeMode() {
		Globals.isMP_SpectatorHost = true;
		Globals.isMP_SpectatorView = false;
		
		PhotonNetwork.LeaveRoom ();
	}

	public void sendExit() {
		bhop_spectator.sendExit ();
	}

	public void OnJoinedLobby() {
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}
	
	public void OnConnectionFail(DisconnectCause cause) {
		SceneManager.LoadScene("menu");
	}

	public void OnDisconnectedFromPhoton() {
		SceneManager.LoadScene("menu");
	}
	
	public void OnFailedToConnectToPhoton(DisconnectCause cause) {
		SceneManager.LoadScene("menu");
	}
}
