/*
 * Keeps the camera at a fixed (7, 10, -7) offset from this object, set in LateUpdate after
 * movement.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {

	public GameObject followCamera;

	private Vector3 tvec;

	void Start () {
		tvec = new Vector3 (7, 10, -7);
	}

	void LateUpdate () {
		followCamera.transform.position = this.gameObject.transform.position + tvec;
	}
}
