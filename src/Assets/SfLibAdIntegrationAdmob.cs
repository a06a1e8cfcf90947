using UnityEngine;

/// <summary>
/// This class implements an AdMob integration for games that have no pre caching on AdMob.
/// </summary>
public class SfLibAdIntegrationAdmob : SfLibAdIntegration {
	/// <summary>
	/// True while a request is in flight, so repeated cacheAd calls don't send another.
	/// </summary>
	private bool requested;
	/// <summary>
	/// Only the latest placement is kept; load and failure report that one.
	/// </summary>
	private string plc = string.Empty;
	
	public SfLibAdIntegrationAdmob(): base() {
		// The AdMob events are static, so each instance hears every load result.
		AdMob.interstitialReceivedAdEvent += onAdLoaded;
		AdMob.interstitialFailedToReceiveAdEvent += onFailedToLoad;		
	}
	// Gets the name of the integration.
	public override string getName ()
	{
		return "admob";
	}
	
	public override bool checkSupport (SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
	{
		// Refuses required rewards, required custom rewards and MoreApps; everything else is
		// accepted.
		if (rw == SfAd.Rewards.Required) {
			return false;
		}
		if (customRw == SfAd.CustomRewards.Required) {
			return false;
		}
		if (tp == SfAd.AdType.MoreApps) {
			return false;
		}
		return true;
	}

	public override void cacheAd (string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
	{
		Debug.Log("@@@@ADMOB - cache");
		// the admob API will checke if its still loading the ad
		if (!AdMob.isInterstitalReady()) {
			if (!requested) {
				plc = placement;
				AdMob.requestInterstital(SfAdMobConfig._interstitialId, SfAdMobConfig._interstitialId);
				requested = true;		
			} else {
				// Still loading - the cache will be confirmed / failed on the OnAdLoaded/onFailedToLoad events.
			}
		} else {
			Debug.Log("    - we have cached version already....");
			plc = placement;
			requested = false; 
			fireCache(plc);
		}
	}
	
	public override void showAd (string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
	{
		Debug.Log("@@@@ADMOB - show");
		AdMob.displayInterstital();
		// Reported done right after display, without checking that an ad was ready.
		fireShowDone(placement);
		requested = false;
	}
	
	public override bool canShowAd (string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
	{
		bool ready = AdMob.isInterstitalReady();
		
		Debug.Log("@@@@ADMOB - canShow: "+ready);
		return ready; 
	}

	// AdMob event handling
	void onAdLoaded() {
		Debug.Log("@@@@ADMOB - loaded ("+plc+")");
		fireCache(plc);
		requested = false;
	}

	private void onFailedToLoad(string s) {
		Debug.Log("@@@@ADMOB - failed msg: "+s);
		fireCacheFailed(plc);
		requested = false;
	}

}
