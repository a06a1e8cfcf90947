/*
 * Interstitial variant of the GetJar integration. It first asks the player with a yes/no dialog
 * built from the texts in SfGetJarConfig, and opens the GetJar UI only on yes. OnConfirm makes the
 * same choice between resolution and earn UI as SfLibAdIntegrationGetJar, under its own tracking
 * event name. Caching and availability follow SfGetJarConfig._enableEarnUi.
 */
using UnityEngine;
using System;
using LitJson;


public class SfLibAdIntegrationGetJarPrompt : SfLibAdIntegration {
                
    public override string getName() {
        return "getjar-prompt";
    }
    
    public override bool checkSupport(SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
        // Accepts only interstitial requests that allow rewards and do not require custom rewards.
        if (tp != SfAd.AdType.Interstitial) {
            return false;
        }
        if (rw == SfAd.Rewards.Off) {
            return false;
        }
        if (customRw == SfAd.CustomRewards.Required) {
            return false;
        }
        return true;
    }
    
    public override void cacheAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
        if (SfGetJarConfig._enableEarnUi == true) {
            fireCache(placement);
        } else {
            fireCacheFailed(placement);
        }
    }

    public override void showAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
    {
        // The dialog and the show-done report happen only when a Sparrow instance exists, since
        // the currency name comes from it.
        bool doPrompt = false;
        Sparrow sparrow = Sparrow.GetInstance();
        String vcName = "Coins";
        String quickCheck = SfGetJarConfig._confirmVCTitle;
        String quickCheckDescr = SfGetJarConfig._confirmVCDescription;
        if (sparrow != null) {
            vcName = sparrow.vcName;
            // For example, with vcName "Gems", the default title "Earn FREE ##vc-name##?" becomes
            // "Earn FREE Gems?".
            quickCheck = quickCheck.Replace("##vc-name##", vcName);
            quickCheckDescr = quickCheckDescr.Replace("##vc-name##", vcName);
            doPrompt = true;
        }
        if (doPrompt == true) {
            // Yes runs OnConfirm, and the callback passed for no is null.
            SfStandardDialog.QuickShowDialogYesNo(
                quickCheck,
                quickCheckDescr,
                SfGetJarConfig._confirmYes,
                SfGetJarConfig._confirmNo,
                OnConfirm,
                null);
            // The show is reported done as soon as the dialog opens, before the player answers.
            fireShowDone(placement);
        }
    }

    public override bool canShowAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
        return SfGetJarConfig._enableEarnUi;
    }

    /// <summary>
    /// Runs on yes. It shows the resolution UI if a connection failure left one pending, otherwise
    /// the earn UI, and logs sf-getjarp-showOffers with the player's current currency amount.
    /// </summary>
    private void OnConfirm()
    {
        int vcs = 0;
        Sparrow sparrow = Sparrow.GetInstance();
        if (sparrow != null) {
            vcs = sparrow.VcGetAmount();
        }
        if (Application.platform == RuntimePlatform.Android) {
            if (SfGetJarConfig._rsdkGetjarClient != null) {
                if (SfGetJarConfig._isResolutionPending == true) {
                    if (sparrow != null) {
                        sparrow.TrackEvent("sf-getjarp-showOffers", "mode", "showResolutionUi", "coins", vcs);
                    }
                    SfGetJarConfig._isResolutionPending = false;
                    SfGetJarConfig._showEarnOnConnect = true;
                    SfGetJarConfig._rsdkGetjarClient.Call("showResolutionUi", "GetJar Config", "OnActivityResult");
                } else {
                    if (sparrow != null) {
                        sparrow.TrackEvent("sf-getjarp-showOffers", "mode", "showEarnUi", "coins", vcs);
                    }
                    SfGetJarConfig._rsdkGetjarClient.Call("showEarnUi", SfGetJarConfig.CURRENCY_KEY, "GetJar Config", "OnActivityResult");
                }
            }
        }
    }
}
