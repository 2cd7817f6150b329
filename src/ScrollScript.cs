/*
 * Slides this object sideways at the case's scroll speed while cs.openCase is set.
 */
using UnityEngine;

public class ScrollScript : MonoBehaviour {

	public CaseScript cs;

	void Update () {
		if (cs.openCase) {
			gameObject.transform.Translate (new Vector2 (cs.scrollSpeed, 0f) * Time.deltaTime);
		}
	}
}
