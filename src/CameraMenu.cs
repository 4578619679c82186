using UnityEngine;

public class CameraMenu : MonoBehaviour {

	public float TourDuration = 0; // In seconds
	private float _time;
	public bool Reverse;

	void Start() {
		_time = 0;
	}
	
	/// <summary>
	/// Update is called once per frame
	/// </summary>
	void Update() {
		// TourDuration must be above zero; zero makes the modulo and division give NaN.
		_time = (_time + Time.deltaTime) % TourDuration;
		float proportion = _time / TourDuration;
		// One full turn per tour, clockwise or counterclockwise depending on Reverse.
		float y = Mathf.Lerp(0, Reverse ? 360 : -360, proportion);
		transform.localEulerAngles = new Vector3(0, y, 0);
	}
}
