/*
 * Orbits the locally owned camera around a target, turned by one-finger drags and kept between
 * fixed pitch limits. FStart runs after a one-second delay and seeds yaw and pitch from the
 * current rotation. Update then places the camera distance units behind the target along that
 * rotation.
 */
using UnityEngine;

public class SpectatorCamera : Photon.MonoBehaviour {
	public Transform target;
 	public float distance = 1.5f;
 	
	public int cameraSpeed = 5;
	public float xSpeed = 175.0f;
 	public float ySpeed = 75.0f;
 	public int yMinLimit = 10;
 	public int yMaxLimit = 80;
 	public float minDistance = .5f;
 	public float maxDistance = 1.5f;
 	public float pinchSpeed;
	
 	private float lastDist;
 	private float curDist;
 	private float x = 0f;
 	private float y = 0f;
 	
	private Touch touch;

	void Start () {
		if (photonView.isMine) 
			Invoke ("FStart", 1f);
	}

	void FStart () {
		if (photonView.isMine) {
			Vector3 angles =  transform.eulerAngles;
			x = angles.y;
			y = angles.x;
		}
	}

	void Update () {
		if (photonView.isMine && target) {
			distance = Mathf.Clamp(distance, minDistance, maxDistance);

			if (Input.touchCount == 1) {
				if (Input.GetTouch(0).phase == TouchPhase.Moved) { 
					touch = Input.GetTouch(0);
					// Drag deltas become degrees: a 10-pixel horizontal move adds 10 × 175 × 0.02
					// = 35 degrees of yaw.
					x += touch.deltaPosition.x * xSpeed * 0.02f;
					y -= touch.deltaPosition.y * ySpeed * 0.02f;
				}
			}

			y = ClampAngle(y, yMinLimit, yMaxLimit);
		
			Quaternion rotation = Quaternion.Euler(y, x, 0);
		
			Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance);
			Vector3 position = rotation * negDistance + target.position;
		
			// Position eases toward the orbit point by a fraction of cameraSpeed × deltaTime per
			// frame, while rotation snaps at once.
			transform.position = Vector3.Lerp(transform.position, position, cameraSpeed * Time.deltaTime);
			transform.rotation = rotation;

		}
	}
  
	/// <summary>
	/// Wraps the angle by a single turn at most, then clamps it to the given range.
	/// </summary>
	static float ClampAngle (float angle, float min, float max) {
	  	if (angle < -360)
			angle += 360;
	  	if (angle > 360)
			angle -= 360;
	  	return Mathf.Clamp(angle, min, max);
	}
}
