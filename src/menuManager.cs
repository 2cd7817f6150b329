using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The menu scene: loads the saved BP and cases, seeds the first run's inventory, keeps the
/// settings, shows the map group of the chosen difficulty with each map's best times, and starts
/// a level. Maps are build scenes 3 to 52, in the order of map_names.
/// </summary>
public class menuManager : MonoBehaviour {

	public string[] map_names;
	public Text[] online_mp;
	public Text[] online_mpsp;
	public Text[] records;
	public Text[] records_speed;
	public GameObject[] map_groups;
	public invManager inv_manager;
	public multiplayerManager multiplayer;
	public InputField race_pass;

	public Toggle chat_toggle;
	public Toggle autoR_toggle;
	public Toggle sound_toggle;
	public Toggle gpgs_toggle;
	public Toggle joystick_toggle;

	private bool settingsRead;
	private int shownDifficulty = -1;
	private int loadingScene;

	void Awake() {
		Globals.Start();
		// invManager reads one entry per slot; slot 0 holds the default item.
		if(!PlayerPrefs.HasKey("knives_slotsID")) {
			int[] knives = new int[inv_manager.knives_slots.Length];
			knives[0] = 1;
			PlayerPrefsX.SetIntArray("knives_slotsID", knives);
			PlayerPrefs.SetInt("invKnives_count", 1);
		}
		if(!PlayerPrefs.HasKey("gloves_slotsID")) {
			int[] gloves = new int[inv_manager.gloves_slots.Length];
			gloves[0] = 1;
			PlayerPrefsX.SetIntArray("gloves_slotsID", gloves);
			PlayerPrefs.SetInt("invGloves_count", 1);
		}
		PlayerPrefs.Save();
	}

	void Start() {
		chat_toggle.isOn = PlayerPrefs.GetInt("enableChat") == 1;
		autoR_toggle.isOn = PlayerPrefs.GetInt("enableAutoR") == 1;
		sound_toggle.isOn = PlayerPrefs.GetInt("enableSoundSp1") == 1;
		gpgs_toggle.isOn = PlayerPrefs.GetInt("useGPGS") == 1;
		joystick_toggle.isOn = PlayerPrefs.GetInt("useJoystick") == 1;
		settingsRead = true;
		UpdateStatRecords();
	}

	void Update() {
		if(shownDifficulty != Globals.difficulty) {
			shownDifficulty = Globals.difficulty;
			for(int i = 0; i < map_groups.Length; i++)
				map_groups[i].SetActive(i % 3 == Globals.difficulty);
		}
	}

	/// <summary>The settings' toggles call this on every change.</summary>
	public void saveSettings() {
		if(!settingsRead)
			return;
		PlayerPrefs.SetInt("enableChat", chat_toggle.isOn ? 1 : 0);
		PlayerPrefs.SetInt("enableAutoR", autoR_toggle.isOn ? 1 : 0);
		PlayerPrefs.SetInt("enableSoundSp1", sound_toggle.isOn ? 1 : 0);
		PlayerPrefs.SetInt("useGPGS", gpgs_toggle.isOn ? 1 : 0);
		PlayerPrefs.SetInt("useJoystick", joystick_toggle.isOn ? 1 : 0);
		PlayerPrefs.Save();
		Globals.AutoR = autoR_toggle.isOn;
	}

	public void UpdateStatRecords() {
		for(int i = 0; i < map_names.Length; i++) {
			records[i].text = Record(map_names[i]);
			records_speed[i].text = Record(map_names[i] + "_speed");
		}
	}

	string Record(string key) {
		return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetFloat(key).ToString("F3") : "-";
	}

	/// <summary>
	/// A map of the list; in a race mode it makes a new race on it, named "test_" and the race
	/// window's title, private when a password is typed.
	/// </summary>
	public void playMap(int index) {
		if(Globals.isRace)
			setRace("test_" + multiplayer.race_joinwinname.text, map_names[index], race_pass.text);
		loadLevel(index);
	}

	/// <summary>A race of the lobby's list: its room, map and password, and its scene.</summary>
	public void joinRace(GameObject slot) {
		Transform info = slot.transform.Find("mapinf");
		Transform pass = slot.transform.Find("password");
		setRace("test_" + info.GetChild(0).GetComponent<Text>().text, info.GetChild(1).GetComponentInChildren<Text>().text,
			pass.gameObject.activeSelf ? pass.GetComponentInChildren<Text>().text : string.Empty);
		loadLevel(Array.IndexOf(map_names, slot.transform.Find("roommap").GetComponent<Text>().text));
	}

	void setRace(string room, string map, string pass) {
		Globals.raceRoomName = room;
		Globals.raceMap = map;
		Globals.racePass = pass;
	}

	/// <summary>
	/// After spectatorConnect.setTargetConnect: that room's map, as its viewer. The map is the part
	/// of the room's "map" before the first ':'; a "test_" room is a race, "scene:raceMap" with
	/// "private:" and its password after it.
	/// </summary>
	public void watchRoom() {
		string[] map = Globals.MP_SpectatorViewMap.Split(new[] {':'}, 2);
		Globals.isRace = Globals.MP_SpectatorViewRoom.StartsWith("test_");
		if(Globals.isRace) {
			int priv = map[1].IndexOf("private:");
			setRace(Globals.MP_SpectatorViewRoom, (priv < 0) ? map[1] : map[1].Substring(0, priv), (priv < 0) ? string.Empty : map[1].Substring(priv + 8));
		}
		Globals.isOffline = false;
		Globals.isMP_SpectatorHost = false;
		Globals.isMP_SpectatorView = true;
		Globals.isSpeedrun = Globals.MP_SpectatorViewRoom.EndsWith("_speed");
		loadLevel(Array.IndexOf(map_names, map[0]));
	}

	/// <summary>
	/// Loads map number index; a map that the loading MapsUpdater lists is fetched first and loads
	/// when its bundle is there (OnObjLoaded).
	/// </summary>
	void loadLevel(int index) {
		loadingScene = index + 3;
		ChatNewGui chat = FindObjectOfType<ChatNewGui>();
		MapsUpdater mu = (chat != null) ? chat.GetComponent<MapsUpdater>() : null;
		if(mu != null && Array.IndexOf(mu.maps_names, "maps/" + map_names[index]) >= 0)
			mu.LoadMap("maps/" + map_names[index], this);
		else
			SceneManager.LoadScene(loadingScene);
	}

	void OnObjLoaded(AssetBundle obj) {
		SceneManager.LoadScene(loadingScene);
	}
}
