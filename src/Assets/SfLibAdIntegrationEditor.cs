/*
 * Editor test integration that accepts every request and reports each cache as done at once.
 * Showing an interstitial instantiates the test ad prefab and hands its TestAdUnit the placement
 * and reward data. The unit calls forwardShowDone when it is destroyed, which is when fireShowDone
 * happens.
 */
using UnityEngine;

// Editor/test implementation of the ad-integration.
public class SfLibAdIntegrationEditor : SfLibAdIntegration {
	private SfEditorTestAds _testAds;
	
	public SfLibAdIntegrationEditor(SfEditorTestAds testAds) {
		_testAds = testAds;
	}
	
	public override string getName ()
	{
		return "editor";
	}
		
	public override bool checkSupport(SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		return true;
	}
		
	public override void cacheAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		fireCache(placement);
	}
		
	public override void showAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		if (tp == SfAd.AdType.Interstitial) {
			Transform testAd = Object.Instantiate(_testAds.prefabTestAd) as Transform;
			TestAdUnit unit = testAd.gameObject.GetComponent<TestAdUnit>();
			unit.integrator = this;
			unit.placement = placement;
			// Rewards on with custom rewards off gives the configured vcReward currency. Rewards
			// and custom rewards both on pass the virtual good uid and amount instead. Rewards off
			// leaves the unit unrewarded.
			if (rw != SfAd.Rewards.Off && customRw == SfAd.CustomRewards.Off) {
				unit.virtualCurrency = _testAds.vcReward;
			} else if (rw != SfAd.Rewards.Off && customRw != SfAd.CustomRewards.Off) {
				unit.uidVirtualGood = vgUid;
				unit.amount = vgAmount;
			}
		} else {
			Application.OpenURL("http://www.studio.example");
		}
	}
		
	public override bool canShowAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		return true;
	}
		
	public void forwardShowDone(string placement) {
		fireShowDone(placement);
	}
}
