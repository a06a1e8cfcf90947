/*
 * Fuse notification integration registered as fuse-notify. It accepts every request, treats
 * caching as always successful, and on show asks Fuse to display its notifications. The
 * notification action event is only logged.
 */
using UnityEngine;

/// <summary>
/// SF Libary Ad Integration for Fuseboxx test of installed apps.
/// </summary>
public class SfLibAdIntegrationFuseboxxNotify : SfLibAdIntegration {

	public SfLibAdIntegrationFuseboxxNotify(): base() {
		FuseAPI.NotificationAction += onNotificationAction;
	}
	
	public override string getName () {
		return "fuse-notify";
	}
	
	public override bool checkSupport (SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		return true;
	}
	
	public override void cacheAd (string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		// Prompt cache always ready
		fireCache(placement);
	}
	
	/// <summary>
	/// fireShowDone is not tied to any Fuse callback, so completion is reported immediately after
	/// the display call.
	/// </summary>
	public override void showAd (string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		FuseAPI.DisplayNotifications();
		fireShowDone(placement);
	}
	
	public override bool canShowAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		return true;
	}
        
	// FUSEBOXX GLOBAL EVENT HANDLING

	private void onNotificationAction(string val) {
		Debug.Log("onNotificationAction");
	}
        
}
