/*
 * Drives a coin truck along the lanes of the road. FixedUpdate moves its rigidbody toward the
 * current track's x while advancing it at game speed × speedMultipler, and tilts it from its
 * strafe speed and strafe acceleration. Update throws a weighted random prefab from throwPoint
 * every throwFrequency seconds, give or take throwRandomness. Hit plays a roll wobble that also
 * lays skid marks and smoke under the wheels. When hitPoints reaches zero, Die frees the
 * rigidbody's constraints, detaches one wheel, runs a slow-motion cinematic, awards coins,
 * scatters throwables ahead of the player and destroys the truck.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CoinTruckBehaviour : MonoBehaviour
{
	/// <summary>
	/// Lane index; ChangeTrack clamps it to 0..numberOfTracks-1.
	/// </summary>
	public int currentTrack = 2;
	public Throwable[] throwables;

	public Transform throwPoint;

	public float strafeSpeed = 3.5f;
	public float yRotationFactor = 2.75f;
	public float zRotationFactor = 3.5f;

	public float throwFrequency = 2f;
	public float throwRandomness = 0.75f;

	public DetachableWheel leftWheel, rightWheel;

	private Transform _transform;
	private Rigidbody _rigidbody;

	/// <summary>
	/// SmoothDamp writes the truck's x speed into currentStrafeVelocity every step. The
	/// step-to-step change is reduced to -1, 0 or 1 in strafeVelocityChange and then smoothed into
	/// a roll angle.
	/// </summary>
	private float currentStrafeVelocity;
	private float previousStrafeVelocity;
	private float strafeVelocityChange;
	private float smoothedStrafeVelocityChange;
	private float smoothedStrafeVelocityChangeVelocity;

	private bool steeringDisabled;

	/// <summary>
	/// Sum of all probabilityWeight values, computed once in Awake; GetRandomThrowable draws a
	/// number between 0 and this sum.
	/// </summary>
	private float totalWeight;
	private float _hitPoints = 1f;
	/// <summary>
	/// Awake sets this 2 seconds ahead, so the first throw comes after 2 + throwFrequency seconds,
	/// which is 4 seconds at the defaults.
	/// </summary>
	private float lastThrowTimestamp;

	private int lastTrack = 2;

	/// <summary>
	/// velocity is measured from the rigidbody's movement each fixed step and handed to the
	/// detached wheel when the truck dies.
	/// </summary>
	private Vector3 prevPos, velocity;
	/// <summary>
	/// Extra roll from the hit coroutine, multiplied onto the steering rotation each physics step.
	/// </summary>
	private Quaternion additionalRotation = Quaternion.identity;

	private MobManager mobManager
	{
		get
		{
			return MobManager.instance;
		}
	}

	private GameManager gameManager
	{
		get
		{
			return GameManager.instance;
		}
	}

	public float hitPoints
	{
		get
		{
			return _hitPoints;
		}
		set
		{
			// Stored clamped to 0..1. Reaching zero runs Die only while the rigidbody still has
			// constraints; Die clears them, so a later zero does not repeat the death.
			_hitPoints = value < 0f ? 0f : value > 1f ? 1f : value;
			if (value <= 0f && rigidbody.constraints != RigidbodyConstraints.None)
			{
				Debug.Log("cointruck hitpoints are null and void");
				destroyed = true;
				Die();
			}
		}
	}

	private void Awake()
	{
		_hitPoints = 1;
		StopAllCoroutines();
		lastThrowTimestamp = Time.timeSinceLevelLoad + 2f;
		_transform = transform;
		_rigidbody = rigidbody;

		foreach (Throwable t in throwables)
		{
			totalWeight += t.probabilityWeight;
		}

		prevPos = rigidbody.position;
		// Awake requires a Skidmarks object in the scene; the smoke emitter is looked up among its
		// children.
		skidmarks = FindObjectOfType(typeof(Skidmarks)) as Skidmarks;
		skidSmoke = skidmarks.GetComponentInChildren<ParticleEmitter>();

		// One WheelData per WheelBehaviour child, holding its transform and the number of its last
		// skid mark so the wheel can continue its strip.
		WheelBehaviour[] wheels = GetComponentsInChildren<WheelBehaviour>();
		wheelsData = new WheelData[wheels.Length];
		for (int i = 0; i < wheels.Length; i++)
		{
			wheelsData[i] = new WheelData();
			wheelsData[i].position = wheels[i].transform;
		}
	}
	
	void Start()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// Weighted pick: subtracts each weight from a random draw until the draw falls below one of
	/// them. For example, weights 0.5, 0.3, 0.2 with a draw of 0.6: 0.6 is not below 0.5, so the
	/// draw becomes 0.1, which is below 0.3 and picks the second entry. Returns null when no weight
	/// catches the draw, such as with an empty array.
	/// </summary>
	private Throwable GetRandomThrowable()
	{
		Throwable result = null;

		var r = Random.Range(0f, totalWeight);
		foreach (Throwable t in throwables)
		{
			if (r < t.probabilityWeight)
			{
				result = t;
				break;
			}
			else r -= t.probabilityWeight;
		}

		return result;
	}

	private void Update()
	{
		// After a throw, lastThrowTimestamp becomes now ± throwRandomness, so the gap between
		// throws is throwFrequency ± throwRandomness, which is 1.25 to 2.75 s at the defaults.
		if (Time.timeSinceLevelLoad > (lastThrowTimestamp + throwFrequency))
		{
			Throwable t = GetRandomThrowable();
			// insideUnitSphere used as Euler angles gives a tilt of under one degree per axis.
			Instantiate(t.prefab, throwPoint.position, Quaternion.Euler(Random.insideUnitSphere));
			lastThrowTimestamp = Time.timeSinceLevelLoad + Random.Range(-throwRandomness, throwRandomness);
		}

		// Pressing y calls Die directly, without changing hitPoints.
		if (Input.GetKeyDown("y"))
		{
			Die();
		}
	}

	/// <summary>
	/// Stopping the coroutine by name first means only one wobble runs at a time. hitSpeed keeps
	/// whatever value the previous wobble left and gains another 100 inside hit.
	/// </summary>
	public void Hit(int target)
	{
		StopCoroutine("hit");
		StartCoroutine("hit", target);
	}

	private float hitSpeed;
	public bool destroyed;

	/// <summary>
	/// For the first 0.1 s the roll is damped toward sign degrees, then back toward 0 with a 0.2 s
	/// smooth time, stepping by fixedDeltaTime. On each step while hitPoints is not zero, every
	/// wheel above y 0 extends its skid strip 0.18 below the wheel and emits smoke. The loop ends
	/// once additionalRotation compares equal to identity; every wheel's strip is then reset so the
	/// next hit starts a fresh one.
	/// </summary>
	private IEnumerator hit(int sign)
	{
		float t = 0;
		hitSpeed += 100;
		do
		{
			Vector3 rot = additionalRotation.eulerAngles;
			if (t < 0.1f)
			{
				rot.z = Mathf.SmoothDamp(rot.z, sign, ref hitSpeed, 1f, float.PositiveInfinity, Time.fixedDeltaTime);
			}
			else
			{
				rot.z = Mathf.SmoothDamp(rot.z, 0f, ref hitSpeed, 0.2f, float.PositiveInfinity, Time.fixedDeltaTime);
			}
			foreach (WheelData wheel in wheelsData)
			{
				if (hitPoints != 0)
				{
					if (wheel.position.position.y > 0f)
					{
						// AddSkidMark caps the intensity of 10 at 1; the strip is 0.2 wide.
						wheel.lastSkidmark = skidmarks.AddSkidMark(wheel.position.position - Vector3.up * 0.18f, Vector3.up, 10f, 0.2f, wheel.lastSkidmark);
						skidSmoke.Emit(wheel.position.position - _transform.forward / 3f - Vector3.up * 0.1f, _rigidbody.velocity, 0.3f, 5f, new Color(1f, 1f, 1f, 1f), 0f, 4f);
					}
				}
			}

			additionalRotation = Quaternion.Euler(rot);
			t += Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();

		} while (additionalRotation != Quaternion.identity);

		foreach (WheelData wheel in wheelsData)
		{
			wheel.lastSkidmark = -1;
		}
	}

	/// <summary>
	/// Moves one lane per call in the direction of direction's sign, whatever its size; a direction
	/// of zero, or steering that is disabled, does nothing. lastTrack keeps the previous lane. At
	/// track 0, a direction of -2 leaves the truck on track 0.
	/// </summary>
	public void ChangeTrack(int direction)
	{
		if (steeringDisabled || direction == 0f)
		{
			return;
		}


		lastTrack = currentTrack;
		currentTrack = Mathf.Clamp(currentTrack + (int)Mathf.Sign(direction), 0,
				   StraightEndlessGenerator.numberOfTracks - 1);
	}

	private Quaternion rotation = Quaternion.identity;
	private float speedMultipler = 1f;
	
	private WheelData[] wheelsData;
	private Skidmarks skidmarks;
	private ParticleEmitter skidSmoke;

	private void FixedUpdate()
	{
		// Once hitPoints is zero the truck is no longer steered, leaving the rigidbody to the
		// forces applied by Die.
		if (hitPoints == 0) //BOOOM
		{
			return;
		}

		_rigidbody.MovePosition(CalculateDesiredPosition());
		_rigidbody.MoveRotation(CalculateDesiredRotation() * additionalRotation);
	}

	/// <summary>
	/// Derives velocity from the last step's movement. It damps x toward the lane centre with a
	/// smooth time of 1/strafeSpeed (about 0.29 s at 3.5) and a maximum speed of 10, and advances z
	/// by speed × speedMultipler × fixedDeltaTime.
	/// </summary>
	private Vector3 CalculateDesiredPosition()
	{
		Vector3 desiredPosition = _rigidbody.position;
		velocity = (desiredPosition - prevPos) / Time.fixedDeltaTime;
		prevPos = desiredPosition;

		//Strafe
		desiredPosition.x = Mathf.SmoothDamp(_rigidbody.position.x, StraightEndlessGenerator.TrackX(currentTrack), ref currentStrafeVelocity, 1f / strafeSpeed, 10f, Time.fixedDeltaTime);

		//Forward
		desiredPosition.z = _rigidbody.position.z + GameManager.instance.speed * speedMultipler * Time.fixedDeltaTime;

		//Calc strafe velocity change
		strafeVelocityChange = previousStrafeVelocity - currentStrafeVelocity;
		// The change is previous minus current, so slowing the strafe by more than 0.1 gives -1
		// and speeding it up gives 1. For example, going from 2 to 1.8 gives 0.2, which becomes
		// -1.
		if (strafeVelocityChange > 0.1f)
		{
			strafeVelocityChange = -1f;
		}
		else if (strafeVelocityChange < -0.1f)
		{
			strafeVelocityChange = 1;
		}
		else
		{
			strafeVelocityChange = 0f;
		}
		previousStrafeVelocity = currentStrafeVelocity;
		return desiredPosition;
	}

	/// <summary>
	/// Starts from the rotation field with pitch zeroed and slerps toward that. Yaw is
	/// currentStrafeVelocity × yRotationFactor degrees; for example, 2 m/s × 2.75 gives 5.5°. Roll
	/// is the smoothed -1/0/1 sign × zRotationFactor, which approaches ±3.5° while the sign holds.
	/// </summary>
	private Quaternion CalculateDesiredRotation()
	{
		Vector3 desiredRotation = rotation.eulerAngles;
		//Roll and pitch forced
		desiredRotation.x = 0;
		desiredRotation = Quaternion.Slerp(rotation, Quaternion.Euler(desiredRotation), Time.fixedDeltaTime * 2f).eulerAngles;

		//Yaw from strafe velocity
		desiredRotation.y = currentStrafeVelocity * yRotationFactor;

		//Roll from strafe velocity change
		smoothedStrafeVelocityChange = Mathf.SmoothDamp(smoothedStrafeVelocityChange, strafeVelocityChange, ref smoothedStrafeVelocityChangeVelocity, 0.5f / strafeSpeed);
		desiredRotation.z = smoothedStrafeVelocityChange * zRotationFactor;
		return Quaternion.Euler(desiredRotation);
	}

	/// <summary>
	/// Stops all coroutines, including any wobble, and briefly disables player steering. It stops
	/// the wheels from pinning themselves, removes trigger colliders and makes the remaining
	/// colliders ignore the player's. It then detaches one wheel with the measured velocity and
	/// clears the constraints so physics can tumble the truck. Finally it notifies the mob manager,
	/// clears the other mobs and starts the impulses and the slow-motion exit.
	/// </summary>
	private void Die()
	{
		StopAllCoroutines();
		GameManager.instance.playerCarBehaviour.DisableSteeringFor(0.15f);
		var wheels = transform.GetComponentsInChildren<WheelBehaviour>();
		foreach (var wheel in wheels)
		{
			wheel.enabled = false;
		}

		foreach (var childCollider in transform.GetComponentsInChildren<Collider>())
		{
			// Triggers are disabled before Destroy, which takes effect later, so the ignore loop
			// below skips them.
			if (childCollider.isTrigger)
			{
				childCollider.enabled = false;
				UnityEngine.Object.Destroy (childCollider);
			}

			foreach (var collider in GameManager.instance.playerTransform.GetComponentsInChildren<Collider>())
			{
				if (collider.enabled && childCollider.enabled)
				{
					Physics.IgnoreCollision (childCollider, collider);
				}
			}
		}

		// If the player is left of the truck, leftWheel detaches and rightWheel's collider is
		// enabled; otherwise the roles swap.
		if (GameManager.instance.playerTransform.position.x < transform.position.x)
		{
			leftWheel.DetachWheel(velocity);
			rightWheel.ActivateCollider();
		}
		else
		{
			rightWheel.DetachWheel(velocity);
			leftWheel.ActivateCollider();
		}

		rigidbody.constraints = RigidbodyConstraints.None;
		StartCoroutine(AddForces());
		mobManager.CoinTruckDied();
		mobManager.ClearMobs();
		StartCoroutine(DelayedDestroy());
	}

	/// <summary>
	/// Runs one physics step after the constraints are cleared. It sets forward velocity to 40% of
	/// game speed and lifts the cap on spin. It then applies an upward impulse 1 unit behind the
	/// centre of mass and a stronger downward impulse 1 unit ahead, pitching the nose down.
	/// </summary>
	private IEnumerator AddForces()
	{
		yield return new WaitForFixedUpdate();
		Vector3 p = GameManager.instance.playerTransform.position;
		rigidbody.velocity = gameManager.speed * 0.4f * Vector3.forward;
		rigidbody.maxAngularVelocity = Mathf.Infinity;
		rigidbody.AddForceAtPosition(rigidbody.mass * Vector3.up * 3f, rigidbody.worldCenterOfMass - 1f * Vector3.forward, ForceMode.Impulse);
		rigidbody.AddForceAtPosition(rigidbody.mass * -Vector3.up * 8f, rigidbody.worldCenterOfMass + 1f * Vector3.forward, ForceMode.Impulse);
	}

	/// <summary>
	/// Holds timeScale at 0.2 and fixedDeltaTime at 0.004 for 2.5 real seconds with the cinematic
	/// camera facing camdirection, then for 1 more second with it off. Durations use
	/// realtimeSinceStartup because scaled time runs slowly. It then restores normal time, adds
	/// four coins and spawns 15 random throwables on random lanes, 45, 55 … up to 185 units ahead
	/// of the player and 0.1 s apart. Last, it places throwables[2] 150 ahead, which requires at
	/// least three entries, and destroys the truck.
	/// </summary>
	private IEnumerator DelayedDestroy()
	{
		float time = 0f;
		float startTime = Time.realtimeSinceStartup;
		var camdirection = -1;
		if (transform.position.x <= GameManager.instance.playerTransform.position.x)
		{
			camdirection = 1;
		}
		GameManager.instance.CinematicCamera(true, camdirection);
		while (time <= 2.5f)
		{
			// Both values are re-set on every step, so any change made elsewhere in the meantime
			// is overwritten.
			Time.timeScale = 0.2f;
			Time.fixedDeltaTime = 0.02f*Time.timeScale;
			time = Time.realtimeSinceStartup - startTime;
			yield return new WaitForFixedUpdate();
		}

		GameManager.instance.CinematicCamera(false, -1);
		yield return new WaitForFixedUpdate();
		time = 0f;
		startTime = Time.realtimeSinceStartup;
		while (time <= 1f)
		{
			Time.timeScale = 0.2f;
			Time.fixedDeltaTime = 0.02f*Time.timeScale;
			time = Time.realtimeSinceStartup - startTime;
			yield return new WaitForFixedUpdate();
		}
		Time.timeScale = 1f;
		Time.fixedDeltaTime = 0.02f;
		GameManager.instance.coins++;
		GameManager.instance.coins++;
		GameManager.instance.coins++;
		GameManager.instance.coins++;
		for (int i = 0; i < 15; i++)
		{
			var o = GetRandomThrowable();
			Instantiate(o.prefab, (GameManager.instance.playerTransform.position.z + (45 + 10 * i)) * Vector3.forward + Vector3.right * StraightEndlessGenerator.TrackX(Random.Range(0, StraightEndlessGenerator.numberOfTracks)), Quaternion.Euler(Random.insideUnitSphere));
			yield return new WaitForSeconds(0.1f);
		}
		Instantiate(throwables[2].prefab, (GameManager.instance.playerTransform.position.z + 150) * Vector3.forward + Vector3.right * StraightEndlessGenerator.TrackX(Random.Range(0, StraightEndlessGenerator.numberOfTracks)), Quaternion.Euler(Random.insideUnitSphere));
		Destroy(gameObject);
	}

	/// <summary>
	/// An inspector entry pairing a prefab with a weight from 0 to 1; the weights need not sum to 1
	/// because draws span totalWeight.
	/// </summary>
	[System.Serializable]
	public class Throwable
	{
		public GameObject prefab;
		[Range(0f, 1f)]
		public float probabilityWeight;
	}
}
