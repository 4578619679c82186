/*
 * Binds a UI button to the camera's rotation. While the button is held, the left or right action
 * calls CameraControl's rotate method every frame. Releasing it hides the rotation marker. A click
 * on a Reset button starts the animated return to zero.
 */
using UnityEngine;


public class CameraRotationControl : MonoBehaviour {

	public enum Action { Reset, RotateLeft, RotateRight }
	public Action TriggerAction;
	
	private bool _buttonActive;



	public void OnButtonDown() {
		_buttonActive = true;
	}



	public void OnButtonUp() {
		_buttonActive = false;
		CameraControl.Instance.EndRotation();
	}



	public void OnButtonClick() {
		switch (TriggerAction) {
			case Action.Reset:
				CameraControl.Instance.ResetRotation();
				break;
		}
	}



	/// <summary>
	/// Called once per frame, so the rotation rate comes from CameraControl's per-second speed.
	/// </summary>
	public void Update() {
		if(!_buttonActive) {
			return;
		}

		switch(TriggerAction) {
			case Action.RotateLeft:
				CameraControl.Instance.RotateLeft();
				break;
			case Action.RotateRight:
				CameraControl.Instance.RotateRight();
				break;
			default:
				break;
		}
	}
}
