/*
 * Eases the object's rotation and uniform scale toward targets each frame. A horizontal bubble
 * lies flat, with its forward axis turned to point up. Any other bubble copies the main camera's
 * rotation. Scale grows with distance from the camera unless a fixed scale is chosen. Open and
 * Close only set the Animator's "open" flag, and Awake snaps horizontal bubbles straight to their
 * targets.
 */
using UnityEngine;



public class Bubble : MonoBehaviour {

	private bool _open;
	public bool _isHorizontal;
	private const float SMOOTHING_SPEED = 10f;
	private const float SCALE_PER_DISTANCE_UNIT = 0.0008f;
	private const float FIX_SCALE = 0.01f;

	private float _targetScale;
	private Quaternion _targetRotation;
	public bool _fixScale;
	public float _scalefactor = 1f;



	/// <summary>
	/// Initialize rotation
	/// </summary>
	private void Awake() {
		if (_isHorizontal) {
			transform.rotation = ComputeTargetRotation();
			transform.localScale = Vector3.one * ComputeTargetScale();
		}
	}



	public void Open() {
		GetComponent<Animator>().SetBool("open", true);
		_open = true;
	}



	public void Close() {
		GetComponent<Animator>().SetBool("open", false);
		_open = false;
	}



	private void Update() {
		_targetRotation = ComputeTargetRotation();
		// The blend factor is 10 times deltaTime, so at 60 fps about a sixth of the remaining gap
		// closes each frame. When a frame is longer than 0.1 s, the factor clamps to 1 and the
		// rotation snaps.
		transform.rotation = Quaternion.Lerp(transform.rotation, _targetRotation, SMOOTHING_SPEED * Time.deltaTime);

		_targetScale = ComputeTargetScale();
		// Only the x scale is read, because scale is always written uniformly.
		float newScale = Mathf.Lerp(transform.localScale.x, _targetScale, SMOOTHING_SPEED * Time.deltaTime);
		transform.localScale = Vector3.one * newScale;
	}



	private Quaternion ComputeTargetRotation() {
		return _isHorizontal ? Quaternion.FromToRotation(Vector3.forward, Vector3.up)
							 : Camera.main.transform.rotation;
	}

	/// <summary>
	/// For example, a bubble 50 units from the camera with a factor of 1 gets 0.0008 × 50 = 0.04.
	/// With a fixed scale it gets 0.01.
	/// </summary>
	private float ComputeTargetScale() {
		return _scalefactor * (_fixScale ? FIX_SCALE
										 : SCALE_PER_DISTANCE_UNIT * 
										(transform.position - Camera.main.transform.position).magnitude);
	}
}
