/*
 * Drives the game camera through three parts. A pivot is translated over the ground, a vertical
 * pivot holds pitch and yaw, and the camera's local z acts as the zoom. Each Update first runs any
 * pending auto-scroll of this object, which takes over the whole frame. It then advances a timed
 * rotation reset and finally handles input through a small state machine: default, scrolling with
 * the right mouse button, or an automatic transition. Pitch is recomputed from the zoom after
 * every zoom or rotation change. Pivot position and zoom go to static fields on destroy and are
 * restored in Start, so the view survives a scene reload.
 */
using UnityEngine;
using SwissArmyKnife;


public class CameraControl : Singleton<CameraControl>
{
	/// <summary>
	/// Static so the values outlive this instance. A null position means nothing has been saved
	/// yet.
	/// </summary>
	static float _zoomInPreviousFrame = 0;
	static Vector3? _positionInPreviousScene;

	public Camera _camera;
	public GameObject _cameraPivot;
	public GameObject _verticalCameraPivot;
	public GameObject _scrollArrow;
	public GameObject _rotationArrow;
	public AnimationCurve _animCurve;

	private Vector3? _autoScrollTarget;
	private float _time;

	/// <summary>
	/// Zoom is the camera's local z, kept between -15 (farthest) and -1 (nearest).
	/// </summary>
	private float MAX_ZOOM = -1f;
	private float MIN_ZOOM = -15f;
	private float HEIGHT_FAR;
	private float PIVOT_SCROLL_LIMIT_X = 7f;
	private float PIVOT_SCROLL_LIMIT_Z = 4f;
	private float ANGLE_NEAR = 14f;
	private float ANGLE_FAR = 40f;
	private float HEIGHT_NEAR = 0.25f;
	private float ZOOM_SPEED = 4f;
	private float ROTATION_SPEED = 45f;
	
	public float _touchRadius = 0.075f;
	private const float AUTOSCROLL_SPEED = 10f;

	private float _currentRotation;
	private float _lastRotation;
	private float _targetRotation;
	/// <summary>
	/// A negative value means no reset animation is running.
	/// </summary>
	private float _rotationTransitionTime = -1f;
	private float ANIM_DURATION = 0.5f;

	private InputStatus _inputStatus;
	private Vector3 _lastDragPosition;

	private Plane _scrollPlane;

	private Vector3 _posBeforeAnim;
	private Vector3 _posAfterAnim;


	/// <summary>
	/// Initialization
	/// </summary>
	void Start() {
		if(_positionInPreviousScene != null) {
			Debug.Log("Restore camera");
			_cameraPivot.transform.position = _positionInPreviousScene.Value;
			// Zoom is saved as a positive distance, so it is negated again here.
			_camera.transform.localPosition = -Vector3.forward * _zoomInPreviousFrame;
		}
		
		_scrollArrow.SetActive(false);
		
		AdjustCameraAngle();

		// Set the plane on which to project the cursor
		_scrollPlane = new Plane(Vector3.up, 0);

		// Hides the rotation arrow at start.
		EndRotation();

		// We need the arrow to remain independent
		_scrollArrow.transform.SetParent(null);
	}



	/// <summary>
	/// Late destruction, for backup of last scene
	/// </summary>
	private void OnDestroy() {
		Debug.Log("Save camera");
		_positionInPreviousScene = _cameraPivot.transform.position;
		_zoomInPreviousFrame = -_camera.transform.localPosition.z;
	}



	/// <summary>
	/// Rotate the camera arround the town center (to the player's left)
	/// </summary>
	public void RotateLeft() {
		Rotate(Time.deltaTime * ROTATION_SPEED);
		AdjustCameraAngle();
	}



	/// <summary>
	/// Rotate the camera arround the town center (to the player's right)
	/// </summary>
	public void RotateRight() {
		Rotate(-Time.deltaTime * ROTATION_SPEED);
		AdjustCameraAngle();
	}



	/// <summary>
	/// Internal implementation
	/// </summary>
	private void Rotate(float value) {
		SetRotationMarkerState(true);

		// During a reset animation, Update overwrites the current rotation from the lerp, so
		// manual input shifts the target instead.
		if(_rotationTransitionTime < 0) {
			_currentRotation += value;
		} else {
			_targetRotation += value;
		}
	}



	public void ResetRotation() {
		float y = _verticalCameraPivot.transform.localEulerAngles.y;
		// Euler y comes in the range 0 to 360 and is mapped into -180 to 180, so the animation to
		// 0 takes the short way. For example, 350 becomes -10 and turns 10 degrees, not 350.
		_lastRotation = y + (y > 180f ? -360 : 0);
		_targetRotation = 0;

		_rotationTransitionTime = ANIM_DURATION;
		SetRotationMarkerState(true);
	}



	public void EndRotation() {
		SetRotationMarkerState(false);
	}



