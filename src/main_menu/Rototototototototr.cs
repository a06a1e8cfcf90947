using UnityEngine;

public class Rototototototototr : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Spins about world y at 10 degrees per second, overwriting any other rotation.
		transform.rotation = Quaternion.Euler(new Vector3(0,10*Time.time,0));
	}
}
