// Stands in for the AdMob Android plugin: a plain stand-in, no ad network is reached.
// It keeps what the game gives it; a requested interstitial becomes ready (or fails when the host set no fill) and raises
// its event on the next frame, as the plugin answers from its native side through its manager object.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdMob {
	// Set by the host
	public static bool fill = true;
	public static string noFillReason = "no fill";

	// Read by the host
	public static string appId = null;
	public static string secondaryId = null;
	public static List<string> requests = new List<string>();
	public static List<string> interstitialsShown = new List<string>();
	public static string readyInterstitial = null;

	public static event Action interstitialReceivedAdEvent = null;
	public static event Action<string> interstitialFailedToReceiveAdEvent = null;

	public static void init(string appId, string secondaryId) {
		AdMob.appId = appId;
		AdMob.secondaryId = secondaryId;
	}

	public static void requestInterstital(string unitId, string secondaryUnitId) {
		requests.Add(unitId);
		GameObject manager = new GameObject("AdMobManager");
		UnityEngine.Object.DontDestroyOnLoad(manager);
		manager.AddComponent<AdMobManager>().unitId = unitId;
	}

	internal static void Answer(string unitId) {
		if (fill) {
			readyInterstitial = unitId;
			if (interstitialReceivedAdEvent != null) interstitialReceivedAdEvent();
		} else {
			if (interstitialFailedToReceiveAdEvent != null) interstitialFailedToReceiveAdEvent(noFillReason);
		}
	}

	public static bool isInterstitalReady() {
		return readyInterstitial != null;
	}

	public static void displayInterstital() {
		if (readyInterstitial == null) return;
		interstitialsShown.Add(readyInterstitial);
		readyInterstitial = null;
	}
}

public class AdMobManager : MonoBehaviour {
	public string unitId;

	void Update() {
		AdMob.Answer(unitId);
		Destroy(gameObject);
	}
}
