/*
 * Moves a traffic vehicle along z at a constant signed speed through its rigidbody. It destroys
 * itself once it is 15 units behind the player, or when MobManager raises killMobs. BeThereInTime
 * places it so that it reaches z after `time` seconds: z 100, speed 5 and time 4 give a start z of
 * 80.
 */
using UnityEngine;

[RequireComponent (typeof (Rigidbody))]
public class MobBehaviour : MonoBehaviour {

	public float speed;
	
	private Vector3 position;
	private Vector3 targetPosition;
	private float x;
	
	private float startTime;
	private float time;
	Color color;

	public void BeThereInTime(float z, float time)
	{
		color = new Color(Random.Range(.5f, 1), Random.Range(.5f, 1), Random.Range(.5f, 1));
		startTime = Time.time;
		this.time = time;
		// This x shift only moves the gizmo target line, not the vehicle.
		x = Random.Range(-.2f, .2f);
		position = transform.position;
		this.targetPosition = position;
		targetPosition.z = z;
		targetPosition.x += x;

		position.z = z - speed*time;
		transform.position = position;

	}
	
	void OnDrawGizmos()
	{
		if(Time.time < startTime + time)
		{
			Gizmos.color = color;
			Gizmos.DrawLine(transform.position + Vector3.right * x, targetPosition);
		}
	}

	void OnEnable()
	{
	  MobManager.instance.killMobs += DestroyMe;
	}
	
	void FixedUpdate()
	{
		position = rigidbody.position;
	 	// Only z is advanced, so the vehicle keeps its lane.
	 	position.z += speed*Time.fixedDeltaTime;
		rigidbody.MovePosition(position);
		
		if(transform.position.z < GameManager.instance.playerTransform.position.z - 15)
		  DestroyMe();
	}
	
	void DestroyMe()
	{
		Destroy(gameObject);
	}

	void OnDisable()
	{
	  // Guards the unsubscribe when the manager is destroyed first.
	  if(MobManager.instance != null)
		  MobManager.instance.killMobs -= DestroyMe;
	}
}
