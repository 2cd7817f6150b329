/*
 * Serializable group of five sprite arrays, editable as a nested Inspector field.
 */
using UnityEngine;

[System.Serializable]
public class WSprites {
	
	public Sprite[] pointsW;
	public Sprite[] blueW;
	public Sprite[] purpleW;
	public Sprite[] pinkW;
	public Sprite[] redW;
	
}
