/*
 * Fuse interstitial and more-games integration. Caching an interstitial stores the placement and
 * asks Fuse whether an ad is available; the AdAvailabilityResponse event then reports cache
 * success or failure against that stored placement. Other types count as cached at once. showAd
 * fires show-done right after calling Fuse, without waiting for a display or close event.
 */
using UnityEngine;

/// <summary>
/// SF Libary Ad Integration for Fuseboxx advertising.
/// </summary>
public class SfLibAdIntegrationFuseboxx : SfLibAdIntegration {

	/// <summary>
	/// Only one interstitial availability check is tracked. A second cacheAd before the response
	/// replaces the placement that the response is reported for.
	/// </summary>
	private string plc = string.Empty;

	public SfLibAdIntegrationFuseboxx(): base() {
		FuseAPI.AdAvailabilityResponse += onAdAvailabilityResponse;
		FuseAPI.AdClicked += onAdClicked;
		FuseAPI.AdDisplayed += onAdDisplayed;
		FuseAPI.AdWillClose += onAdWillClose;
		FuseAPI.OverlayWillClose += onOverlayWillClose;
	}
	
	public override string getName () {
		return "fuse";
	}
	
	public override bool checkSupport (SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		if (rw == SfAd.Rewards.Required) {
			return false;
		}
		if (customRw == SfAd.CustomRewards.Required) {
			return false;
		}
		return true;
	}
	
	public override void cacheAd (string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		if (tp == SfAd.AdType.Interstitial) {
			plc = placement;
			FuseAPI.CheckAdAvailable();
		} else {
			// Prompt cache always ready
			fireCache(placement);
		}
	}
	
	public override void showAd (string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		if (tp == SfAd.AdType.Interstitial) {
			FuseAPI.ShowAd();
		} else {
			FuseAPI.DisplayMoreGames();
		}
		fireShowDone(placement);
	}
	
	public override bool canShowAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		return true;
	}


	// FUSEBOXX GLOBAL EVENT HANDLING
	
	void onOverlayWillClose() {
	}
	
	/// <summary>
	/// Any adNr of 1 or more counts as available; errorNr is not examined.
	/// </summary>
	void onAdAvailabilityResponse(int adNr, int errorNr) {
		if (adNr >= 1) {
			fireCache(plc);
		} else {
			fireCacheFailed(plc);	
		}
	}
	
	void onAdClicked() {
		// do nothing
	}
	
	void onAdDisplayed() {
		// do nothing
	}
	
	void onAdWillClose() {
		// do nothing
	}
	

}
