/*
 * Spins a truck wheel about its local x axis from elapsed time. When a GameManager exists, it also
 * holds the wheel's world height and its local x and z at the values captured on enable.
 */
using UnityEngine;

public class WheelBehaviour : MonoBehaviour
{
	private Vector3 startPosition;
	private Vector3 startLocalPosition;

	private Vector3 position, localPosition;

	private bool rotateMe = true;
	private bool modifyPos = true;

	private void OnEnable ()
	{
		// Without a GameManager in the scene, positions are left alone and only the spinning runs.
		if (FindObjectOfType(typeof(GameManager)) == null)
		{
			modifyPos = false;
			return;
		}
		startPosition = transform.position;
		startLocalPosition = transform.localPosition;
	}

	private void FixedUpdate()
	{
		// Skipped whenever time is scaled, for example during the truck's slow-motion death
		// sequence, which sets timeScale to 0.2.
		if (Time.timeScale != 1f)
		{
			return;
		}
		if (rotateMe)
		{
			// The angle is computed absolutely from Time.time (982 degrees per second), not
			// accumulated each step.
			gameObject.transform.localRotation = Quaternion.Euler(new Vector3(982f * Time.time, 0f, 0f));
		}

		if (!modifyPos) return;

		position = transform.position;
		position.y = startPosition.y;
		transform.position = position;

		localPosition = transform.localPosition;
		localPosition.x = startLocalPosition.x;
		localPosition.z = startLocalPosition.z;
		transform.localPosition = localPosition;
	}
}
