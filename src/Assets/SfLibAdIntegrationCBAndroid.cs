/*
 * Adapts Chartboost on Android to the ad integration contract. cacheAd either reports an already
 * cached ad at once or starts a Chartboost cache call, and the Chartboost events subscribed in the
 * constructor later report success or failure. When a Sparrow instance reports no connection,
 * caching fails at once and showing does nothing; without a Sparrow instance, the connection check
 * is skipped.
 */
using UnityEngine;

/// <summary>
/// Chartboost android ad integration for SfLibAdIntegration.
/// </summary>
public class SfLibAdIntegrationCBAndroid : SfLibAdIntegration {

	/// <summary>
	/// Placement of the most recent more-apps cache request. The more-apps events carry no
	/// location, so they report against this value, and a second request made before the event
	/// arrives overwrites it.
	/// </summary>
	private string lastMoreAppsCachePlacement;
	private string checkPlacement;

	private SfChartBoostConfig _config;

	public SfLibAdIntegrationCBAndroid(SfChartBoostConfig config) {
		_config = config;

		ChartboostAndroidManager.didFailToCacheMoreAppsEvent += didFailToLoadMoreAppsEvent;
		ChartboostAndroidManager.didCacheInterstitialEvent += didCacheInterstitialEvent;
		ChartboostAndroidManager.didCacheMoreAppsEvent += didCacheMoreAppsEvent;
		ChartboostAndroidManager.didFailToCacheInterstitialEvent += didFailToLoadInterstitialEvent;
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
		// Every type other than Interstitial, including MoreApps, goes to the single more-apps
		// cache.
		if (tp == SfAd.AdType.Interstitial) {
			if (ChartboostAndroid.hasCachedInterstitial(placement)) {
				fireCache(placement);
			} else {
				ChartboostAndroid.cacheInterstitial(placement);
			}
		} else {
			if (ChartboostAndroid.hasCachedMoreApps()) {
				fireCache(placement);
			} else {
				lastMoreAppsCachePlacement = placement;
				ChartboostAndroid.cacheMoreApps();
			}
		}
	}
	
	/// <summary>
	/// When offline, this returns without calling fireShowDone, so no completion is reported for
	/// that request.
	/// </summary>
	public override void showAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		if (Sparrow.GetInstance() != null) {
			if (!Sparrow.GetInstance().IsInternetConnected()) {
				return;	
			}
		}
		if (tp == SfAd.AdType.Interstitial) {
			ChartboostAndroid.showInterstitial(placement);
			fireShowDone(placement);
		} else {
			ChartboostAndroid.showMoreApps();
			fireShowDone(placement);
		}
			
	}
	
	/// <summary>
	/// Depends only on connectivity, not on whether anything is cached; returns true when there is
	/// no Sparrow instance.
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

	#region Chartboost event handling
	
	private void didFailToLoadMoreAppsEvent() {
		Debug.Log("didFailToLoadMoreAppsEvent");
		fireCacheFailed(lastMoreAppsCachePlacement);
	}

	private void didCacheInterstitialEvent(string location) {
		Debug.Log("didCacheInterstitialEvent");
		fireCache(location);
	}

	private void didCacheMoreAppsEvent() {
		Debug.Log("didCacheMoreAppsEvent");
		fireCache(lastMoreAppsCachePlacement);
	}

	private void didFailToLoadInterstitialEvent(string location) {
		Debug.Log("didFailToLoadInterstitialEvent");
		fireCacheFailed(location);
	}

	#endregion
}
