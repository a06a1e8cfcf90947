/*
 * Connects FuseAPI ads to the ad placement system's integration interface. The constructor
 * subscribes to static FuseAPI events, so each new instance adds another set of handlers.
 * Interstitials are cached asynchronously: cacheAd stores the placement and asks FuseAPI whether
 * an ad is available, and onAdAvailabilityResponse then reports success or failure for that stored
 * placement. Other ad types are reported cached at once and are shown as the more-games screen.
 */
using UnityEngine;

public class AdIntegrationFuseboxx : SfLibAdIntegration
{
	/// <summary>
	/// Only the latest interstitial placement is held, so overlapping cache requests are all
	/// answered against whichever placement was stored last.
	/// </summary>
	private string plc = string.Empty;
	
	public AdIntegrationFuseboxx()
	{
		FuseAPI.AdAvailabilityResponse += onAdAvailabilityResponse;
		FuseAPI.AdClicked += onAdClicked;
		FuseAPI.AdDisplayed += onAdDisplayed;
		FuseAPI.AdWillClose += onAdWillClose;
		FuseAPI.OverlayWillClose += onOverlayWillClose;
	}
	
	// REQUIRED: Checker for ad support
	public override bool checkSupport(SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
	{
		if(rw == SfAd.Rewards.Required)
		{
			return false;
		}

		if(customRw == SfAd.CustomRewards.Required)
		{
			return false;
		}
	
		return true;
	}
	
	// REQUIRED: Cache any ad with the placement value
	public override void cacheAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
	{
		if(tp == SfAd.AdType.Interstitial)
		{
			plc = placement;
			FuseAPI.CheckAdAvailable();
		}
		else
		{
			fireCache(placement);
		}
	}
	
	// REQUIRED: Show any ad with this placement slug
	public override void showAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
	{
		if(tp == SfAd.AdType.Interstitial)
		{
			FuseAPI.ShowAd();
		}
		else
		{
			FuseAPI.DisplayMoreGames();
		}

		// Show completion is reported right after the FuseAPI call, without waiting for the
		// display or close events.
		fireShowDone(placement);
	}
	
	public override string getName()
	{
		return "fuseOLD";
	}
	
	// OPTIONAL: ask if it can be shown (eg. when on WiFi or similar)
	public override bool canShowAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
	{
		return true;
	}

	void onOverlayWillClose()
	{
		Debug.Log ("onOverlayWillClose");
	}
	
	void onAdAvailabilityResponse(int adNr, int errorNr)
	{
		// An answer of 1 or more counts as available; the error number is not checked.
		if(adNr >= 1)
		{
			fireCache(plc);
		}
		else
		{
			fireCacheFailed(plc);
		}
		
		Debug.Log("onAdAvailabilityResponse");
	}
	
	void onAdClicked()
	{
		Debug.Log ("onAdClicked");
	}
	
	void onAdDisplayed()
	{
		Debug.Log ("onAdDisplayed");
	}
	
	void onAdWillClose()
	{
		Debug.Log ("onAdWillClose");
	}
}
