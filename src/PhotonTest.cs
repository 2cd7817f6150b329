/*
 * Connects to Photon at start with game version "2.1" and joins a random room once in the lobby.
 * If no room can be joined, it creates an open, visible room for up to 32 players with a random
 * numeric suffix in its name. After joining, it sets the player name from Globals.nickname.
 */
using UnityEngine;

public class PhotonTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
		ConnectToServer ();
	}

	void ConnectToServer() {
		print ("Connecting To Photon Server");
		PhotonNetwork.ConnectUsingSettings ("2.1");
	}

	void OnJoinedLobby() {
		print ("Joined Lobby");
		PhotonNetwork.JoinRandomRoom ();
	}

	void OnPhotonRandomJoinFailed() {
		RoomOptions room = new RoomOptions ();
		room.isOpen = true;
		room.isVisible = true;
		room.maxPlayers = 32;
		TypedLobby typedLobby = new TypedLobby();

		PhotonNetwork.CreateRoom ("bhop_aeonflux_" + Random.Range (0f, 1000000f).ToString(), room, typedLobby);
	}

	void OnJoinedRoom() {
		print ("Joined Room");
		PhotonNetwork.playerName = Globals.nickname;
	}

	void OnPhotonPlayerConnected() {
	}

	void OnPhotonPlayerDisconnected() {
	}

	[PunRPC]
	void toLeft() {
	}

	[PunRPC]
	void toRight() {

	}

	[PunRPC]
	void Jump() {
		
	}

}
