/*
 * Lifts the local player inside this trigger by setting its gravity to -1, and on exit restores
 * 15, or 12 in speedruns.
 */
using UnityEngine;

public class liftTrigger : Photon.MonoBehaviour
{
	public BHopController player;
	void Start () {
		// The player is looked up once, after 10 seconds; until then the triggers do nothing.
		Invoke ("searchForLift", 10F);
	}
		void searchForLift() {
			if(GameObject.Find("playa_local")) {
				player = GameObject.Find("playa_local").GetComponent(typeof(BHopController)) as BHopController;
			}
		}
    void OnTriggerEnter (Collider pl) {
        if (player && pl.gameObject.GetComponent<BHopController>() && pl.gameObject.GetComponent<BHopController>().photonView.isMine) {
			player.gravity = -1F;
        }
    }
    void OnTriggerExit (Collider pl) {
		if (player && pl.gameObject.GetComponent<BHopController>() && pl.gameObject.GetComponent<BHopController>().photonView.isMine) {
            if(!Globals.isSpeedrun)
				player.gravity = 15F;
			if(Globals.isSpeedrun)
				player.gravity = 12F;
        }
    }
}
