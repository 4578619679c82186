/*
 * Moves a free camera rig from input axes every frame, keeping it within a horizontal radius of
 * the world origin and between two heights. It also shows or hides a thumbnail panel and camera.
 */
using UnityEngine;

public class VRCamera : MonoBehaviour {
    public bool ActiveByDefault;
    public bool ThumbnailByDefault;
    [Header("Activity")]
    public GameObject ThumbPanel;
    public GameObject OpenThumbPanelButton;
    public GameObject ThumbCamera;

    [Header("Controls")]
    [SerializeField]
    private Transform _cameraTransform;
    [SerializeField]
    private float _rotationSpeed = -45f;
    [SerializeField]
    private float _horizontalSpeed = 1f;
    [SerializeField]
    private float _verticalSpeed = 1f;
    [SerializeField]
    private float _maximumHorizontalDistance = 10f;
    [SerializeField]
    private float _maximumVerticalDistance = 10f;
    [SerializeField]
    private float _minimumVerticalDistance = 1f;

	// Use this for initialization
	void Start () {
        // ActiveByDefault is forced to false here, so the branch below is never taken, and Start
        // hides the panel, button, rig and thumbnail camera.
        ActiveByDefault = false;
        if (ActiveByDefault)
        {
            SetThumbnail(ThumbnailByDefault);
            return;
        }
        ThumbPanel.SetActive(false);
        OpenThumbPanelButton.SetActive(false);
        gameObject.SetActive(false);
        ThumbCamera.SetActive(false);
	}

	// Update is called once per frame
	void Update () {
        // Movement follows the camera's facing, but its vertical part is zeroed below, so looking
        // down does not lower the rig.
        Vector3 frontMove = _cameraTransform.forward * Input.GetAxis("Vertical") * _horizontalSpeed * Time.deltaTime;
        Vector3 rightMove = _cameraTransform.right * Input.GetAxis("Horizontal") * _horizontalSpeed * Time.deltaTime;

        frontMove.y = 0;
        rightMove.y = 0;

        Vector3 pos = transform.position + frontMove + rightMove;
        float previousY = pos.y;
        
        // The horizontal position is clamped to a circle around the origin. Example: with radius
        // 10, a point at (8, 8), about 11.3 away, is pulled back to about (7.07, 7.07).
        pos.y = 0;
        if (pos.magnitude > _maximumHorizontalDistance) {
            pos.Normalize();
            pos *= _maximumHorizontalDistance;
        }
        // The Zoom axis changes the height, which is clamped between the minimum and maximum
        // vertical distances.
        pos.y = Mathf.Clamp(previousY + Input.GetAxis("Zoom") * _verticalSpeed * Time.deltaTime, _minimumVerticalDistance, _maximumVerticalDistance);

        transform.position = pos;
        // Turns the rig about its own vertical axis; the negative default speed reverses the axis
        // direction.
        transform.rotation *= Quaternion.Euler(0, Input.GetAxis("Rotation") * _rotationSpeed * Time.deltaTime, 0);
	}

    /// <summary>
    /// The panel and the thumbnail camera share one state, and the open button shows only while
    /// they are hidden.
    /// </summary>
    public void SetThumbnail(bool value)
    {
        ThumbPanel.SetActive(value);
        ThumbCamera.SetActive(value);
        OpenThumbPanelButton.SetActive(!value);
    }
}
