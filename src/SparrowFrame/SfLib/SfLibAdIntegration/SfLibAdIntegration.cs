using UnityEngine;

// Abstract class to be inherited by all classes that Sparrow Frame legacy should work with.
// To make it work, each "function" has to check support, a cache method and a show method.
public abstract class SfLibAdIntegration {

    //
    // #################################
    // # Abstract / Virtual function ...
    // #################################
    // 

    // ##### Check if a ad-type is supported - when cacheAd and showAd get called, the type requested is always supported.
    public abstract bool checkSupport(SfAd.AdType tp,SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount);

    // ##### Cache the requested advert... This method is not guarranteed to show any cached ads. But must handle all requested types. 
    // If this method is told to cache a rewarded video, it must store that infomation and return a reward if user makes progress to claim one.
    public abstract void cacheAd(string placement,SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount);

    // ##### Show the requested adtype.
    public abstract void showAd(string placement,SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount);

    /// <summary>
    /// Reports whether an ad with these settings could be shown now; the Vungle integrations ask
    /// whether a video is available.
    /// </summary>
    public abstract bool canShowAd(string placement,SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount);

    // ## Return the name of this integration - transfer to lowercase if not already
    public abstract string getName();

    // Called to get the ADS show event
    public delegate void IntegrationEvent(string placement);



    //
    // Implemented functions
    // 

    public event IntegrationEvent onCache;
    public event IntegrationEvent onCacheFailed;
    public event IntegrationEvent onShowDone;

    /// <summary>
    /// One integration instance is shared by every placement. Each event carries the placement
    /// name, so a placement reacts only to its own events.
    /// </summary>
    protected void fireCache(string placement)
    {
        if (onCache!=null)
        {
            onCache(placement);
        }
    }
    protected void fireCacheFailed(string placement)
    {
        if (onCacheFailed!=null)
        {
            onCacheFailed(placement);
        }
    }
    /// <summary>
    /// A placement counts an impression and releases the integration when this fires for it.
    /// </summary>
    protected void fireShowDone(string placement)
    {
        if (onShowDone != null)
        {
            onShowDone(placement);
        }
    }


}
