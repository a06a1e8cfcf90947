// Stands in for the Vungle Android plugin (VungleAndroid, VungleAndroidManager): a plain stand-in, no video is played.
// It keeps what the game gives it; a shown video reports its watched length through onVungleViewEvent.
using System;
using System.Collections.Generic;

public class VungleAndroid {
	public class Show {
		public bool incentivized, showClose;
		public double watched, length;
	}

	// Set by the host
	public static bool fill = true;
	public static double videoLength = 15;
	public static double skipAfter = -1; // below 0: watched to the end

	// Read by the host
	public static string appId = null;
	public static List<Show> shown = new List<Show>();

	public static void init(string appId) {
		VungleAndroid.appId = appId;
	}

	public static bool isVideoAvailable() {
		return appId != null && fill;
	}

	public static void displayAdvert() {
		Play(false, true);
	}

	public static void displayIncentivizedAdvert(bool showClose) {
		Play(true, showClose);
	}

	private static void Play(bool incentivized, bool showClose) {
		if (!isVideoAvailable()) return;
		Show s = new Show();
		s.incentivized = incentivized;
		s.showClose = showClose;
		s.length = videoLength;
		s.watched = skipAfter < 0 ? videoLength : Math.Min(skipAfter, videoLength);
		shown.Add(s);
		VungleAndroidManager.RaiseView(s.watched, s.length);
	}
}

public class VungleAndroidManager {
	public static event Action<double, double> onVungleViewEvent = null;

	internal static void RaiseView(double watched, double length) {
		if (onVungleViewEvent != null) onVungleViewEvent(watched, length);
	}
}
