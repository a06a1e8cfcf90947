using UnityEngine;

public class SfLibAdIntegrationFbLike : SfLibAdIntegration
{
	private string plc = string.Empty;
	private string facebookUrl = string.Empty;

	public SfLibAdIntegrationFbLike(string url)
	{
		facebookUrl = url;
	}

	public override string getName()
	{
		return "fb-like";
	}

	// REQUIRED: Checker for ad support
	public override bool checkSupport(SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
	{
		if (tp == SfAd.AdType.MoreApps) {
			return false;
		}

		// Once the user has accepted, this integration declines every further request.
		if(PlayerPrefs.GetInt("fb-like", 0) != 0)
		{
			return false;
		}

		return true;
	}

	// REQUIRED: Cache any ad with the placement value
	public override void cacheAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
	{
		fireCache(placement);
	}

	// REQUIRED: Show any ad with this placement slug
	public override void showAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
	{
		SfStandardDialog.QuickShowDialogYesNo("Like us on Facebook?" , "GET 25 COINS!! Have fun watching Dance Booth videos on Facebook - Have Fun?", "YES" , "No",
			new SfStandardDialog.DialogEvent(OnOK) , null); 

		FuseAPI.RegisterEvent("fb-like-show");
		
		// Show-done fires as the dialog opens, before the user answers.
		fireShowDone(placement);
	}

	// OPTIONAL: ask if it can be shown (eg. when on WiFi or similar)
	public override bool canShowAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
	{
		return true;
	}
	
	private void OnOK()
	{
		FuseAPI.RegisterEvent("fb-like-ok");

		Sparrow sf = Sparrow.GetInstance();

		if(sf != null)
		{
			// The reward, link and flag only happen when a Sparrow instance exists; otherwise the
			// prompt can be shown again.
			sf.VcReward(25, "fb-like");

			Application.OpenURL(facebookUrl);
			PlayerPrefs.SetInt("fb-like", 1);
		}	
	}
}
