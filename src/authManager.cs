/*
 * Boot step that sets the frame rate and windowing, activates Google Play Games, shows a random
 * loading phrase and, unless the saved useGPGS flag is off, signs the user in and stores the
 * nickname in Globals on success. Whatever the sign-in outcome, a two-second coroutine then loads
 * the menu scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class authManager : MonoBehaviour {
	private bool haveAuth;

    public string[] phrases;
    public Text _phrase;

    void Awake() {
		Application.targetFrameRate = 60;
        Screen.fullScreen = false;

        Application.runInBackground = true;

		PlayGamesPlatform.Activate();
	}

    void Start() {
        // Integer Range excludes its upper bound, so any index from 0 to phrases.Length-1 can be
        // picked.
        _phrase.text = phrases[UnityEngine.Random.Range(0, phrases.Length)];
        // The flag defaults to 1, so a first launch always attempts sign-in.
        if(!PlayerPrefs.HasKey("useGPGS")) {
			PlayerPrefs.SetInt("useGPGS", 1);
        }

        if(Application.internetReachability == NetworkReachability.NotReachable) {
            Globals.haveInternet = false;
        } else {
            Globals.haveInternet = true;
        }

		if(PlayerPrefs.GetInt("useGPGS") == 1) {
			Social.localUser.Authenticate((bool success) => {
				if(success) {
					haveAuth = true;

					Globals.nickname = Social.localUser.userName;
					StartCoroutine(waitforStart());
				} else {
					haveAuth = false;

					StartCoroutine(waitforStart());
				}
			});
		} else {
			haveAuth = false;

			StartCoroutine(waitforStart());
		}
    }

	IEnumerator waitforStart() {
		yield return new WaitForSeconds(2f);
		gameStart();
	}

	void gameStart() {
		SceneManager.LoadScene("menu");
    }
}
