/*
 * Restricts autorotation to the two landscape orientations, then hands over straight away to the
 * auth scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class chatOn : MonoBehaviour {
    void Start() {
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.orientation = ScreenOrientation.AutoRotation;

        SceneManager.LoadScene("auth");
    }
}
