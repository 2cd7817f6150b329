/*
 * Quits the app at startup if Unity reports a non-genuine build, or whenever DetectSmth is called.
 */
using UnityEngine;

public class ACManager : MonoBehaviour {

    private void Start() {
        if(!Application.genuine) {
            Application.Quit();
        }
    }

    public void DetectSmth() {
        Application.Quit();
    }
}
