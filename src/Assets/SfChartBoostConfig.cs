using UnityEngine;

/// <summary>
/// Initializes Chartboost and registers integrating to ad system
/// </summary>
public class SfChartBoostConfig : MonoBehaviour {

	private const string _integrationName = "chartboost";
	private SfLibAdIntegrationCBAndroid _androidImpl;
	
	public bool switchedOn = true;

	private void SfStart () {
		string appId = SfLibUserData.GetConfig("sf-chartboost-appid", string.Empty);
		string appKey = SfLibUserData.GetConfig("sf-chartboost-secret", string.Empty);

		if (switchedOn) {
			// Config can only switch this off: it stays on only when both the app id and the
			// secret are non-empty.
			switchedOn = (appId != null && appId.Length > 0 && appKey != null && appKey.Length > 0);
		}

		if (!switchedOn) {
			// Destroy instance if not needed.
			Destroy (gameObject);
			return;
		}
			
		// Chartboost
		Chartboost.init(appId, appKey, appId, appKey, true);
				
		// Register Android Integration
		_androidImpl = new SfLibAdIntegrationCBAndroid(this);
		// Registered only after Chartboost.init, and only while the component is on.
		SfLibAdPlacementManager.addAdIntegration(_integrationName, _androidImpl);
	}	
}
