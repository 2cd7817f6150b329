/*
 * Diagnostic that connects to Photon with version "2.2" and prints server-wide player and room
 * counts on joining the lobby, plus each room's name and player count whenever the room list
 * updates.
 */
using UnityEngine;

public class checkCCUs : MonoBehaviour {

    void Start() {
        ConnectToServer();
    }

    void ConnectToServer() {
        PhotonNetwork.ConnectUsingSettings("2.2");
    }

    void OnJoinedLobby() {
        print(PhotonNetwork.countOfPlayers);
        print(PhotonNetwork.countOfPlayersInRooms);
        print(PhotonNetwork.countOfRooms);
    }

    void OnReceivedRoomListUpdate() {
        print("aa");
        foreach(RoomInfo game in PhotonNetwork.GetRoomList()) {
            print("bb");
            print(game.Name + " - " + game.PlayerCount);
        }
        print("cc");
    }
}
