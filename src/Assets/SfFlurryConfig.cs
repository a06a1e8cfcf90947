/*
 * Starts a Flurry session with the configured app id when switched on. An empty or missing id
 * turns the component off, and it destroys its GameObject.
 */
using UnityEngine;

public class SfFlurryConfig : MonoBehaviour {

	private const string _integrationName = "flurry";

	private string AppId;
	public bool switchedOn = true;
	
	private void SfStart () {
		if (switchedOn) {
			// Just do stuff
			AppId = SfLibUserData.GetConfig("sf-flurry-appid", string.Empty);
			if (AppId != null && AppId.Length > 0) {
				SfLibFlurryWrapper.StartSession(AppId);
			} else {
				switchedOn = false;	
			}
		}
		if (!switchedOn) {
			// Destroy instance if not needed.
			Destroy (gameObject);
			return;		
		}
	}
}