	private void SetRotationMarkerState(bool active) {
		_rotationArrow.SetActive(active);
	}


	private void Update() {
		// Auto-scroll moves only on the horizontal plane at 10 units per second. The early return
		// skips rotation and input until the target is reached.
		if (_autoScrollTarget != null) {
			Vector3 scroll = _autoScrollTarget.Value - transform.position;
			scroll.y = 0;
			float step = Time.deltaTime * AUTOSCROLL_SPEED;
			float distance = scroll.magnitude;
			if(step < distance) {
				transform.position += scroll.normalized * step;
			} else {
				// The last step adds the exact remainder, so the target is hit without overshoot.
				transform.position += scroll;
				_autoScrollTarget = null;
			}

			return;
		}
		if(_rotationTransitionTime >= 0) {
			_rotationTransitionTime -= Time.deltaTime;
			// The blend weight falls from 1 to 0 as the timer runs out, so rotation moves from the
			// saved angle to the target. Halfway through, it sits at the midpoint.
			_currentRotation = Mathf.Lerp(_targetRotation,
										  _lastRotation,
										  Mathf.Clamp01(_rotationTransitionTime / ANIM_DURATION));
			AdjustCameraAngle();
			if(_rotationTransitionTime < 0) {
				EndRotation();
			}
		}

		Update_Mouse();
	}



	private void Update_Mouse() {
		switch (_inputStatus) {
			case InputStatus.Automatic:
				Update_Automatic();
				break;

			case InputStatus.Default:
				HandleZoomInput();

				// Start scrolling
				if (Input.GetMouseButtonDown(1)) {
					Ray ray = _camera.ScreenPointToRay(Input.mousePosition);
					float distanceFromCamera;
					int layerMask = 1 << LayerMask.NameToLayer("Terrain");
					if (_scrollPlane.Raycast(ray, out distanceFromCamera)) {
						_inputStatus = InputStatus.Scrolling;
						_scrollArrow.SetActive(true);
						_scrollArrow.transform.position = ray.GetPoint(distanceFromCamera);
					}
				} 
				// Start dragging character
				else if (GUIUtility.hotControl == 0 && Input.GetMouseButtonDown(0)) {
					Ray ray = _camera.ScreenPointToRay(Input.mousePosition);
					RaycastHit hit = new RaycastHit();
					int layerMask = 1 << LayerMask.NameToLayer("Character");
					if (Physics.Raycast(ray, out hit, 1000, layerMask)) {
					}
				}

				break;

			case InputStatus.Scrolling:
				HandleZoomInput();

				// Stop scrolling
				if (Input.GetMouseButtonUp(1)) {
					_inputStatus = InputStatus.Default;
					_scrollArrow.SetActive(false);
				}
				// Continue scrolling
				else {
					// The plane is at the arrow's height. Move shifts the pivot by the gap between
					// the arrow and the cursor's point, which keeps the grabbed ground point under
					// the cursor.
					Plane plane = new Plane(Vector3.up, _scrollArrow.transform.position);
					Ray ray = _camera.ScreenPointToRay(Input.mousePosition);
					float distanceFromCamera;
					if (plane.Raycast(ray, out distanceFromCamera)) {
						Vector3 rayPoint = ray.GetPoint(distanceFromCamera);
						Move(_scrollArrow.transform.position, rayPoint);
					}
				}

				break;
		}
	}



	private void Update_Touch() {
		switch (_inputStatus) {
			case InputStatus.Automatic:
				Update_Automatic();
				break;

			case InputStatus.Default:
				HandleZoomInput();

				// Start dragging character
				if (GUIUtility.hotControl == 0 && Input.GetMouseButtonDown(0)) {
					Ray ray = _camera.ScreenPointToRay(Input.mousePosition);
					RaycastHit hit = new RaycastHit();
					int layerMask = 1 << LayerMask.NameToLayer("Character");
					// Among the hits on the Character layer, keeps the one whose bounds centre
					// appears nearest the cursor on screen. The first hit on any other layer is
					// taken as it is and ends the search.
					RaycastHit[] hits = Physics.SphereCastAll(ray, _touchRadius, 1000, layerMask);
					if (hits != null && hits.Length > 0) {
						float minDist = 10000;
						foreach (RaycastHit hitit in hits) {
							if (hitit.collider.gameObject.layer == LayerMask.NameToLayer("Character")) {
								Vector2 screenPos = Camera.main.WorldToScreenPoint(hitit.collider.bounds.center);
								float distance = Vector2.Distance(screenPos, Input.mousePosition);
								if (distance < minDist) {
									minDist = distance;
									hit = hitit;
								}
							}
							else {
								hit = hitit;
								break;
							}
						}
					}
				}

				break;
		}
	}



