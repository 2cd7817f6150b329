// Stand-in for Photon PUN 1 (PhotonNetwork, PhotonView, rooms and players, and
// ExitGames.Client.Photon.Hashtable). A game's server is not rebuilt: this is a plain in-process
// server. Offline mode and one client; rooms and remote players exist only in this process
// (PhotonServer lets a test add them, as other clients would). Callbacks go to every script of the
// scene by name; online answers come on a later frame, and the connection lasts across scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon {
    /// <summary>Photon's Hashtable: a missing key reads null.</summary>
    public class Hashtable : Dictionary<object, object> {
        public new object this[object key] {
            get { return TryGetValue(key, out object v) ? v : null; }
            set { base[key] = value; }
        }
    }
}

namespace Photon {
    public class MonoBehaviour : UnityEngine.MonoBehaviour {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }
}

public class PunRPC : Attribute { }
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }
public enum DisconnectCause { ExceptionOnConnect, DisconnectByServerTimeout, DisconnectByClientTimeout, Exception }
public class TypedLobby { }

public class RoomOptions {
    public bool isVisible = true, isOpen = true;
    public byte maxPlayers;
    public bool IsVisible { get { return isVisible; } set { isVisible = value; } }
    public bool IsOpen { get { return isOpen; } set { isOpen = value; } }
    public byte MaxPlayers { get { return maxPlayers; } set { maxPlayers = value; } }
    public Hashtable CustomRoomProperties = new Hashtable();
    public string[] CustomRoomPropertiesForLobby = new string[0];
}

public class PhotonPlayer {
    public int ID;
    public string NickName;
    public bool IsLocal;
    public PhotonPlayer(int id, string nickName, bool isLocal) { ID = id; NickName = nickName; IsLocal = isLocal; }
}

public class RoomInfo {
    public string Name { get; internal set; }
    public byte MaxPlayers { get; internal set; }
    public bool IsOpen { get; internal set; }
    public bool IsVisible { get; internal set; }
    public Hashtable CustomProperties { get; } = new Hashtable();
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    /// <summary>The server's cache of PhotonNetwork.Instantiate calls, replayed to a joining client.</summary>
    internal readonly List<(PhotonPlayer owner, string prefab, Vector3 position, Quaternion rotation, int viewID)> made = new List<(PhotonPlayer, string, Vector3, Quaternion, int)>();
    public int PlayerCount { get { return players.Count; } }
}

public class Room : RoomInfo {
    internal Room(string name, RoomOptions options) {
        Name = name;
        options = options ?? new RoomOptions();
        MaxPlayers = options.maxPlayers;
        IsOpen = options.isOpen;
        IsVisible = options.isVisible;
        foreach (var p in options.CustomRoomProperties) CustomProperties[p.Key] = p.Value;
    }
    /// <summary>Merges the properties; every client in the room is told.</summary>
    public void SetCustomProperties(Hashtable changed) {
        foreach (var p in changed) CustomProperties[p.Key] = p.Value;
        PhotonNetwork.Answer(() => { if (PhotonNetwork.room == this) Engine.Broadcast("OnPhotonCustomRoomPropertiesChanged", changed); });
        PhotonServer.ListChanged();
    }
}

public class PhotonView : UnityEngine.MonoBehaviour {
    public int viewID;
    public PhotonPlayer owner;
    public bool isMine { get { return owner == null || owner.IsLocal; } }
    public static PhotonView Find(int viewID) { return UnityEngine.Object.FindObjectsOfType<PhotonView>().FirstOrDefault(v => v.viewID == viewID); }
    /// <summary>Runs the [PunRPC] method on this view's scripts when this client is a target; the
    /// server's log (PhotonServer.rpcs) keeps every call, for the other clients, and what goes to
    /// another client is printed.</summary>
    public void RPC(string method, PhotonTargets target, params object[] args) {
        Send(method, target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered, PhotonNetwork.playerList.Any(p => !p.IsLocal) ? target.ToString() : null, args);
    }
    public void RPC(string method, PhotonPlayer target, params object[] args) { Send(method, target.IsLocal, target.IsLocal ? null : target.NickName, args); }
    void Send(string method, bool here, string others, object[] args) {
        string call = viewID + " " + method + " " + string.Join(" ", args.Select(a => a is string[] l ? string.Join(",", l) : a));
        PhotonServer.rpcs.Add(call);
        if (others != null) Debug.Log("rpc to " + others + ": " + call);
        if (here) gameObject.SendMessage(method, args);
    }
}

