/*
 * Moves a bombing helicopter through a fixed sequence of states, advanced from FixedUpdate. It
 * waits high up until fewer than 4 mobs are active, then descends over the player's lane for 5 s.
 * It drops a bomb at least every 0.8 s for droppingTime seconds, climbs back up for 5 s and
 * destroys itself. Throughout, it stays distance ahead of the player in z, banks with its sideways
 * speed and spins the rotor. One bomb hangs from the attachment point until dropped; each later
 * bomb is created at drop time.
 */
using System;
using UnityEngine;

public class BigHelicopterBehaviour : MonoBehaviour
{
	public float droppingTime = 8f;
	public float height = 3.71f;
	public float distance = 17.5f;
	public bool checkbox;

	public Transform rotor;

	public GameObject bombPrefab;
	public Transform bombAttachmentPoint;

	private Vector3 position;
	private State state;
	private float playerZ;
	private float playerX;

	private Transform _transform;

	private float zVelo;
	private float xVelo;
	private float yVelo;

	private float relativeZ;
	private float currentStateDuration;

	private float lerpArg;
	private float lerpVelo;

	private GameObject daBomb;
	private float dropTimer;

	private void Start()
	{
		_transform = transform;
		// Starts 12.5 units above the bombing height, at x 0, ahead of the player; GettingReady
		// then brings it down.
		position = transform.position;
		position.x = 0;
		position.y = height + 12.5f;
		position.z = GameManager.instance.playerTransform.position.z + distance;

		// The first bomb is parented so it follows the helicopter until DropDaBomb releases it.
		daBomb = Instantiate(bombPrefab, bombAttachmentPoint.position, Quaternion.identity) as GameObject;
		daBomb.transform.parent = this.transform;
		transform.position = position;
	}
	
	private void FixedUpdate()
	{
		// Each state method edits this copy, which is written back after the switch.
		position = _transform.position;
		// Targets the centre of the player's lane rather than the player's actual x.
		playerX = StraightEndlessGenerator.TrackX(GameManager.instance.playerCarBehaviour.currentTrack);
		playerZ = GameManager.instance.playerTransform.position.z;

		switch (state)
		{
			case State.PreCum:
				if (MobManager.instance.activeMobs.Count < 4)
				{
					state = State.GettingReady;
				}
				break;

			case State.GettingReady:
				GettingReady();
				break;

			case State.Dropping:
				Dropping();
				break;

			case State.FlyingAway:
				FlyingAway();
				break;

			case State.Ending:
				Ending();
				break;
		}

		// Bank angle is -2 × the sideways SmoothDamp speed, in degrees; for example, moving right
		// at 3 units/s rolls it -6°. The angle is set absolutely each step.
		_transform.rotation = Quaternion.AngleAxis(-xVelo * 2 , Vector3.forward);

		_transform.position = position;
		SpinRotor();
	}

	private void GettingReady()
	{
		position.z = playerZ + distance;
		position.x = Mathf.SmoothDamp(position.x, playerX, ref xVelo, 1f, Mathf.Infinity, Time.fixedDeltaTime);
		position.y = Mathf.SmoothDamp(position.y, height, ref yVelo, 1.5f, Mathf.Infinity, Time.fixedDeltaTime);

		currentStateDuration += Time.fixedDeltaTime;
		if (currentStateDuration > 5f)
		{
			state = State.Dropping;
			currentStateDuration = 0f;
		}
	}

	private void Dropping()
	{
		position.z = playerZ + distance;
		position.x = Mathf.SmoothDamp(position.x, playerX, ref xVelo, 0.75f, Mathf.Infinity, Time.fixedDeltaTime);
		// Hovers at height with a ±0.12345 sine bob that has a 2 s period, eased in at 2 ×
		// fixedDeltaTime per step.
		position.y = Mathf.Lerp(position.y, height + Mathf.Sin(Time.time * Mathf.PI) * 0.12345f, Time.fixedDeltaTime * 2f);

		dropTimer += Time.fixedDeltaTime;

		// The timer resets to zero rather than subtracting 0.8, so leftover time is dropped and
		// bombs fall at least 0.8 s apart.
		if (dropTimer > 0.8f)
		{
			dropTimer = 0f;
			DropDaBomb();
		}

		currentStateDuration += Time.fixedDeltaTime;
		if (currentStateDuration > droppingTime)
		{
			state = State.FlyingAway;
			currentStateDuration = 0f;
		}
	}

	private void FlyingAway()
	{
		position.x = Mathf.SmoothDamp(position.x, playerX, ref xVelo, 1.75f, Mathf.Infinity, Time.fixedDeltaTime);
		position.z = playerZ + distance;
		// Climbs back to the starting altitude while still tracking the lane and staying ahead of
		// the player.
		position.y = Mathf.SmoothDamp(position.y, height + 12.5f, ref yVelo, 3f, Mathf.Infinity, Time.fixedDeltaTime);

		currentStateDuration += Time.fixedDeltaTime;
		if (currentStateDuration > 5f)
		{
			state = State.Ending;
			currentStateDuration = 0f;
		}
	}

	/// <summary>
	/// Reached one step after FlyingAway ends, so the helicopter is destroyed on its first step in
	/// this state.
	/// </summary>
	private void Ending()
	{
		Destroy(gameObject);
	}

	private void SpinRotor()
	{
		if (rotor == null)
		{
			return;
		}
		// A fixed 26.74° per physics step about the rotor's local forward axis, so the spin rate
		// follows the physics rate: 1337° per second at 0.02 s steps.
		rotor.Rotate(Vector3.forward, 26.74f);
	}

	/// <summary>
	/// Releases the held bomb, first creating one at the attachment point if none is held. It
	/// unparents the bomb, makes its rigidbody dynamic and sends it forward at 60% of game speed.
	/// Clearing daBomb means every later drop instantiates a fresh bomb, and bombPrefab must carry
	/// a Rigidbody.
	/// </summary>
	private void DropDaBomb()
	{
		if (daBomb == null)
		{
			daBomb = Instantiate(bombPrefab, bombAttachmentPoint.position, Quaternion.identity) as GameObject;
		}

		daBomb.transform.parent = null;
		daBomb.rigidbody.isKinematic = false;
		daBomb.rigidbody.velocity = Vector3.forward * GameManager.instance.speed * 0.6f;
		daBomb = null;
	}

	/// <summary>
	/// FixedUpdate only ever moves forward through these states in this order; PreCum is the
	/// starting value.
	/// </summary>
	private enum State
	{
		PreCum = 0,
		GettingReady,
		Dropping,
		FlyingAway,
		Ending
	}
}
