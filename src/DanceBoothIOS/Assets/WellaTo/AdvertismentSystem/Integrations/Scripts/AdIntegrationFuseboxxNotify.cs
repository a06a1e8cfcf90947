using UnityEngine;

public class AdIntegrationFuseboxxNotify : SfLibAdIntegration
{
	public AdIntegrationFuseboxxNotify()
	{
		FuseAPI.NotificationAction += onNotificationAction;
	}
	
	public override string getName()
	{
		return "fuseNotiOLD";
	}
	
	// REQUIRED: Checker for ad support
	public override bool checkSupport(SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
	{
		return true;
	}
	
	// REQUIRED: Cache any ad with the placement value
	public override void cacheAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
	{
		// Nothing is preloaded, so caching reports success at once.
		fireCache(placement);
	}
	
	// REQUIRED: Show any ad with this placement slug
	public override void showAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
	{
		// Show-done is reported as soon as the notifications are requested, not after the user
		// acts on them.
		FuseAPI.DisplayNotifications();
		fireShowDone(placement);
	}
	
	// OPTIONAL: ask if it can be shown (eg. when on WiFi or similar)
	public override bool canShowAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
	{
		return true;
	}

	void onNotificationAction(string val)
	{
		Debug.Log ("onNotificationAction");
	}
}
