/*
 * Ad integration that passes cache and show requests for a placement to the PlayHaven manager
 * published by SfPlayHavenConfig, and reports each one as done straight after the request.
 */
using UnityEngine;

public class SfLibAdIntegrationPlayHaven : SfLibAdIntegration{

	
	public override string getName(){
		return "playhaven";
	}
	
	/// <summary>
	/// Rejected only when rewards are required; every other request is accepted.
	/// </summary>
	public override bool checkSupport(SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount){
		
		//Don't show as the source of rewards
        if (rw == SfAd.Rewards.Required) {
            return false;
        }
		return true;
	}
	
	public override void cacheAd(string placement,SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount){
		Debug.Log("PH - cacheAd");
		// Uses SfPlayHavenConfig._phm, which SfPlayHavenConfig sets before it registers this
		// integration.
		SfPlayHavenConfig._phm.ContentPreloadRequest(placement);
        fireCache(placement);
	}
	
	public override void showAd(string placement,SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount){
		Debug.Log("PH - showAd");
		SfPlayHavenConfig._phm.ContentRequest(placement);
        fireShowDone(placement);
	}

    public override bool canShowAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		return true;
	}

}
