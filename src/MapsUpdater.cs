/*
 * Caches map asset bundles by name. An instance with an empty local_loadname is the cache: LoadMap
 * passes a cached bundle to owner through OnObjLoaded, or queues a load with LoadBundle. An
 * instance with a name set instead instantiates that bundle's same-named asset from the cache on
 * the ChatNewGui object.
 */
using System;
using UnityEngine;

public class MapsUpdater : MonoBehaviour
{
	public string local_loadname;
    public string[] maps_names;
	public AssetBundle[] loaded_objs;
	private LoadBundle LB;
	private MapsUpdater MU;

	private void Start()
    {
		if(local_loadname.Length == 0) {
			LB = FindObjectOfType<LoadBundle>();
		} else {
			MU = FindObjectOfType<ChatNewGui>().GetComponent<MapsUpdater>();
			AssetBundle abundle = MU.loaded_objs[Array.IndexOf(MU.maps_names, local_loadname)];
			Instantiate(abundle.LoadAsset(abundle.name));
		}
    }

    private void OnObjLoaded(AssetBundle obj)
    {
		if(local_loadname.Length == 0) {
			// Bundles report bare names, so "maps/" is prefixed to find the matching maps_names
			// entry.
			loaded_objs[Array.IndexOf(maps_names, "maps/" + obj.name)] = obj;
		}
    }

	public void LoadMap(string lname, Component owner) {
		if(loaded_objs[Array.IndexOf(maps_names, lname)] == null) {
			LB.AddToQueue(lname, new Component[] { this, owner });
		} else {
			owner.SendMessage("OnObjLoaded", loaded_objs[Array.IndexOf(maps_names, lname)]);
		}
	}
    private void Update()
    {
        
    }
}
