/// <summary>
/// Plays Vungle videos on Android for interstitial requests, with or without a reward. For a
/// rewarded show, showAd stores the reward to pay (a currency amount from SfVungleConfig, or a
/// custom item and count), sets _rewarded, and requests an incentivized video. VideoWatched is
/// hooked to the view event in the constructor and pays that reward when the reported watched time
/// equals the video length. The static flag on SfLibAdIntegrationVunglePrompt is cleared on each
/// show and set on payment, so the two integrations listening to the same event pay at most one
/// reward per show.
/// </summary>
public class SfLibAdIntegrationVungle : SfLibAdIntegration {
    public override string getName() { return "vungle"; }

    private bool _rewarded;
    private int _rewardVC;
    private int _rewardVG;
    private string _rewardVGItem;

	public SfLibAdIntegrationVungle() {
        VungleAndroidManager.onVungleViewEvent += VideoWatched;
    }

    // Pays the reward of a rewarded video watched to the end (once, shared with the prompt).
    private void VideoWatched(double watched, double length)
    {
        Sparrow sp = Sparrow.GetInstance();
        if (_rewarded  &&  watched == length  &&  sp != null  &&  !SfLibAdIntegrationVunglePrompt._hasBeenRewarded)
        {
            SfLibAdIntegrationVunglePrompt._hasBeenRewarded = true;
            if (_rewardVGItem != null  &&  _rewardVGItem.Length > 0)
                sp.VgReward(_rewardVGItem, _rewardVG, "ad/vungle");
            else
                sp.VcReward(_rewardVC, "ad/vungle");
        }
        // Cleared after every view event, paid or not, so the stored reward is paid at most once
        // and a following view event pays nothing.
        _rewarded = false;
    }
    public override bool checkSupport(SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) 
    {
        // Only interstitial requests are accepted, whether rewarded or not.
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
            // fireShowDone is raised right after the display call, not when the video ends, so the
            // placement records the impression at once.
            fireShowDone(placement);
        }
        else
        {
            if (customRw == SfAd.CustomRewards.Off)
            {

                _rewardVC = SfVungleConfig._vcReward;
                _rewardVG = 0;
                _rewardVGItem = null;

                _rewarded = true;
                VungleAndroid.displayIncentivizedAdvert(SfVungleConfig._showClose);

           
            }
            else
            {
                _rewardVC = 0;
                _rewardVG = vgAmount;
                // A non-empty item id makes VideoWatched pay the item instead of currency.
                _rewardVGItem = vgUid;

                _rewarded = true;
                VungleAndroid.displayIncentivizedAdvert(SfVungleConfig._showClose);

            }

            fireShowDone(placement);

        }

    }
    public override bool canShowAd(string placement,SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) { return VungleAndroid.isVideoAvailable(); }

	}
