using UnityEngine;

public class ResetToTargetCamera : MonoBehaviour {
	
	public Transform target;
	
	// Use this for initialization
	void Start () {
		// Copies target's world pose once. target must be assigned.
		transform.position = target.position;
		transform.rotation = target.rotation;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
