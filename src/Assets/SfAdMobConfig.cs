using UnityEngine;
using System.Collections;

/// <summary>
/// Using SF versions we store Application id and Interstitial id in configuration.
/// </summary>
public class SfAdMobConfig : MonoBehaviour {

	private string gameId;
	private string interstitialId;

	public static bool pendingDisplay;
	public static bool pendingCache;

	public static string _interstitialId = null;

	public bool switchedOn = true;
	private string _integrationName = "admob";

	/// <summary>
	/// Initializes AdMob then registers the integration with the Sparrow ad system.
	/// </summary>
	private void SfStart () {
		// Either id empty, or switchedOn false, destroys this object and registers no integration.
		gameId = SfLibUserData.GetConfig("sf-admob-appid", string.Empty);
		interstitialId = SfLibUserData.GetConfig("sf-admob-secret", string.Empty);

		// Any non-empty value turns auto caching on, whatever its text.
		bool doAutoCache = (SfLibUserData.GetConfig("sf-admob-autocache", string.Empty).Length > 0) ;

		// If switched off by script attribute then destroy GameObject then staying around.
		if (!switchedOn || gameId.Length == 0 || interstitialId.Length == 0) {
			// Game Id or Ad Unit Key not provided. stay dead.
			Destroy (gameObject);
			return;
		}

		if (doAutoCache) {
			// register auto cache callbacks here.
			AdMob.interstitialReceivedAdEvent += onAdLoaded;
			AdMob.interstitialFailedToReceiveAdEvent += onFailedToLoad;		
		}
		// store the ad id statically for now.
		_interstitialId = interstitialId;

		// Configure AdMob
		AdMob.init(gameId, string.Empty);

		if (doAutoCache) {
			SfLibAdPlacementManager.addAdIntegration(_integrationName, new SfLibAdIntegrationAdmobAuto());
			StartCoroutine(AutoCache());
		} else {
			// Register
			SfLibAdPlacementManager.addAdIntegration(_integrationName, new SfLibAdIntegrationAdmob());
		}
	}

	/// <summary>
	/// Every 10 s, requests an interstitial unless one is loading or loaded and unshown; the
	/// handlers and the auto integration's showAd clear the flags.
	/// </summary>
	private IEnumerator AutoCache()
	{
		while (true)
		{
			Debug.Log("@@@@ADMOB - AUTO CACHE analyzing..............");
			if (!pendingCache && !pendingDisplay) {
				Debug.Log("@@@@ADMOB - AUTO CACHE REQUESTED");
				AdMob.requestInterstital(_interstitialId, _interstitialId);
				pendingCache = true;
				pendingDisplay = false;
			}
			yield return new WaitForSeconds(10);
		}
	}

	private void onAdLoaded() {
		Debug.Log("@@@@ADMOB - loaded");
		// pendingDisplay makes the auto integration's cacheAd report success.
		pendingDisplay = true;
		pendingCache = false;
	}

	private void onFailedToLoad(string s) {
		Debug.Log("@@@@ADMOB - failed msg: "+s);
		pendingDisplay = false;
		pendingCache = false;
	}
}
