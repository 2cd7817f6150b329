/*
 * Runs the multiplayer lobby screens on top of Photon. multiplayerEnter connects only for an
 * authenticated social user or in the editor. Photon callbacks then hide the loading panel or
 * raise error_func. Each room-list update writes per-map player counts into menuManager's texts
 * and reorders those entries by popularity within three index groups. When the race panel is
 * visible, the same update fills it from rooms whose names contain "test". multiplayerRefresh
 * rebuilds the room slot objects and hands them to mapsearchHandler. MPMap_sprite turns a map name
 * into its thumbnail for both lists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class multiplayerManager : MonoBehaviour
{
    public menuManager _mmanager;
    /// <summary>
    /// Invoked when a connection is not allowed or Photon fails to connect.
    /// </summary>
    public UnityEvent error_func;
    
	public GameObject loading_panel, multiplayer_slot, race_panel, race_slot, race_joinwin;
	public GameObject race_notrooms;
    public InputField race_joinwinname;
    /// <summary>
    /// Slot objects from the last refresh. They are destroyed and replaced on every refresh and
    /// shared with mapsearch_h.maps_panel.
    /// </summary>
    public GameObject[] mp_slots;
    public Transform content_slot;
    public mapsearchHandler mapsearch_h;
    public ExcelParser EP;
    public Sprite[] MPMap_sprites;
	public Text pl_online;
    private bool isSynced;
	
	public void Start()
    {        
		// Clears the spectator room and map names whenever this menu starts.
		Globals.MP_SpectatorViewRoom = "";
		Globals.MP_SpectatorViewMap = "";
        loading_panel.SetActive(false);
    }
	
    public void multiplayerEnter()
    {
        // Connects only when the social user is authenticated or the game runs in the Windows or
        // macOS editor. Otherwise error_func fires and no connection is attempted, though the
        // print below runs in both cases.
        if (Social.localUser.authenticated || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
		{
            loading_panel.SetActive(true);
			// PUN uses the string passed here as the game version, so clients connecting with a
			// different string are kept apart.
			PhotonNetwork.ConnectUsingSettings("v4.2");
        }
        else error_func.Invoke();
        print("attempt to connect");
    }
	public void multiplayerRefresh()
	{		
		loading_panel.SetActive(true);
		PhotonNetwork.GetRoomList();
		// Old slots are destroyed before new ones are built. Unity destroys them at the end of the
		// frame, not immediately.
		if (mp_slots.Length != 0)
			foreach (var el in mp_slots)		
				Destroy(el);
		List<GameObject> slots = new List<GameObject>();
		// GetRoomList returns the list Photon last pushed to the client, so a refresh shows the
		// latest received state rather than querying the server.
		foreach (var room in PhotonNetwork.GetRoomList())
        {
            GameObject el = Instantiate(multiplayer_slot, content_slot);
            el.name = room.Name;
            el.transform.Find("room_name").GetComponent<Text>().text = room.Name;
            el.transform.Find("room_play").GetComponent<Text>().text = room.PlayerCount.ToString() + "/" + room.MaxPlayers.ToString();
            el.transform.Find("room_map").GetComponent<Text>().text = (string)room.CustomProperties["map"];
            // After this rename the child is found by its map name instead of "room_map".
            el.transform.Find("room_map").name = (string)room.CustomProperties["map"];
            // The sprite is null for any map name that MPMap_sprite does not list.
            el.transform.Find("Image").GetComponent<Image>().sprite = MPMap_sprite((string)room.CustomProperties["map"]);
            slots.Add(el);
        }
        mp_slots = slots.ToArray();
        // Passes the fresh slots to mapsearch_h so its search works on the live objects instead of
        // destroyed ones.
        mapsearch_h.maps_panel = mp_slots;
        loading_panel.SetActive(false);		
	}


    public void multiplayerExit()
    {
        loading_panel.SetActive(false);
        PhotonNetwork.Disconnect();
    }
    public void GetRaceRooms()
    {
        foreach (var room in PhotonNetwork.GetRoomList())
        {
            print(room.Name);
        }
    }
	private void refreshPause()
	{
		multiplayerRefresh();
	}

   /// <summary>
   /// Looks the name up in a fixed table of indices into MPMap_sprites. For example, "bhop_cave"
   /// returns MPMap_sprites[6]. Unlisted names return null. Index 49 is read, so the array needs at
   /// least 50 entries or a listed map throws IndexOutOfRangeException.
   /// </summary>
   public Sprite MPMap_sprite(string map)
    {
        print(map);
        Sprite sp = null;
        switch (map)
        {
            case "bhop_aeonflux":
                sp = MPMap_sprites[1];
                break;
            case "bhop_avantura":
                sp = MPMap_sprites[2];
                break;
            case "bhop_blocks":
                sp = MPMap_sprites[3];
                break;
            case "bhop_cave":
                sp = MPMap_sprites[6];
                break;
            case "bhop_colorhop":
                sp = MPMap_sprites[7];
                break;
            case "bhop_continuous":
                sp = MPMap_sprites[8];
                break;
            case "bhop_csr":
                sp = MPMap_sprites[9];
                break;
            case "bhop_darkstars":
                sp = MPMap_sprites[10];
                break;
            case "bhop_desert":
                sp = MPMap_sprites[11];
                break;
            case "bhop_easyaztec":
                sp = MPMap_sprites[12];
                break;
            case "bhop_fabrit":
                sp = MPMap_sprites[13];
                break;
            case "bhop_flyblocks":
                sp = MPMap_sprites[15];
                break;
            case "bhop_gamebox":
                sp = MPMap_sprites[16];
                break;
            case "bhop_iceberg":
                sp = MPMap_sprites[17];
                break;
            case "bhop_india":
                sp = MPMap_sprites[18];
                break;
            case "bhop_terrainhop":
                sp = MPMap_sprites[26];
                break;
            case "bhop_turm":
                sp = MPMap_sprites[28];
                break;
            case "bhop_walls":
                sp = MPMap_sprites[29];
                break;
            case "bkz_bhopaztec":
                sp = MPMap_sprites[30];
                break;
            case "bkz_goldbhop":
                sp = MPMap_sprites[31];
                break;
            case "bkz_noob":
                sp = MPMap_sprites[33];
                break;
            case "bkz_volcanobhop":
                sp = MPMap_sprites[34];
                break;
            case "cg_coldbhop":
                sp = MPMap_sprites[35];
                break;
            case "clintmo_bhopriver":
                sp = MPMap_sprites[36];
                break;
            case "clintmo_bhoptoon":
                sp = MPMap_sprites[37];
                break;
            case "cnd_flasherhop":
                sp = MPMap_sprites[38];
                break;
            case "fu_plainhop":
                sp = MPMap_sprites[39];
                break;
            case "infrahealth_bhop":
                sp = MPMap_sprites[40];
                break;
            case "kzarg_longbhop":
                sp = MPMap_sprites[42];
                break;
            case "kzeed_prohop":
                sp = MPMap_sprites[44];
                break;
            case "kzm_fatalisbhop":
                sp = MPMap_sprites[45];
                break;
            case "mtd_mazebhop":
                sp = MPMap_sprites[46];
                break;
            case "py_bunnz":
                sp = MPMap_sprites[47];
                break;
            case "shtkz_bhoprun":
                sp = MPMap_sprites[48];
                break;
            case "tundra_bhop":
                sp = MPMap_sprites[49];
                break;
            case "bhkz_bronzebhop":
                sp = MPMap_sprites[0];
                break;
            case "bhop_bloody":
                sp = MPMap_sprites[4];
                break;
            case "bhop_brk":
                sp = MPMap_sprites[5];
                break;
            case "bhop_first":
                sp = MPMap_sprites[14];
                break;
            case "bhop_max":
                sp = MPMap_sprites[19];
                break;
            case "bhop_molwiz":
                sp = MPMap_sprites[20];
                break;
            case "bhop_pedreiro":
                sp = MPMap_sprites[21];
                break;
            case "bhop_platinum":
                sp = MPMap_sprites[22];
                break;
            case "bhop_poolday":
                sp = MPMap_sprites[23];
                break;
            case "bhop_sand":
                sp = MPMap_sprites[24];
                break;
            case "bhop_tatueugen":
                sp = MPMap_sprites[25];
                break;
            case "bhop_training":
                sp = MPMap_sprites[27];
                break;
            case "bkz_nightlife":
                sp = MPMap_sprites[32];
                break;
            case "jro_snowcrate":
                sp = MPMap_sprites[41];
                break;
            case "kzbr_cartoonbhop":
                sp = MPMap_sprites[43];
                break;
        }
        return sp;
    }

    void ConnectToServer()
    {
        PhotonNetwork.ConnectUsingSettings("v4.2");
    }
    /// <summary>
    /// Photon callback for a failed connect. It reports the error and hides the panel shown by
    /// multiplayerEnter.
    /// </summary>
    void OnFailedToConnectToPhoton()
    {
        error_func.Invoke();
        loading_panel.SetActive(false);
    }
    /// <summary>
    /// Photon callback: the connect started in multiplayerEnter has reached the lobby, so the
    /// loading panel is hidden.
    /// </summary>
    void OnJoinedLobby()
    {
        loading_panel.SetActive(false);
    }
    /// <summary>
    /// Photon callback raised when the room list changes. It runs three passes: plain map rooms,
    /// "_speed" rooms, then the race panel.
    /// </summary>
    private void OnReceivedRoomListUpdate()
    {
        if (!isSynced)
        {
            int t = 0;
            // Counts are indexed like map_names. A map with no matching room keeps 0 and gets an
            // empty label.
            int[] plcounts = new int[_mmanager.map_names.Length];
            int[] sorting = new int[_mmanager.map_names.Length];
            foreach (string map in _mmanager.map_names)
            {
                _mmanager.online_mp[t].text = "";
                foreach (var room in PhotonNetwork.GetRoomList())
                    if (room.Name == map)
                    {
                        plcounts[t] = room.PlayerCount;
                        _mmanager.online_mp[t].text = "Players: " + room.PlayerCount.ToString();
                    }
                // sorting starts as 0..n-1 and is reordered by RoomComparer, so each position ends
                // up holding a map index.
                sorting[t] = t;
                t++;
            }
            RoomComparer cmp = new RoomComparer(plcounts);
            System.Array.Sort(sorting, cmp);
            // online_mp must be exactly as long as map_names. A shorter array throws at the text
            // writes above, and a longer one throws when indexing sorting.
            for (int k = 0; k < _mmanager.online_mp.Length; k++)
            {
                // Converts the sorted position into a position within its group: 0–21 stay as they
                // are, 22–40 subtract 22, and 41 and up subtract 41. For example, k = 25 gives
                // sibling index 3. Each group's entries therefore restart at index 0.
                int id = k > 40 ? k - 41 : k > 21 ? k - 22 : k;
                _mmanager.online_mp[sorting[k]].transform.parent.SetSiblingIndex(id);
            }
            plcounts = new int[_mmanager.map_names.Length];
            sorting = new int[_mmanager.map_names.Length];
            t = 0;
            // Same pass for rooms named map + "_speed", written into online_mpsp with the same
            // group ordering.
            foreach (string map in _mmanager.map_names)
            {
                Text txt = _mmanager.online_mpsp[t];
                txt.text = "";
                foreach (var room in PhotonNetwork.GetRoomList())
                    if (room.Name == map + "_speed")
                    {
                        plcounts[t] = room.PlayerCount;
                        txt.text = "Players: " + room.PlayerCount.ToString();
                    }
                sorting[t] = t;
                t++;
            }
            RoomComparer cmp2 = new RoomComparer(plcounts);
            System.Array.Sort(sorting, cmp2);
            for (int k = 0; k < _mmanager.online_mpsp.Length; k++)
            {
                int id = k > 40 ? k - 41 : k > 21 ? k - 22 : k;
                _mmanager.online_mpsp[sorting[k]].transform.parent.SetSiblingIndex(id);
            }

            // The race list is rebuilt only while its panel is visible.
            if (race_panel.activeInHierarchy)
            {
                bool rt = true;
                int i = 1;
                // Child 0 is left alone. Children from 1 up are hidden and then reused in order,
                // with i tracking the next free one.
                for (int j = 1; j < race_panel.transform.childCount; j++)
                {
                    race_panel.transform.GetChild(j).gameObject.SetActive(false);
                }
                foreach (var room in PhotonNetwork.GetRoomList())
                {
                    // IsMatch with the pattern "test" matches any room name that contains "test"
                    // anywhere.
                    if (Regex.IsMatch(room.Name, "test"))
                    {
                        rt = false;
                        GameObject el = race_slot;
                        // An existing child is reused when one is available at i, otherwise a new
                        // slot is created. Slots are only ever added or hidden, never destroyed.
                        if (race_panel.transform.childCount <= i)
                        {
                            el = Instantiate(race_slot, race_panel.transform);
                        }
                        else
                        {
                            el = race_panel.transform.GetChild(i).gameObject;
                        }
                        el.SetActive(true);
                        string name = (string)room.CustomProperties["map"];
                        // The first "TitleConstraints" value is split on '&' into words. Each
                        // occurrence of a word in the name is replaced by asterisks of the same
                        // length, so "xabcx" with the word "abc" becomes "x***x".
                        string[] delimiters = EP.GetValueByKey("TitleConstraints", 0).Split('&');
                        el.transform.Find("mapinf").GetChild(0).GetComponent<Text>().text = room.Name.Replace("test_", "");
                        string constraints = room.Name.Replace("test_", "");
                        for (int it = 0; it < delimiters.Length; ++it)
                        {
                            if (constraints.IndexOf(delimiters[it]) >= 0)
                                constraints = constraints.Replace(delimiters[it], new string('*', delimiters[it].Length));
                        }
                        el.transform.Find("mapinf").GetChild(0).GetChild(0).GetComponent<Text>().text = constraints;
                        // The map property must contain a colon; without one, IndexOf returns -1
                        // and Substring throws. For "bhop_cave:info", the map shown is
                        // "bhop_cave".
                        el.transform.Find("roommap").GetComponent<Text>().text = name.Substring(0, name.IndexOf(":"));
                        el.transform.Find("image").GetComponent<Image>().sprite = MPMap_sprite(name.Substring(0, name.IndexOf(":")));
                        if (name.IndexOf("private") >= 0)
                        {
                            // For "bhop_cave:info private pw", the text between the colon and
                            // "private" is "info ". The password starts 8 characters after
                            // "private" begins, which skips the word plus one separator, giving
                            // "pw".
                            el.transform.Find("mapinf").GetChild(1).GetComponentInChildren<Text>().text = name.Substring(name.IndexOf(":") + 1, name.IndexOf("private") - name.IndexOf(":") - 1);
                            el.transform.Find("password").gameObject.SetActive(true);
                            el.transform.Find("password").GetComponentInChildren<Text>().text = name.Substring(name.IndexOf("private") + 8);
                        }
                        else
                        {
                            // Public rooms show everything after the first colon and hide the
                            // password field.
                            el.transform.Find("mapinf").GetChild(1).GetComponentInChildren<Text>().text = name.Substring(name.IndexOf(":") + 1);
                            el.transform.Find("password").gameObject.SetActive(false);
                        }
                        el.transform.Find("playercount").GetComponent<Text>().text = "Players: " + room.PlayerCount;
                        i++;
                    }
                }
                // The "no rooms" notice shows only when no room name matched "test".
                race_notrooms.SetActive(rt);
            }
        }
    }
	
    /// <summary>
    /// Orders map indices by group first (0–21, then 22–40, then 41 and up), then by higher player
    /// count, then by smaller index. For example, with plcounts[3] = 5 and plcounts[7] = 2, index 3
    /// comes before 7. Index 22 always follows 21, whatever their counts.
    /// </summary>
    private class RoomComparer : IComparer
    {
        public int[] plcounts;
        public RoomComparer(int[] plc)
        {
            plcounts = plc;
        }
        int IComparer.Compare(System.Object a, System.Object b)
        {
            int va = (int)a;
            int vb = (int)b;
            // These branches return early only when a and b fall in different groups. Indices in
            // the same group fall through to the count and index comparison.
            if (va > 40)
            {
                if (vb < 41) return 1;
            }
            else if (va > 21)
            {
                if (vb < 22) return 1;
                else if (vb > 40) return -1;
            }
            else
            {
                if (vb > 21) return -1;
            }

            if (plcounts[va] > plcounts[vb])
                return -1;
            if (plcounts[va] < plcounts[vb])
                return 1;
            if (va > vb)
                return 1;
            if (va < vb)
                return -1;
            return 0;
        }
    }
}
