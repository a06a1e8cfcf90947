/*
 * Chartboost integration for iOS whose cacheAd and showAd perform only the Sparrow connectivity
 * check. Caching while offline reports failure; otherwise neither method calls Chartboost or fires
 * a result. HookEvents and ReleaseEvents have empty bodies, so nothing here subscribes the
 * handlers below, which map Chartboost callbacks to fireCache, fireCacheFailed and fireShowDone.
 */
using UnityEngine;

/// <summary>
/// Chartboost ios ad integration for SfLibAdIntegration.
/// </summary>
public class SfLibAdIntegrationCBiOS : SfLibAdIntegration {
	
	private string lastMoreAppsCachePlacement;
	
	public SfLibAdIntegrationCBiOS() {
		HookEvents();
	}
	
	public override string getName() {
		return "chartboost";
	}
	
	public override bool checkSupport(SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		if (rw == SfAd.Rewards.Required) {
			return false;
		}
		return true;
	}
	
	public override void cacheAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		if (Sparrow.GetInstance() != null) {
			if (!Sparrow.GetInstance().IsInternetConnected()) {
				fireCacheFailed(placement);
				return;	
			}
		}
	}
	
	public override void showAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		Debug.Log("Chart boost show ad!");
		if (Sparrow.GetInstance() != null) {
			if (!Sparrow.GetInstance().IsInternetConnected()) {
				return;	
			}
		}
	}
	
	/// <summary>
	/// Uses the same connectivity-only rule as the Android variant: false only when a Sparrow
	/// instance reports no connection.
	/// </summary>
	public override bool canShowAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		if (Sparrow.GetInstance() != null) {
			if (Sparrow.GetInstance().IsInternetConnected()) {
				return true;
			} else {
				return false;
			}
		} else {
			return true;
		}
	}
	
	void HookEvents() {
	}
	
	void ReleaseEvents() {
	}
	
	void didFailToLoadInterstitialEvent(string location) {
		fireCacheFailed(location);
	}
	
	/// <summary>
	/// Matches the reason string exactly and case-sensitively: "click", "dismiss" and "close" go to
	/// their handlers with an empty location, and any other reason is ignored. Only dismiss leads
	/// to fireShowDone, and it does so with an empty placement.
	/// </summary>
	void didFinishInterstitialEvent(string reason) {
		if (reason.Equals("click")) {
			didClickInterstitialEvent(string.Empty);
		} else if (reason.Equals("dismiss")) {
			didDismissInterstitialEvent(string.Empty);
		} else if (reason.Equals("close")) {
			didCloseInterstitialEvent(string.Empty);
		}
	}
	
	void didDismissInterstitialEvent(string location) {
		fireShowDone(location);
	}
	
	void didCloseInterstitialEvent(string location) {
	}
	
	void didClickInterstitialEvent(string location) {
	}
	
	void didCacheInterstitialEvent(string location) {
		fireCache(location);
	}
	
	void didFailToLoadMoreAppsEvent() {
		fireCacheFailed(lastMoreAppsCachePlacement);
	}
	
	void didFinishMoreAppsEvent(string param) {
	}
	
	void didCacheMoreAppsEvent() {
		fireCache(lastMoreAppsCachePlacement);
	}
	
}
