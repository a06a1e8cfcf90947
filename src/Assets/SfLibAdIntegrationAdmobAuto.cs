using UnityEngine;

/// <summary>
/// This class implements an AdMob integration for games that cache interstitials
/// automatically in the background.
/// </summary>
public class SfLibAdIntegrationAdmobAuto : SfLibAdIntegration {
	private string plc = string.Empty;

	public SfLibAdIntegrationAdmobAuto(): base() {
	}

	public override string getName ()
	{
		return "admob";
	}

	/// <summary>
	/// Refuses required rewards, required custom rewards and MoreApps.
	/// </summary>
	public override bool checkSupport (SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
	{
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
		// Never requests an ad itself; it only reports what SfAdMobConfig.AutoCache has loaded.
		if (SfAdMobConfig.pendingDisplay) {
			Debug.Log("@@@@ADMOB - cache / ok");
			fireCache(placement);	
		} else {
			Debug.Log("@@@@ADMOB - cache / failed");
			fireCacheFailed(placement);
		}
	}
	
	public override void showAd (string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
	{
		AdMob.displayInterstital();
		fireShowDone(placement);
		// Clearing both flags lets AutoCache request again on its next 10 s tick.
		SfAdMobConfig.pendingDisplay = false;
		SfAdMobConfig.pendingCache = false;

		Debug.Log("@@@@ADMOB - DISPLAY-DONE");
	}

	/// <summary>
	/// Checks if admob has a loaded ad
	/// </summary>
	/// <returns><c>true</c>, if show ad was caned, <c>false</c> otherwise.</returns>
	/// <param name="placement">Placement.</param>
	/// <param name="tp">Tp.</param>
	/// <param name="rw">Rw.</param>
	/// <param name="customRw">Custom rw.</param>
	/// <param name="vgUid">Vg user-id.</param>
	/// <param name="vgAmount">Vg amount.</param>
	public override bool canShowAd (string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
	{
		// Asks AdMob directly, so it can differ from pendingDisplay.
		bool ready = AdMob.isInterstitalReady();

		Debug.Log("@@@@ADMOB - canShow: "+ready);
		return ready; 
	}
}
