/*
 * Stays across scene loads and, on SfStart, gets the Sparrow instance and registers a
 * Facebook-like integration named "fb-like" with the configured page URL.
 */
using UnityEngine;

public class FbLikeConfig : MonoBehaviour {
	private string _integrationName = "fb-like";
	public string facebookUrl = "http://www.facebook.com/pages/example-page/000000000000000";
	public static  string _interstitialId = null;

	public static bool pendingDisplay;
	public static bool pendingCache;
	
	void Awake()
	{
		DontDestroyOnLoad(this);
	}

	void SfStart()
	{
		Sparrow.GetInstance();
		
		SfLibAdPlacementManager.addAdIntegration(_integrationName, new SfLibAdIntegrationFbLike(facebookUrl));
	}
}
