/*
 * Downloads named asset bundles one at a time and hands each one to the components that asked for
 * it. AddToQueue keeps names in loading_queue and their owners in queue_owners at the same index.
 * Whenever no download is running, Update starts one for the head entry. The coroutine delivers
 * the bundle and then drops the head from both lists.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class LoadBundle : MonoBehaviour
{
    bool isloading = false;
    string platform = "editor";

    void Start()
    {
        platform = "android";
    }
    List<string> loading_queue = new List<string>();
    List<List<Component>> queue_owners = new List<List<Component>>();

    public void AddToQueue(string objname, Component[] owners)
    {
        // A name that is already queued only gains the extra owners, so each bundle is fetched
        // once. If that name is the one downloading now, the new owners are notified too.
        if (loading_queue.IndexOf(objname) < 0)
        {
            loading_queue.Add(objname);
            List<Component> new_comps = new List<Component>();
            new_comps.AddRange(owners);
            queue_owners.Add(new_comps);
        }
        else
            queue_owners[loading_queue.IndexOf(objname)].AddRange(owners);
    }

    IEnumerator GetAssetBundle(string lname)
    {
        // The platform and the name are joined with no separator, e.g. "android" + "map1" gives a
        // path ending in androidmap1.
        string url ="https://bundles.storage.example/" + platform + lname;
        while (!Caching.ready)
            yield return null;
        WWW download = WWW.LoadFromCacheOrDownload(url, int.MaxValue);
        yield return download;
        AssetBundle new_obj = download.assetBundle;
        download.Dispose();
        // A failed download is sent to nobody; the map can be asked for again.
        if (new_obj != null)
            for (int a = 0; a < queue_owners[0].Count; a++)
                queue_owners[0][a].SendMessage("OnObjLoaded", new_obj);
        loading_queue.RemoveAt(0);
        queue_owners.RemoveAt(0);
        isloading = false;
    }
	void Update()
	{
        if (!isloading && loading_queue.Count > 0)
        {
            StartCoroutine(GetAssetBundle(loading_queue[0]));
            isloading = true;
        }
	}
}
