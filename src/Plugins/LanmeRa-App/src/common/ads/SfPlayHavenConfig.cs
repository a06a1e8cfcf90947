/*
 * Configures the PlayHaven manager on a child object with the stored token and secret, then
 * registers the PlayHaven ad integration. If the component is disabled or unconfigured, it
 * destroys its object instead.
 */
using UnityEngine;

public class SfPlayHavenConfig : MonoBehaviour {
		
	public bool switchedOn = true;
	private string _integrationName = "playhaven";
	//Support
	public static PlayHavenManager _phm;

    private void SfStart()
    {
        string appToken = SfLibUserData.GetConfig("sf-playhaven-appid", string.Empty);
        string signatureToken = SfLibUserData.GetConfig("sf-playhaven-secret", string.Empty);

        Debug.Log("T: " + appToken);
        Debug.Log("S: " + (string.IsNullOrEmpty(signatureToken) ? "empty" : "set"));

        if (switchedOn == true)
        {
            // An inspector value of false stays false. Otherwise the switch stays on only when
            // both the token and the secret are non-empty.
            switchedOn = (appToken != null && appToken.Length > 0 && signatureToken != null && signatureToken.Length > 0);
        }

		if(switchedOn){
			Transform phmTransform = transform.FindChild("PlayHavenManager");
			// _phm is static so SfLibAdIntegrationPlayHaven can reach the manager, and the child
			// named PlayHavenManager is activated only after it holds the credentials.
			_phm = phmTransform.GetComponent<PlayHavenManager>();
            _phm.tokenAndroid = appToken;
            _phm.secretAndroid = signatureToken;

			phmTransform.gameObject.SetActive(true);
		}
		
		if(!switchedOn || _phm == null){
			Destroy(gameObject);
			return;
		}
		
		SfLibAdPlacementManager.addAdIntegration(_integrationName, new SfLibAdIntegrationPlayHaven());
	}
}
