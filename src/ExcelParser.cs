/*
 * Loads a table of named configuration values, either downloaded from a URL or restored from
 * PlayerPrefs, and serves them through GetValueByKey. A successful download rewrites the cache:
 * each key's values are stored under its CK_-prefixed name, and the colon-joined list of those
 * names goes under ConfigKeysCount, which Start reads back on later runs. readstate turns true
 * once values are loaded or written. Separately, Update keeps re-requesting a web page to record
 * its Date header, which GetServTime returns.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
public class ExcelParser : MonoBehaviour
{
	[System.Serializable]
	public class configvals{
		public string keyname;
		public List<string> values = new List<string>();
		public configvals(string kname, List<string> vals){
			keyname = kname;
			values = vals;
		}
	}
	private string netTime;
	public bool readstate = false, timestate = false;
	public List <configvals> configkeys = new List<configvals>();
	string url = "https://configstore.example/configurations/configs.bcf";
	public bool mapparser = true;

	IEnumerator GetInternetTime() {
		UnityWebRequest myHttpWebRequest = UnityWebRequest.Get ("http://www.microsoft.com");
		yield return myHttpWebRequest.Send();
		netTime = myHttpWebRequest.GetResponseHeader ("date");
		myHttpWebRequest.Dispose ();
		// Clearing the flag lets Update start the next request on the following frame, so requests
		// run back to back.
		timestate = false;
	}

	IEnumerator loadconfigs(string url) {
		WWW www = new WWW (url);
		yield return www;
		// A failed download keeps the configs and the cache as they are.
		if (www.error != null)
			yield break;
		// The first line lists column names separated by colons. Each later non-empty line without
		// // adds one value per column. After a line containing //parametrs, each line is its own
		// key followed by its values.
		string[] readedval = www.text.Split ('\n');
		bool paramsque = false;
		string finalkeys = string.Empty;
		configkeys = new List<configvals> ();
		for (int i = 0; i < readedval.Length; i++) {
			if (i == 0) {
				for (int y = 0; y < readedval [i].Split (':').Length; y++) {
					configkeys.Add (new configvals (readedval [i].Split (':') [y], new List<string> ()));
					finalkeys = finalkeys + 
					"CK_" +
						readedval [i].Split (':') [y] + ":";
				}
			}

			if (paramsque && readedval [i].Length > 0) {
				configkeys.Add (new configvals (readedval [i].Split (':') [0], new List<string> ()));
				finalkeys = finalkeys +
					"CK_" +
				readedval [i].Split (':') [0] + ":";
				// Example: the line speed:1:2 adds the key speed with the values 1 and 2.
				configkeys [configkeys.Count - 1].values.AddRange (readedval [i].Replace (readedval [i].Split (':') [0] + ":", string.Empty).Split (':'));
			} else {
				if(readedval[i].IndexOf("//parametrs") >= 0){
					paramsque = true;
				}else if (!string.IsNullOrEmpty (readedval [i]) && i!=0 && readedval[i].IndexOf("//")<0) {
					for (int y = 0; y < readedval [i].Split (':').Length; y++) {
						// Each field goes to the column at the same position in the header.
						configkeys [y].values.Add (readedval [i].Split (':') [y]);
					}
				}
			}
		}
		// Drops the trailing colon; the key list and configkeys were built in the same order, so
		// index i matches below.
		PlayerPrefs.SetString ("ConfigKeysCount", finalkeys.Substring(0, finalkeys.Length-1));
		for (int i = 0; i < finalkeys.Substring (0, finalkeys.Length - 1).Split (':').Length; i++) {
			PlayerPrefs.SetString(finalkeys.Substring(0, finalkeys.Length-1).Split (':') [i], 
				string.Join(":", configkeys[i].values.ToArray()));
		}
		readstate = true;
	}

	void Start () {
		if (!mapparser && Globals.haveInternet) {
			StartCoroutine (loadconfigs (url));
		} else {
			if (PlayerPrefs.HasKey ("ConfigKeysCount")) {
				string[] readkeys = PlayerPrefs.GetString ("ConfigKeysCount").Split(':');
				// An empty stored list means nothing was cached, so the inspector defaults are
				// written to the cache instead.
				if (readkeys [0].Length > 0) {
					for (int i = 0; i < readkeys.Length; i++) {
						configkeys.Add (new configvals (readkeys [i].Replace ("CK_", string.Empty), new List<string> (PlayerPrefs.GetString (readkeys [i]).Split (':'))));
					}
				} else {
					string torec = string.Empty;
					for (int i = 0; i < configkeys.Count; i++) {
						string currkey = "CK_" + configkeys [i].keyname;
						torec = torec + currkey + ":";
						PlayerPrefs.SetString (currkey, string.Join (":", configkeys [i].values.ToArray ()));
					}
					torec = torec.Substring (0, torec.Length - 1);
					PlayerPrefs.SetString ("ConfigKeysCount", torec);
					readstate = true;
				}
			} else {
				// With mapparser set and no cache, nothing is loaded and readstate stays false.
				if (!mapparser) {
					string torec = string.Empty;
					for (int i = 0; i < configkeys.Count; i++) {
						string currkey = "CK_" + configkeys [i].keyname;
						torec = torec + currkey + ":";
						PlayerPrefs.SetString (currkey, string.Join (":", configkeys [i].values.ToArray ()));
					}
					torec = torec.Substring (0, torec.Length - 1);
					PlayerPrefs.SetString ("ConfigKeysCount", torec);
					readstate = true;
				}
			}
		}
	}

	void Update(){ 
		connectlosttimer = connectlosttimer + Time.deltaTime;
		// Besides restarting after each finished request, a new request starts every 3 seconds
		// even if one is still in flight.
		if (!timestate || connectlosttimer > 3) {
			StartCoroutine (GetInternetTime ());
			timestate = true;
			connectlosttimer = 0;
		}
	}

	/// <summary>
	/// Returns the value at valnum for the first matching key. An out-of-range index falls back to
	/// the last value, so index 5 on the values a and b gives b. A missing key gives an empty
	/// string.
	/// </summary>
	public string GetValueByKey(string keyname, int valnum){
		string result = string.Empty;
		for (int i = 0; i < configkeys.Count; i++) {
			if (configkeys [i].keyname == keyname) {
				if (valnum < configkeys [i].values.Count && valnum >= 0) {
					result = configkeys [i].values [valnum];
				} else {
					result = configkeys [i].values [configkeys [i].values.Count - 1];
					print ("configs valnum is out of range");
				}
				break;
			}
		}
		return result;
	}
	private float connectlosttimer = 0;
	/// <summary>
	/// Returns the raw HTTP Date header text, or "error" before any response has arrived.
	/// </summary>
	public string GetServTime(){
		if (netTime != null) {
			return netTime;
		} else {
			return "error";
		}
	}
}
