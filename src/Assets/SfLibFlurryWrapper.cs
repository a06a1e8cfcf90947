using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// SlibFlurryWrapper an asthetic convenience wrapper around the FlurryPlugin which
/// is in this project as compiled Android *.java files.
/// </summary>
public class SfLibFlurryWrapper {	
	
	private static bool initDone = false;
	private static bool adsOn;
	
	private static string _appId;
	private static bool hasPaused;

	public static void StartSession(string appId) {
		Debug.Log("FLURRY ->"+appId);
		_appId = appId;
		FlurryAndroid.onStartSession(appId, false, false);
		initDone = true;
	}
	
	public static void ResumeSession() {
		// Restarts only after EndSession has run, reusing the stored app id.
		if (_appId != null && hasPaused) {
			StartSession(_appId);	
			hasPaused = false;
		}
	}
		
	public static bool IsEnabled() {
		return initDone;
	}

	public static bool AdsEnabled() {
		return adsOn;
	}

	public static void EndSession() {
		if (!initDone) {
			return;
		}
		// Marks the pause so that ResumeSession starts a new session.
		hasPaused = true;
		FlurryAndroid.onEndSession();
	}

	public static void TrackEvent(string eventName) {
		if (!initDone) {
			return;
		}
		Dictionary<string, string> props = new Dictionary<string, string>();
		TrackEvent(eventName, props);
	}
	
	public static void TrackEvent(string eventName, Dictionary<string, string> param) {
		// Logged even when the session was never started.
		Debug.Log("FLURRY event ->"+eventName);
		Sparrow sparrow = Sparrow.GetInstance();
		if (!initDone) {
			return;
		}
		if (sparrow == null) {
			return;
		}
		
		// Attach the vc balance and the app version to each event.
		param.Add("sf-vc", string.Empty+sparrow.VcGetAmount());
		param.Add("sf-appversion", sparrow.GetAppVersion());
			
		FlurryAndroid.logEvent(eventName, param);
	}
	
}
