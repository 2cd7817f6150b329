/*
 * Loads a Google Mobile Ads interstitial for the locally owned Photon object and shows it at game
 * over, then loads the next one; both steps are skipped while Globals.noAds is set.
 */
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using UnityEngine.SceneManagement;

public class AdMobManager : Photon.MonoBehaviour {
	InterstitialAd interstitial;
	string adUnitId = string.Empty;

	void Start() {
		adUnitId = "YOUR_AD_UNIT_ID";

		if(photonView.isMine) {
			RequestInterstitial();
		}
	}

	public void RequestInterstitial() {
		if(photonView.isMine && !Globals.noAds) {
			interstitial = new InterstitialAd(adUnitId);
			AdRequest request = new AdRequest.Builder().Build();
			// Load the interstitial with the request.
			interstitial.LoadAd(request);
		}
	}

    public void GameOver() {
		if(photonView.isMine && !Globals.noAds) {
			if (interstitial.IsLoaded()) {
				interstitial.Show();
			}
			// An interstitial is shown at most once, so a fresh one is requested for the next game
			// over.
			RequestInterstitial();
		}
    }
}
