/*
 * Moves this object toward the target's height while holding x at zero, at a curve-shaped speed.
 * It briefly shakes the main camera on request and sizes its box collider to the visible area, so
 * cages entering view are activated.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {

	void Start () {
	
		if (!_target) {
			Debug.LogWarning("No target assigned");
			gameObject.SetActive(false);
		}
		
	}

	void Update () {
		
		Vector3 targetPosition = _target.position;
		targetPosition.z = 0;
		targetPosition.x = 0;
		float distance = Vector3.Distance(transform.position, targetPosition);
		// The curve is read at a tenth of the distance, so a 5-unit gap reads it at 0.5.
		float movement = Time.deltaTime * _movementSpeed * _speedCurve.Evaluate(distance * 0.1f);		
		
		transform.position = Vector3.MoveTowards(transform.position, targetPosition, movement);
		
		float aspect = (float) Screen.width / Screen.height;

		Camera.main.transform.localPosition = GetScreenShake();
		
		// An orthographic size of 5 on a 16:9 screen gives a collider of about 17.8 by 10.
		GetComponent<BoxCollider2D>().size = new Vector2(Camera.main.orthographicSize * 2 * aspect, Camera.main.orthographicSize * 2);
	}
	
	public void ScreenShake() {
		_screenShakeStart = Time.time;
	}
	
	public void SetZoom(float zoom) {
		Camera.main.orthographicSize = zoom;
	}
	
	private Vector3 GetScreenShake () {
		float screenShakeTimer = Time.time - _screenShakeStart;
		Vector3 screenShake = Vector3.zero;
		// The shake runs for one second after ScreenShake; the -10 start value keeps it idle
		// before the first call.
		if (screenShakeTimer < 1)
			screenShake.y = _screenShakeCurve.Evaluate(screenShakeTimer * 5) * _screenShakeFalloff.Evaluate(screenShakeTimer * 3) * 0.5f;
		
		screenShake.z = -10;
		
		return screenShake;
	}
	
	void OnTriggerEnter2D (Collider2D other) {
		if (other.CompareTag("Cage (Locked)")) {
			other.GetComponent<Cage>().Activate();
		}
	}

	private float _screenShakeStart = -10;
	
	
	[SerializeField]	private Transform _target;
	
	[SerializeField]	private float _movementSpeed;
	
	[SerializeField]	private AnimationCurve _speedCurve;

	[SerializeField]	private AnimationCurve _screenShakeCurve;
	
	[SerializeField]	private AnimationCurve _screenShakeFalloff;
	
}
