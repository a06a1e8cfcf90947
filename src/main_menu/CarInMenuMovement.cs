/*
 * Gives a menu car a gentle floating sway by offsetting its local position and rotation with sine
 * waves of time around where it started. It runs only when no GameManager exists in the scene, so
 * the same car stays still during play.
 */
using UnityEngine;

public class CarInMenuMovement : MonoBehaviour {
	
	private Vector3 startPosition;
	
	WheelBehaviour[] Wheels;
	
	void Start()
	{
		startPosition = transform.localPosition;
		
		if(GameObject.FindObjectOfType(typeof(GameManager))==null)
			enabled = true;
		else
		 	enabled = false;
	}
	
	
	void FixedUpdate(){
		GetComponent<CarBehaviour>().shadow.localRotation = Quaternion.identity;
		
		transform.localPosition = startPosition + 
			 	( 
				0.2f * Vector3.forward * Mathf.Sin(Time.time*0.2f)
				+ Vector3.up * (0.0035f* Mathf.Sin(Time.time*2.03f) - 0.0155f)
				+ Vector3.right * (0.0435f * Mathf.Sin(Time.time*1.2f) * Mathf.Sin(Time.time *0.33f) )
				);	
			
		transform.localRotation = Quaternion.Euler(new Vector3(Mathf.Sin(Time.time*1.33f)*0.7f, 
			Mathf.Sin(Time.time*1.13f)*0.4f, Mathf.Sin(Time.time*1.05f)*0.5f  ));	 
			
	}
}
