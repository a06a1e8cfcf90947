/*
 * Works like the plain Vungle integration, except that a rewarded show first asks the player with
 * a yes/no dialog. The dialog's title and text come from SfVungleConfig, with ##vc-name##,
 * ##amount## and ##vg-name## filled in. Only the yes callback, OnConfirm, sets _rewarded and
 * starts the incentivized video. VideoWatched then calls Reward when the view event reports the
 * full length. Reward pays the stored currency or item once per show, guarded by the static
 * _hasBeenRewarded, which showAd clears and the plain Vungle integration shares.
 */
using UnityEngine;

public class SfLibAdIntegrationVunglePrompt : SfLibAdIntegration {

    /// <summary>
    /// Static so both Vungle integrations see it: each showAd clears it and the first payment sets
    /// it, which stops the second listener on the same view event from paying again.
    /// </summary>
    public static bool _hasBeenRewarded = false;

    public override string getName() { return "vungle-prompt"; }

        private bool _rewarded;
    private int _rewardVC;
    private int _rewardVG;
    private string _rewardVGItem;

	public SfLibAdIntegrationVunglePrompt() {
        VungleAndroidManager.onVungleViewEvent += VideoWatched;

    }

    private void VideoWatched(double watched, double length)
    {
        if (_rewarded  &&  watched == length)
        {
            Reward();
        }
        // The confirmed video has ended: a later video of another placement earns nothing.
        _rewarded = false;
    }

    private void vungleMoviePlayedEvent(System.Collections.Generic.Dictionary<string,object> data)
    {
        if (_rewarded)
        {
            Reward();
        }
    }

    public override bool checkSupport(SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) 
    {
        if (tp != SfAd.AdType.Interstitial) return false;
        return true; 
    }

    public override void cacheAd(string placement,SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {

        if(VungleAndroid.isVideoAvailable())
        {
            Debug.Log("FOUND VUNGLE ADVERT!");
            fireCache(placement);
        }else
        {
            Debug.Log("*NO* VUNGLE ADVERT FOUND!");
            fireCacheFailed(placement);
        }
    }

    public override void showAd(string placement,SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) 
    {

        _hasBeenRewarded = false;
        
        if (rw == SfAd.Rewards.Off)
        {
            _rewarded = false;
            VungleAndroid.displayAdvert();
            fireShowDone(placement);
        }
        else
        {
            // Becomes true only when the game instance (and, for a custom reward, the item) is
            // found. Otherwise no dialog is shown and no show-done event fires. canShowAd checks
            // the same conditions.
            bool confirmed = false;
            Sparrow sfGame = Sparrow.GetInstance();
            string vcName = "Coins";
            // These defaults are used when nothing is filled in; the custom-reward branch replaces
            // them with the item texts.
            string title = SfVungleConfig._confirmVCTitle, description = SfVungleConfig._confirmVCDescription;
            int amount = SfVungleConfig._vcReward;

            if (customRw == SfAd.CustomRewards.Off)
            {
                if (sfGame != null)
                {
                    vcName = sfGame.vcName;
                    // Example: with vcName "Gems" and amount 50, a title "Get ##amount##
                    // ##vc-name##?" becomes "Get 50 Gems?".
                    title = title.Replace("##vc-name##", vcName);
                    description = description.Replace("##vc-name##", vcName);
                    title = title.Replace("##amount##", string.Empty+amount);
                    description = description.Replace("##amount##", string.Empty+amount);
                    confirmed = true;
                }

                // Recorded even when no dialog is shown, but only paid after OnConfirm and a full
                // view.
                _rewardVC = amount;
                _rewardVG = 0;
                _rewardVGItem = null;
            }
            else
            {
                string vgName = "Item";
                amount = vgAmount;

                title = SfVungleConfig._confirmVGTitle;
                description = SfVungleConfig._confirmVGDescription;

                _rewardVC = 0;
                _rewardVG = vgAmount;
                _rewardVGItem = vgUid;

                if (sfGame != null && vgUid != null && vgUid.Length > 0)
                {
                    // The item's title fills ##vg-name##; in this branch ##amount## is the item
                    // count, not the currency amount.
                    SfVirtualGood itm = sfGame.VgGetItem(vgUid);
                    if (itm != null)
                    {
                        vgName = itm.title;
                        vcName = sfGame.vcName;

                        title = title.Replace("##vc-name##", vcName);
                        description = description.Replace("##vc-name##", vcName);
                        title = title.Replace("##amount##", string.Empty + amount);
                        description = description.Replace("##amount##", string.Empty + amount);

                        title = title.Replace("##vg-name##", vgName);
                        description = description.Replace("##vg-name##", vgName);
                        confirmed = true;
                    }
                }

            }

            if (confirmed)
            {
                // No callback is given for the no button, so declining starts no video and sets no
                // reward.
                SfStandardDialog.QuickShowDialogYesNo(title, description, SfVungleConfig._confirmYes, SfVungleConfig._confirmNo, OnConfirm, null);
                // Raised as soon as the dialog is up, before the player answers.
                fireShowDone(placement);
            }

        }

    }
    public override bool canShowAd(string placement,SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
    {
        // A rewarded ad needs the game for its prompt, and a custom reward its item.
        Sparrow sfGame = Sparrow.GetInstance();
        return VungleAndroid.isVideoAvailable() && (rw == SfAd.Rewards.Off || sfGame != null && (customRw == SfAd.CustomRewards.Off || vgUid != null && vgUid.Length > 0 && sfGame.VgGetItem(vgUid) != null));
    }

    private void OnConfirm()
    {
        _rewarded = true;

        Debug.Log("Show Vungle Advert");
        VungleAndroid.displayIncentivizedAdvert(SfVungleConfig._showClose);
    }

    private void Reward()
    {
        Sparrow sp = Sparrow.GetInstance();
        // Without a game instance nothing is paid and the flag stays clear.
        if (sp != null  &&  !_hasBeenRewarded)
        {
            _hasBeenRewarded = true;

            if (_rewardVGItem != null  &&  _rewardVGItem.Length > 0)
            {
                sp.VgReward(_rewardVGItem, _rewardVG, "ad/vungle");
            }else
            {
                sp.VcReward(_rewardVC, "ad/vungle");
            }
        }
    }


    
	}
