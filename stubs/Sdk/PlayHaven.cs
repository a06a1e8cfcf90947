// Stands in for the PlayHaven SDK's PlayHavenManager: a plain stand-in, no content is fetched or shown.
// It keeps the placements the game requests in public static lists.
using System.Collections.Generic;

public class PlayHavenManager : UnityEngine.MonoBehaviour {
	public string tokenAndroid;
	public string secretAndroid;

	// Read by the host
	public static List<string> preloadRequests = new List<string>();
	public static List<string> contentRequests = new List<string>();

	public void ContentPreloadRequest(string placement) {
		preloadRequests.Add(placement);
	}

	public void ContentRequest(string placement) {
		contentRequests.Add(placement);
	}
}
