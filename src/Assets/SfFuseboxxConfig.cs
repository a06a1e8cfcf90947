/*
 * When the sf-fuse-enabled config is non-empty, registers both Fuse integrations and sets
 * isFuseAPIReady: interstitial and more-games under "fuse", notifications under "fuse-notify".
 * Otherwise it destroys its GameObject.
 */
using UnityEngine;


public class SfFuseboxxConfig : MonoBehaviour {

	private static bool initSettingsDone = false;
	public static bool isFuseAPIReady = false;
	
	private string _integrationName = "fuse";
	private string _integrationNamePrompt = "fuse-notify";

	private void SfStart() {
		if (SfLibUserData.GetConfig("sf-fuse-enabled", string.Empty).Length > 0) {
			SfLibAdPlacementManager.addAdIntegration(_integrationName,			new SfLibAdIntegrationFuseboxx());
			SfLibAdPlacementManager.addAdIntegration(_integrationNamePrompt,	new SfLibAdIntegrationFuseboxxNotify());
			isFuseAPIReady = true;
		} else {
			Destroy (gameObject);
			return;
		}
	}
}
