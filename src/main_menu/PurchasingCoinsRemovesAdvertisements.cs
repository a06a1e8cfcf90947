using UnityEngine;

public class PurchasingCoinsRemovesAdvertisements : MonoBehaviour {

	float s;
	
	// Use this for initialization
	void Start () {
		// Base scale is captured once. Update pulses it between 0.95 and 1.05 of it until any
		// purchase hides the object.
		s = transform.localScale.x;
		if(PlayerPreferences.purchasedAnythingEver)
			gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		if(PlayerPreferences.purchasedAnythingEver)
			gameObject.SetActive(false);
		else
			transform.localScale = (Mathf.Cos(Time.time*2)*0.05f + 1 )* s * Vector3.one;
	}
}