/// <summary>The in-process server: its rooms, and the calls that other clients would make.</summary>
public static class PhotonServer {
    public static readonly List<Room> rooms = new List<Room>();
    /// <summary>Every RPC sent, as "viewID method args".</summary>
    public static readonly List<string> rpcs = new List<string>();
    static int lastPlayer = 1;

    public static Room AddRoom(string name, Hashtable properties, int maxPlayers = 0) {
        Room room = new Room(name, new RoomOptions { maxPlayers = (byte)maxPlayers, CustomRoomProperties = properties });
        rooms.Add(room);
        ListChanged();
        return room;
    }
    /// <summary>Another client joins room.</summary>
    public static PhotonPlayer AddPlayer(Room room, string nickName) {
        PhotonPlayer p = new PhotonPlayer(++lastPlayer, nickName, false);
        room.players.Add(p);
        if (PhotonNetwork.room == room) PhotonNetwork.Answer(() => Engine.Broadcast("OnPhotonPlayerConnected", p));
        ListChanged();
        return p;
    }
    /// <summary>Another client's PhotonNetwork.Instantiate: made here when this client is in its room.</summary>
    public static GameObject Instantiate(Room room, PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation) {
        var made = (owner, prefabName, position, rotation, owner.ID * 1000 + ++PhotonNetwork.lastView);
        room.made.Add(made);
        return PhotonNetwork.room == room ? Make(made) : null;
    }
    internal static GameObject Make((PhotonPlayer owner, string prefab, Vector3 position, Quaternion rotation, int viewID) made) {
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(made.prefab), made.position, made.rotation);
        PhotonView view = go.GetComponent<PhotonView>();
        view.owner = made.owner;
        view.viewID = made.viewID;
        return go;
    }
    /// <summary>Another client leaves: its objects go with it.</summary>
    public static void RemovePlayer(Room room, PhotonPlayer player) {
        Drop(room, player);
        if (PhotonNetwork.room == room) PhotonNetwork.Answer(() => Engine.Broadcast("OnPhotonPlayerDisconnected", player));
        ListChanged();
    }
    /// <summary>A player leaves room: its instantiations go from the cache and its objects with it.</summary>
    internal static void Drop(Room room, PhotonPlayer player) {
        room.players.Remove(player);
        room.made.RemoveAll(m => m.owner == player);
        foreach (PhotonView v in UnityEngine.Object.FindObjectsOfType<PhotonView>())
            if (v.owner == player) UnityEngine.Object.Destroy(v.gameObject);
    }
    internal static void ListChanged() {
        if (PhotonNetwork.insideLobby && PhotonNetwork.room == null) PhotonNetwork.Answer(() => Engine.Broadcast("OnReceivedRoomListUpdate"));
    }
}

public static class PhotonNetwork {
    public static bool offlineMode;
    static bool online;
    public static bool connected { get { return online || offlineMode; } }
    public static bool insideLobby { get; private set; }
    public static Room room { get; private set; }
    public static PhotonPlayer player = new PhotonPlayer(1, "", true);
    public static string playerName { get { return player.NickName; } set { player.NickName = value; } }
    /// <summary>The engine's unscaled clock.</summary>
    public static double time { get { return Time.unscaledTime; } }
    public static PhotonPlayer[] playerList { get { return room == null ? new[] { player } : room.players.ToArray(); } }
    public static int countOfRooms { get { return PhotonServer.rooms.Count; } }
    public static int countOfPlayersInRooms { get { return PhotonServer.rooms.Sum(r => r.PlayerCount); } }
    public static int countOfPlayers { get { return countOfPlayersInRooms + (online && room == null ? 1 : 0); } }
    internal static int lastView;
    static bool joining;
    static readonly List<Action> answers = new List<Action>();

