/*
 * Every late update, copies the parent camera's field of view onto this camera.
 */
using UnityEngine;



public class CameraClone : MonoBehaviour {
	void LateUpdate() {
		GetComponent<Camera>().fieldOfView = (transform.parent.GetComponent<Camera>().fieldOfView);
	}
}
