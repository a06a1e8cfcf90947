using UnityEngine;

/// <summary>
/// While enabled it keeps the camera beside the target, on the side given by direction, looking at it.
/// </summary>
public class CinemticCamera : MonoBehaviour
{
	public Rigidbody cameraTarget;
	public int direction = -1;
	public float distance = 3f;
	public float height = 0.8f;

	void LateUpdate()
	{
		if (cameraTarget == null)
			return;
		transform.position = cameraTarget.position + Vector3.right * (direction * distance) + Vector3.up * height;
		transform.LookAt(cameraTarget.position);
	}
}