    /// <summary>The server's answers, delivered once a frame before Update (the host hooks it).</summary>
    public static void Deliver() {
        List<Action> now = answers.ToList();
        answers.Clear();
        foreach (Action a in now) a();
    }
    internal static void Answer(Action a) {
        if (offlineMode) a();
        else answers.Add(a);
    }

    /// <summary>Refused, with an error printed, while connected or in a room.</summary>
    public static bool ConnectUsingSettings(string gameVersion) {
        if (online || room != null) {
            Debug.Log("ConnectUsingSettings failed: connected or in a room");
            return false;
        }
        offlineMode = false;
        Answer(() => {
            online = true;
            insideLobby = true;
            Engine.Broadcast("OnConnectedToMaster");
            Engine.Broadcast("OnJoinedLobby");
            Engine.Broadcast("OnReceivedRoomListUpdate");
        });
        return true;
    }
    public static void Disconnect() {
        Answer(() => {
            Leave();
            online = false;
            insideLobby = false;
            Engine.Broadcast("OnDisconnectedFromPhoton");
        });
    }
    public static RoomInfo[] GetRoomList() {
        return insideLobby ? PhotonServer.rooms.Where(r => r.IsVisible).ToArray() : new RoomInfo[0];
    }

    /// <summary>A client that is in a room, or joining one, can't join another.</summary>
    static bool CanJoin(string operation) {
        if (connected && !joining && room == null) return joining = true;
        Debug.Log(operation + " failed: " + (connected ? "in a room or joining one" : "not connected"));
        return false;
    }
    public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby lobby) {
        if (!CanJoin("CreateRoom")) return false;
        Answer(() => {
            joining = false;
            if (!offlineMode && PhotonServer.rooms.Any(r => r.Name == roomName)) Engine.Broadcast("OnPhotonCreateRoomFailed");
            else Join(new Room(roomName, options), true);
        });
        return true;
    }
    public static bool JoinOrCreateRoom(string roomName, RoomOptions options, TypedLobby lobby) {
        if (!CanJoin("JoinOrCreateRoom")) return false;
        Answer(() => {
            Room r = offlineMode ? null : PhotonServer.rooms.FirstOrDefault(x => x.Name == roomName);
            joining = false;
            Join(r ?? new Room(roomName, options), r == null);
        });
        return true;
    }
    public static bool JoinRandomRoom() {
        if (!CanJoin("JoinRandomRoom")) return false;
        Answer(() => {
            Room r = PhotonServer.rooms.FirstOrDefault(x => x.IsOpen && x.IsVisible && (x.MaxPlayers == 0 || x.PlayerCount < x.MaxPlayers));
            joining = false;
            if (r == null) Engine.Broadcast("OnPhotonRandomJoinFailed");
            else Join(r, false);
        });
        return true;
    }
    static void Join(Room r, bool created) {
        if (!offlineMode && created) PhotonServer.rooms.Add(r);
        r.players.Add(player);
        room = r;
        insideLobby = false;
        foreach (var made in r.made.ToList()) PhotonServer.Make(made);
        if (created) Engine.Broadcast("OnCreatedRoom");
        Engine.Broadcast("OnPhotonCustomRoomPropertiesChanged", r.CustomProperties);
        Engine.Broadcast("OnJoinedRoom");
    }
    /// <summary>Online, leaving goes back to the lobby.</summary>
    public static bool LeaveRoom() {
        Answer(() => {
            Leave();
            Engine.Broadcast("OnLeftRoom");
            if (online) {
                insideLobby = true;
                Engine.Broadcast("OnJoinedLobby");
                Engine.Broadcast("OnReceivedRoomListUpdate");
            }
        });
        return true;
    }
    static void Leave() {
        if (room == null) return;
        PhotonServer.Drop(room, player);
        if (room.PlayerCount == 0) PhotonServer.rooms.Remove(room);
        room = null;
    }

    /// <summary>Makes the Resources prefab, its PhotonView owned by the local player; the room's
    /// other clients get it too.</summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group) {
        var made = (player, prefabName, position, rotation, player.ID * 1000 + ++lastView);
        room.made.Add(made);
        return PhotonServer.Make(made);
    }
}