	public void AutoScrollTo(Vector3 buildingPos) {
		float deltaHeight = buildingPos.y - _cameraPivot.transform.position.y;
		Vector3 toLookAt = _camera.transform.forward;
		// The y part of this offset equals minus the height difference, so the target lies where
		// the line of sight through the building meets the pivot's height. For example, with
		// forward (0, -0.5, 0.866) and a building 2 units above the pivot, the offset is (0, -2,
		// 3.46).
		Vector3 horizontalTranslation = toLookAt * deltaHeight / -toLookAt.y;
		_autoScrollTarget = buildingPos + horizontalTranslation;
	}



	private void HandleZoomInput() {
		float scroll = Input.GetAxis("Mouse ScrollWheel");
		if (scroll != 0) {
			// Samples the ground point under the cursor before and after zooming, then shifts the
			// pivot by the difference so that point stays put. A wheel step of 0.1 changes z by
			// 0.4.
			Vector3? point1 = GetPointUnderMouse();
			Vector3 localPosition = _camera.transform.localPosition;
			localPosition.z += scroll * ZOOM_SPEED;
			localPosition.z = Mathf.Clamp(localPosition.z, MIN_ZOOM, MAX_ZOOM);
			_camera.transform.localPosition = localPosition;
			Vector3? point2 = GetPointUnderMouse();

			if (point1 != null && point2 != null) {
				Move(point1.Value, point2.Value);
			}

			AdjustCameraAngle();
		}
	}




	/// <summary>
	/// Records the start and end positions and hands control to Update_Automatic, which blends
	/// between them over 0.5 s while manual input is ignored.
	/// </summary>
	public void MoveWithTransition(Vector3 before, Vector3 after) {
		_posBeforeAnim = _cameraPivot.transform.position;
		_posAfterAnim = _cameraPivot.transform.position + before - after;
		_inputStatus = InputStatus.Automatic;
		_time = 0;
	}



	private void Update_Automatic() {
		_time += Time.deltaTime;
		if(_time > ANIM_DURATION) {
			_time = 1;
			_inputStatus = InputStatus.Default;
		}

		// The curve is applied to its own output, so the easing shape is used twice.
		float proportion = _animCurve.Evaluate(_animCurve.Evaluate(_time / ANIM_DURATION));
		MoveCamera(Vector3.Lerp(_posBeforeAnim, _posAfterAnim, proportion));
	}



	public void Move(Vector3 before, Vector3 after) {
		// Moving the pivot by before minus after makes the world point at "after" appear where
		// "before" was.
		Vector3 newPivotPosition = _cameraPivot.transform.position + before - after;
		MoveCamera(newPivotPosition);
	}



	/// <summary>
	/// Internal call for translating the cameraPivot
	/// </summary>
	private void MoveCamera(Vector3 newPivotPosition) {
		// The proportion is 0 at the farthest zoom and 1 at the nearest; z = -8 gives 0.5. Pivot
		// height follows this proportion, while x is clamped to ±7 and z to ±4.
		float zoomProportion = Mathf.Clamp01((_camera.transform.localPosition.z - MIN_ZOOM) / (MAX_ZOOM - MIN_ZOOM));
		newPivotPosition.x = Mathf.Clamp(newPivotPosition.x, -PIVOT_SCROLL_LIMIT_X, PIVOT_SCROLL_LIMIT_X);
		newPivotPosition.y = Mathf.Lerp(HEIGHT_FAR, HEIGHT_NEAR, zoomProportion);
		newPivotPosition.z = Mathf.Clamp(newPivotPosition.z, -PIVOT_SCROLL_LIMIT_Z, PIVOT_SCROLL_LIMIT_Z);
		_cameraPivot.transform.position = newPivotPosition;
	}



	public Vector3? GetPoint(Vector3 point) {
		// Projects a screen point onto the horizontal plane at the scroll arrow's height. Returns
		// null when the ray runs parallel to that plane or points away from it.
		Plane plane = new Plane(Vector3.up, _scrollArrow.transform.position);
		Ray ray = _camera.ScreenPointToRay(point);
		float distanceFromCamera;
		if (plane.Raycast(ray, out distanceFromCamera)) {
			return ray.GetPoint(distanceFromCamera);
		} else {
			return null;
		}
	}



	private Vector3? GetPointUnderMouse() {
		return GetPoint(Input.mousePosition);
	}



	private void AdjustCameraAngle() {
		float zoomProportion = Mathf.Clamp01((_camera.transform.localPosition.z - MIN_ZOOM) / (MAX_ZOOM - MIN_ZOOM));
		// Pitch follows the square of the zoom proportion, from 40° at the far end to 14° at the
		// near end. At a proportion of 0.5 it is 40 + 0.25 × (−26) = 33.5°.
		float a = ANGLE_FAR + zoomProportion * zoomProportion * (ANGLE_NEAR - ANGLE_FAR);
		_verticalCameraPivot.transform.localEulerAngles = new Vector3(a, _currentRotation, 0);
	}



	private enum InputStatus { Default, Scrolling, Automatic }
}
