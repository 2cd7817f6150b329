using UnityEngine;

public class spectatorConnect : MonoBehaviour {
	
	private multiplayerManager mp_Manager;

	public GameObject map_name;

	void Start () {
		mp_Manager = GameObject.Find ("multiplayerManager").GetComponent (typeof(multiplayerManager)) as multiplayerManager;
	}

	/// <summary>
	/// Stores this object's name as the room and map_name's object name as the map to spectate, in
	/// Globals.
	/// </summary>
	public void setTargetConnect () {
		Globals.MP_SpectatorViewRoom = gameObject.name;
		Globals.MP_SpectatorViewMap = map_name.name;
	}
}
