/*
 * Reads the Vungle settings from stored config, publishes them as statics for the Vungle
 * integrations, initialises the Vungle Android plugin with the app id and registers a plain and a
 * prompt integration. If the app id is empty or switchedOn is false, the object is destroyed
 * before anything is set.
 */
using UnityEngine;
using System.Resources;

public class SfVungleConfig : MonoBehaviour {

    /// <summary>
    /// Static copies for use elsewhere, filled in SfStart. The ##vc-name##, ##vg-name## and
    /// ##amount## placeholders in these texts are not replaced in this class.
    /// </summary>
    public static string _confirmVCTitle;
    public static string _confirmVCDescription;
    public static string _confirmVGTitle;
    public static string _confirmVGDescription;
    public static string _confirmYes;
    public static string _confirmNo;
    public bool switchedOn = true;
    public static int _vcReward = 10;
    /// <summary>
    /// Cleared only when sf-vungle-showclose reads exactly "false"; any other value, or the "true"
    /// default passed for the key, leaves it true.
    /// </summary>
    public static bool _showClose = true;
    public int vcReward = 10;
    public string confirmVCTitle = "Earn ##vc-name##?";
    public string confirmVCDescription = "Would you like to watch a short video to earn ##amount## ##vc-name##?";
    public string confirmVGTitle = "Earn a reward?";
    public string confirmVGDescription = "Would you like to watch a short video to earn ##amount## ##vg-name##(s)?";
    public string confirmYes = "Yes";
    public string confirmNo = "No";
    private string _integrationName = "vungle";
    private string _integrationNamePrompt = "vungle-prompt";
		

    private void SfStart() {
        
        string appToken = SfLibUserData.GetConfig("sf-vungle-appid", string.Empty );
		
		if(!switchedOn || appToken == null|| appToken.Length == 0){
			Destroy(gameObject);
			return;
		}
        if (SfLibUserData.GetConfig("sf-vungle-showclose", "true") == "false") {
            _showClose = false;
        }
		
		// Each inspector value is passed as the default for its config key, so vcReward starts
		// from 10 unless it was changed in the inspector.
		vcReward = SfLibUserData.GetConfigInt ("sf-vungle-reward", vcReward);
		confirmVCTitle = SfLibUserData.GetConfig("sf-vungle-vctitle", confirmVCTitle);
		confirmVCDescription = SfLibUserData.GetConfig("sf-vungle-vcdescr", confirmVCDescription);
		confirmVGTitle = SfLibUserData.GetConfig("sf-vungle-vgtitle", confirmVGTitle);
		confirmVGDescription = SfLibUserData.GetConfig("sf-vungle-vgdescr", confirmVGDescription);
		confirmYes = SfLibUserData.GetConfig("sf-vungle-confirm", confirmYes);
		confirmNo = SfLibUserData.GetConfig("sf-vungle-cancel", confirmNo);


		//return custom config to other parts of the SDK
		_vcReward = vcReward;
		_confirmVCTitle = confirmVCTitle;
		_confirmVCDescription = confirmVCDescription;
		_confirmVGTitle = confirmVGTitle;
		_confirmVGDescription = confirmVGDescription;
		_confirmYes = confirmYes;
		_confirmNo = confirmNo;
		
		// The plugin is initialised with the app id before the integrations are registered.
		VungleAndroid.init (appToken);
		SfLibAdPlacementManager.addAdIntegration(_integrationNamePrompt, new SfLibAdIntegrationVunglePrompt());
		SfLibAdPlacementManager.addAdIntegration(_integrationName, new SfLibAdIntegrationVungle());
	}

}
