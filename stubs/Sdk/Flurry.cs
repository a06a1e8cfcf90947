// Stands in for the Flurry Android analytics plugin (FlurryAndroid): a plain stand-in, nothing is sent anywhere.
// It keeps the sessions and the logged events with their parameters, in order.
using System.Collections.Generic;

public class FlurryAndroid {
	public class LoggedEvent {
		public string name;
		public Dictionary<string, string> parameters;
		public bool inSession;
	}

	// Read by the host
	public static string appId = null;
	public static bool sessionOpen = false;
	public static int sessionsStarted = 0;
	public static int sessionsEnded = 0;
	public static List<LoggedEvent> events = new List<LoggedEvent>();

	public static void onStartSession(string appId, bool flag1, bool flag2) {
		FlurryAndroid.appId = appId;
		sessionOpen = true;
		sessionsStarted++;
		UnityEngine.Debug.Log("Flurry: session started");
	}

	public static void onEndSession() {
		sessionOpen = false;
		sessionsEnded++;
		UnityEngine.Debug.Log("Flurry: session ended");
	}

	public static void logEvent(string name, Dictionary<string, string> parameters) {
		LoggedEvent e = new LoggedEvent();
		e.name = name;
		e.parameters = parameters == null ? new Dictionary<string, string>() : new Dictionary<string, string>(parameters);
		e.inSession = sessionOpen;
		events.Add(e);
	}
}
