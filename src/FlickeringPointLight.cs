using UnityEngine;

public class FlickeringPointLight : MonoBehaviour {

	private float _timer;
	private float _baseIntensity;
	private Vector3 _baseLocalPosition;

	public float _maxDisplacement = 0.1f;
	public float _maxFlicker = 0.3f;
	public float _minFlickerInterval = 0.05f;
	public float _maxFlickerInterval = 0.2f;

   void Start() {
	   _baseIntensity = GetComponent<Light>().intensity;
	   _baseLocalPosition = transform.localPosition;
   }

   /// <summary>
   /// Every random interval of 0.05 to 0.2 s the intensity is picked within plus or minus 30
   /// percent of the base, and the light jitters up to 0.1 units around its start.
   /// </summary>
   void Update() {
	   _timer -= Time.deltaTime;
	   if(_timer <= 0) {
			_timer = Random.Range(_minFlickerInterval, _maxFlickerInterval);
			GetComponent<Light>().intensity = Random.Range(_baseIntensity * (1 - _maxFlicker), _baseIntensity * (1 + _maxFlicker));
			// The base is converted from local space each time, so the jitter follows a moving
			// parent and never drifts; at the scene root the local position is the world one.
			Vector3 basePosition = transform.parent != null ? transform.parent.TransformPoint(_baseLocalPosition) : _baseLocalPosition;
			transform.position = basePosition + Random.insideUnitSphere * _maxDisplacement;
	   }
   }
}
