/*
 * Shows an approximate frame rate, refreshed once a second, and swaps the parent Image's sprite on
 * start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class fpsView : MonoBehaviour {
    public Text fpsText;
    public Sprite pauseChanged;
    private int framesps;

    void Start() {
        StartCoroutine("fpsUpdate");
		transform.parent.GetComponent<Image>().sprite = pauseChanged;
	}

    void Update() {
        // Rate from the last frame only: a 0.02 second frame gives 50.
        framesps = (int)(1f / Time.deltaTime);
    }

    IEnumerator fpsUpdate() {
        fpsText.text = framesps.ToString();
        yield return new WaitForSeconds(1f);
        // Starts a new run of itself each second, so the label keeps updating for as long as the
        // object is active.
        StartCoroutine("fpsUpdate");
    }
}
