using UnityEngine;

public class ZoomAnimation : MonoBehaviour {
	
	float StartSize;
	
	// Use this for initialization
	void Start () {
		StartSize = transform.localScale.x;
	}
	
	// Update is called once per frame
	void Update () {
		// Scale pulses between 1.05 and 1.15 of the start x scale, about 1.27 times a second.
		transform.localScale = Vector3.one*(StartSize * (1+0.05f*(2+Mathf.Sin(Time.time*8))));
	}
}
