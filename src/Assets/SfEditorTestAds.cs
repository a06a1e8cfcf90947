/*
 * Registers the editor test ad integration only when the component is switched on and Sparrow
 * reports development mode. Otherwise the GameObject destroys itself.
 */
using UnityEngine;

/// <summary>
/// Sf editor test ads.
/// </summary>
public class SfEditorTestAds : MonoBehaviour {

	public Transform prefabTestAd;
	
	public bool switchedOn = true;
	public int vcReward = 10;
	private const string _integrationName = "editor";
		
	private void SfStart() {
		
		bool devMode = false;
		
		if ((Sparrow.GetInstance() != null)) {
			devMode = Sparrow.GetInstance().developmentMode;	
		}
		
		// With no Sparrow instance, devMode stays false, so the object is destroyed.
		if (!(switchedOn && devMode)) {
			// Destroy instance if not needed.
			Destroy (gameObject);
			return;
		}
				
		SfLibAdPlacementManager.addAdIntegration(_integrationName, new SfLibAdIntegrationEditor(this));
		
	}
}
