/*
 * Ad integration that opens the GetJar offers screen through the shared client in SfGetJarConfig.
 * It accepts any request that allows rewards and does not require custom rewards. Caching and
 * showing depend on SfGetJarConfig._enableEarnUi, which is set once the client connects or fails
 * with a resolution.
 */
using UnityEngine;
using LitJson;

public class SfLibAdIntegrationGetJar : SfLibAdIntegration {

    public override string getName() {
        return "getjar";
    }

    /// <summary>
    /// Rejects requests with rewards off or custom rewards required; unlike the prompt variant, it
    /// does not check the ad type.
    /// </summary>
    public override bool checkSupport(SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
        if (rw == SfAd.Rewards.Off) {
            return false;
        }
        if (customRw == SfAd.CustomRewards.Required) {
            return false;
        }
        return true;
    }

    public override void cacheAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
        // Reports the ad as cached only once the client has connected or can be resolved; no
        // content is fetched.
        if (SfGetJarConfig._enableEarnUi == true) {
            fireCache(placement);
        } else {
            fireCacheFailed(placement);
        }
    }

    /// <summary>
    /// If a resolution is pending, it shows the resolution UI and marks the earn UI to open on the
    /// next Connected call. Otherwise it opens the earn UI for CURRENCY_KEY. Results return to
    /// SfGetJarConfig.OnActivityResult.
    /// </summary>
    public override void showAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {

        int vcs = 0;
        Sparrow sparrow = Sparrow.GetInstance();
        if (sparrow != null) {
            vcs = sparrow.VcGetAmount();
        }
        if (Application.platform == RuntimePlatform.Android) {
            if (SfGetJarConfig._rsdkGetjarClient != null) {
                if (SfGetJarConfig._isResolutionPending == true) {
                    if (sparrow != null) {
                        sparrow.TrackEvent("sf-getjar-showOffers", "mode", "showResolutionUi", "coins", vcs);
                    }
                    SfGetJarConfig._isResolutionPending = false;
                    SfGetJarConfig._showEarnOnConnect = true;
                    SfGetJarConfig._rsdkGetjarClient.Call("showResolutionUi", "GetJar Config", "OnActivityResult");
                } else {
                    if (sparrow != null) {
                        sparrow.TrackEvent("sf-getjar-showOffers", "mode", "showEarnUi", "coins", vcs);
                    }
                    SfGetJarConfig._rsdkGetjarClient.Call("showEarnUi", SfGetJarConfig.CURRENCY_KEY, "GetJar Config", "OnActivityResult");
                }
            }
        }
        // The show is reported done at once in every case, including off Android and without a
        // client.
        fireShowDone(placement);
    }

    public override bool canShowAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
        return SfGetJarConfig._enableEarnUi;
    }
}
