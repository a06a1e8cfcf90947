public class SfLibAdIntegrationVungle : SfLibAdIntegration {
    public override string getName() { return "vungle"; }

    private bool _rewarded;
    private int _rewardVC;
    private int _rewardVG;
    private string _rewardVGItem;

	public SfLibAdIntegrationVungle() {
        
    }
    public override bool checkSupport(SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) 
    {
        if (tp != SfAd.AdType.Interstitial) return false;
        return true; 
    }

    public override void cacheAd(string placement,SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {

        if(VungleAndroid.isVideoAvailable())
        {
            UnityEngine.Debug.Log("FOUND VUNGLE ADVERT!");
            fireCache(placement);
        }else
        {
            UnityEngine.Debug.Log("*NO* VUNGLE ADVERT FOUND!");
            fireCacheFailed(placement);
        }
    }

    public override void showAd(string placement,SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) 
    {

        SfLibAdIntegrationVunglePrompt._hasBeenRewarded = false;
        
        if (rw == SfAd.Rewards.Off)
        {
            _rewarded = false;
            VungleAndroid.displayAdvert();
            fireShowDone(placement);
        }
        else
        {
            bool confirmed = false;
            Sparrow sfGame = Sparrow.GetInstance();
            string vcTt = "Coins";
            string conTt = SfVungleConfig._confirmVCTitle, conClsTt = SfVungleConfig._confirmVCDescription;
            int amount = SfVungleConfig._vcReward;
    
            if (customRw == SfAd.CustomRewards.Off)
            {

                _rewardVC = amount;
                _rewardVG = 0;
                _rewardVGItem = null;

                _rewarded = true;
                VungleAndroid.displayIncentivizedAdvert(SfVungleConfig._showClose);

           
            }
            else
            {
                string vgTt = "Item";
                amount = vgAmount;

                _rewardVC = 0;
                _rewardVG = vgAmount;
                _rewardVGItem = vgUid;

                _rewarded = true;
                VungleAndroid.displayIncentivizedAdvert(SfVungleConfig._showClose);

            }

            fireShowDone(placement);

        }

    }
    public override bool canShowAd(string placement,SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) { return VungleAndroid.isVideoAvailable(); }

	}
