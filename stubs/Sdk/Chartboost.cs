// Stands in for the Chartboost SDK (Chartboost, ChartboostAndroid, ChartboostAndroidManager): a plain stand-in, no ad network is reached.
// It keeps what the game gives it; a cached interstitial or more-apps page becomes available (or fails when the host set no fill) and raises its event.
using System;
using System.Collections.Generic;

public class Chartboost {
	// Read by the host: the arguments of the last init
	public static string[] initIds = null;
	public static bool initFlag = false;
	public static int initCalls = 0;

	public static void init(string appId, string appKey, string otherAppId, string otherAppKey, bool flag) {
		initIds = new string[] { appId, appKey, otherAppId, otherAppKey };
		initFlag = flag;
		initCalls++;
	}
}

public class ChartboostAndroid {
	// Set by the host
	public static bool fill = true;

	// Read by the host
	public static List<string> cachedInterstitials = new List<string>();
	public static bool moreAppsCached = false;
	public static List<string> interstitialsShown = new List<string>();
	public static int moreAppsShown = 0;

	public static void cacheInterstitial(string location) {
		if (fill) {
			if (!cachedInterstitials.Contains(location)) cachedInterstitials.Add(location);
			ChartboostAndroidManager.RaiseCacheInterstitial(location, true);
		} else {
			ChartboostAndroidManager.RaiseCacheInterstitial(location, false);
		}
	}

	public static bool hasCachedInterstitial(string location) {
		return cachedInterstitials.Contains(location);
	}

	public static void showInterstitial(string location) {
		if (!cachedInterstitials.Remove(location)) return;
		interstitialsShown.Add(location);
	}

	public static void cacheMoreApps() {
		if (fill) moreAppsCached = true;
		ChartboostAndroidManager.RaiseCacheMoreApps(fill);
	}

	public static bool hasCachedMoreApps() {
		return moreAppsCached;
	}

	public static void showMoreApps() {
		if (!moreAppsCached) return;
		moreAppsCached = false;
		moreAppsShown++;
	}
}

public class ChartboostAndroidManager {
	public static event Action<string> didCacheInterstitialEvent = null;
	public static event Action<string> didFailToCacheInterstitialEvent = null;
	public static event Action didCacheMoreAppsEvent = null;
	public static event Action didFailToCacheMoreAppsEvent = null;

	internal static void RaiseCacheInterstitial(string location, bool cached) {
		Action<string> handler = cached ? didCacheInterstitialEvent : didFailToCacheInterstitialEvent;
		if (handler != null) handler(location);
	}

	internal static void RaiseCacheMoreApps(bool cached) {
		Action handler = cached ? didCacheMoreAppsEvent : didFailToCacheMoreAppsEvent;
		if (handler != null) handler();
	}
}
