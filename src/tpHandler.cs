/*
 * Holds a single destination point as a public Transform.
 */
using UnityEngine;

public class tpHandler : MonoBehaviour {
	
	public Transform dest_point;
	
}
