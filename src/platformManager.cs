/*
 * Fills four labels at start with fixed English text about Google Play Game Services, what it is
 * needed for and the messages shown when it is off.
 */
using UnityEngine;
using UnityEngine.UI;

public class platformManager : MonoBehaviour {

	public Text using_text;
	public Text descr_text;
	public Text error1_text;
	public Text error2_text;

	public void Start () {
		using_text.text = "Use Google Play Game Services";
		descr_text.text = "Google Play Game Services is required for Leaderboards, Achievements and Multiplayer.";
		error1_text.text = "You are not connected to Google Play Game Services.";
		error2_text.text = "You need to enable \"Use Google Play Game Services\" in Settings.";
	}

}
