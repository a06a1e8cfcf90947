using UnityEngine;

// Editor/test implementation of the ad-integration.
public class SfLibAdIntegrationEditor : SfLibAdIntegration {
	private SfEditorTestAds _ed;
	
	public SfLibAdIntegrationEditor(SfEditorTestAds ed) {
		_ed = ed;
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
			Transform prefab = Object.Instantiate(_ed.prefabTestAd) as Transform;
			TestAdUnit go = prefab.gameObject.GetComponent<TestAdUnit>();
			go.integrator = this;
			go.placement = placement;
			if (rw != SfAd.Rewards.Off && customRw == SfAd.CustomRewards.Off) {
				go.virtualCurrency = _ed.vcReward;
			} else if (rw != SfAd.Rewards.Off && customRw != SfAd.CustomRewards.Off) {
				go.integrator = this;
				go.uidVirtualGood = vgUid;
				go.amount = vgAmount;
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
