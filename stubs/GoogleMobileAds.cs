// Stand-in for AdMob (GoogleMobileAds.Api): an ad service is not rebuilt; an interstitial loads
// at once and Show prints.
using UnityEngine;

namespace GoogleMobileAds {
    /// <summary>Keeps the namespace that the scripts import; nothing of it is called.</summary>
    class MobileAds { }
}

namespace GoogleMobileAds.Api {
    public class AdRequest {
        public class Builder {
            public AdRequest Build() { return new AdRequest(); }
        }
    }
    public class InterstitialAd {
        readonly string adUnitId;
        bool loaded;
        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) { loaded = true; }
        public bool IsLoaded() { return loaded; }
        public void Show() { Debug.Log("interstitial ad " + adUnitId); loaded = false; }
    }
}
