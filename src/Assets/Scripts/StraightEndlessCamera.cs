/*
 * Follows a Rigidbody target from behind with a smoothed chase camera. Awake sets exaggerated
 * starting height and look values and nearly freezes game time. Start positions the camera and
 * runs a coroutine that restores normal time and eases height and look back to their inspector
 * values. FixedUpdate then places the camera, aims it, and tilts it by its sideways smoothing
 * velocity. Shake adds a short random jitter that fades over the next fixed steps.
 */
using UnityEngine;
using System.Collections;

public class StraightEndlessCamera : SingletonBehaviour<StraightEndlessCamera> {

	// intros
	public float distance = 1.0f;
	public float height = 1.0f;
	public float lookAbove = 1.0f;
	private float lookAboveVelocity;
	private float heightVelocity;

	private float startLookAbove, startHeight;
	private float startSpeed;

	// smooth movement
	[Range(0f, 1f)]
	public float cameraCentering = 0.9f;
	public float speed = 4.0f;
	
	// camera shake
	private float shake_decay;
	private float shake_intensity;

	public Rigidbody target;

	private float cameraSpeed;

	private Transform _transform;

	void Awake () {
		_transform = transform;
		_transform.position = Vector3.zero;

		startLookAbove = lookAbove;
		startHeight = height;
		// Starts the view higher and aimed lower than normal; the intro coroutine eases both back
		// to the stored start values.
		lookAbove = -lookAbove * 1.5f;
		height = height * 1.75f;

		startSpeed = speed;
		// Slows game time to 1% until the coroutine restores it two frames later.
		Time.timeScale = 0.01f;
		Screen.sleepTimeout = 0;

	}

	void Start () {
		transform.position = Vector3.forward * (target.position.z - distance) 
			+ Vector3.right * -2.5f;
		StartCoroutine(SmoothCameraStart_());
	}

	void OnDisable() {
		StopAllCoroutines();
	}

	IEnumerator SmoothCameraStart_() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Time.timeScale = 1f;
		speed = 3f;
		rotationFactor = 4f;
		// Each target is set 0.01 beyond its start value so SmoothDamp passes it. The clamp
		// branches then snap to the exact value and the loop can end. For example, a start height
		// of 1 begins at 1.75 and damps toward 0.99 until it reaches 1 or lower.
		while (lookAbove != startLookAbove || height != startHeight) {
			if (lookAbove >= startLookAbove) {
				lookAbove = startLookAbove;
			} else {
				lookAbove = Mathf.SmoothDamp(lookAbove, startLookAbove + 0.01f, ref lookAboveVelocity, 0.4f);
			}

			if (height <= startHeight) {
				height = startHeight;
			} else {
				height = Mathf.SmoothDamp(height, startHeight - 0.01f, ref heightVelocity, 0.3f);
			}
			yield return new WaitForFixedUpdate();
		}
		rotationFactor = 1f;
		speed = startSpeed;
		Debug.Log("STOPPED MOTHAFUCKING COROUTINE");
	}

	float rotationFactor = 1.0f;

	void FixedUpdate () {
		if (target == null) {
			Debug.LogError("There is no camera target");
			return;
		}

		if (Time.deltaTime == 0) {
			Debug.Log("Time.deltaTime was 0, thanks Unity!");
			return;
		}

		// The height follows 40% of the target's y. The distance closes by fixedDeltaTime × 33 of
		// the gap per step, about 66% at a 0.02 step. The sideways position smooth-damps toward
		// target x × cameraCentering with smoothing time 1 / speed.
		_transform.position = Vector3.up * (height + target.position.y * 0.4f) 
				+ Vector3.forward * Mathf.Lerp(transform.position.z, target.position.z - distance, Time.fixedDeltaTime * 33) 
				+ Vector3.right * (Mathf.SmoothDamp(_transform.position.x, target.position.x * cameraCentering, ref cameraSpeed, 1.0f / speed));

		// Aims at the camera's own x, so LookAt only pitches the view; yaw and roll are set next.
		_transform.LookAt(Vector3.up * (target.position.y * 0.5f + lookAbove) + Vector3.forward * target.position.z + Vector3.right * _transform.position.x);

		// rotating camera
		Vector3 x = _transform.rotation.eulerAngles;
		// The sideways SmoothDamp velocity drives roll and yaw. A velocity of 2 gives 1° roll and
		// 1.5° yaw, four times as much during the intro.
		x.z = cameraSpeed * 0.5f * rotationFactor;
		x.y = cameraSpeed * 0.75f * rotationFactor;
		_transform.rotation = Quaternion.Euler(x);

		if (shake_intensity > 0) {
			_transform.position = _transform.position + Random.insideUnitSphere * shake_intensity;
			_transform.rotation = new Quaternion(
				_transform.rotation.x + Random.Range(-shake_intensity, shake_intensity) * 0.2f,
				_transform.rotation.y + Random.Range(-shake_intensity, shake_intensity) * 0.2f,
				_transform.rotation.z + Random.Range(-shake_intensity, shake_intensity) * 0.2f,
				_transform.rotation.w + Random.Range(-shake_intensity, shake_intensity) * 0.2f);

			// With intensity 0.1 and decay 0.03, the shake applies on about four fixed steps, then
			// stops once intensity drops to 0 or below.
			shake_intensity -= shake_decay;
		}
	}

	public void Shake () {
		shake_intensity = 0.1f;
		shake_decay = 0.03f;
	}
}
