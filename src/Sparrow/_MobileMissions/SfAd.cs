using UnityEngine;

/// <summary>
/// SfAd class.
/// This component allows a developer to include advertisement in the project. All the developer
/// needs to do is attaching this script to a game object. The component resolves the provider
/// configured for its placement and moves on to the next provider when the current one can't
/// cache or show the ad. The only concern of the developer is to choose the proper trigger to
/// show the ad, which gives the developer control over when the ad is shown.
/// </summary>
public class SfAd : MonoBehaviour
{
    /// <summary>
    /// State Definition of SfAd.
    /// </summary>
    private enum enSTATES
    {
        /// <summary>
        /// The state before initial (transition state) 
        /// </summary>
        STATE_LIMBO = 0,
        /// <summary>
        /// The state after initialized and before caching
        /// </summary>
        STATE_INITIALIZED,
        /// <summary>
        /// The state while caching and after caching ready
        /// </summary>
        STATE_CACHING,
        /// <summary>
        /// The state of requesting to show
        /// </summary>
        STATE_TRYING_TO_SHOW,
        /// <summary>
        /// The state of finding a new provider
        /// </summary>
        STATE_FINDING_PROVIDER,
        /// <summary>
        /// The state of showing
        /// </summary>
        STATE_SHOWING,
        /// <summary>
        /// The state when the component has been invalidated (due 
        /// to error or dependency)
        /// </summary>
        STATE_INVALIDATED,
    }
    
    /// <summary>
    /// Ad Show Event Handler.
    /// </summary>
    public delegate void AdEvent();
    
    /// <summary>
    /// Ad Type.
    /// Available types are:
    /// Interstitial - Shown in game
    /// MoreApps - Show from main menu or similar and direct to another game.
    /// </summary>
    public enum AdType
    {
        /// <summary>
        /// Choose Interstitial as the ad type.
        /// </summary>
        Interstitial = 0,
        
        /// <summary>
        /// Choose MoreApps as the ad type.
        /// </summary>
        MoreApps
    };
    
    
    /// <summary>
    /// Ad Rewards.
    /// </summary>
    public enum Rewards
    {
        /// <summary>
        /// Don't support rewards.
        /// </summary>
        Off = 0,
        
        /// <summary>
        /// Rewards are optional.
        /// Providers with rewards support will try to show a rewarded ad.
        /// </summary>
        Optional,
        
        /// <summary>
        /// Rewards are required.
        /// Providers can try to auto generate a reward, if the provider can't
        /// create an ad rewarded does not show.
        /// </summary>
        Required        
    }
    
    
    /// <summary>
    /// Ad Custom Rewards.
    /// </summary>
    public enum CustomRewards
    {
        /// <summary>
        /// Don't support rewards.
        /// </summary>
        Off = 0,
        
        /// <summary>
        /// Rewards are optional.
        /// Providers with rewards support will try to show a rewarded ad.
        /// </summary>
        Optional,
        
        /// <summary>
        /// Rewards are required.
        /// Providers can try to auto generate a reward, if the provider can't
        /// create an ad rewarded does not show.
        /// </summary>
        Required        
    }


    /// <summary>
    /// Ad Mode.
    /// Available modes are
    /// Manual - The ad is cached and shown on request.
    /// Start - The ad is cached on start and shown once cached.
    /// OnClick - The ad is shown once it is clicked.
    /// AppResume - The ad is shown on resume from the application pause.
    /// </summary>
    public enum AdShowMode
    {
        /// <summary>
        /// Nothing automatically showing the ad.
        /// </summary>
        Manual = 0,
        
        /// <summary>
        /// Cache first, then show.
        /// </summary>
        Start,
        
        /// <summary>
        /// Show on click.
        /// </summary>
        OnClick,
        
        /// <summary>
        /// Show on the resume from the application Pause
        /// </summary>
        AppResume
    };
    

    #region public fields

    /// <summary>
    /// Ad show mode.
    /// With 'Start' the ad is cached on start of the game, once cached it is shown.
    /// The default is 'Start'.
    /// </summary>
    public AdShowMode adShowMode = AdShowMode.Start;
    
    /// <summary>
    /// Ad Type.
    /// The default is 'Interstitial'. See AdType for available types.
    /// </summary>
    public AdType adType = AdType.Interstitial;
    
    /// <summary>
    /// Placement name that is used to resolve the provider.
    /// Each ad component has a programmer defined placement (location).
    /// This name defines which placement that should be used and is
    /// then configured in the Ad configurator.
    /// The default placement is 'main'.
    /// </summary>
    public string placement = "main";

    /// <summary>
    /// If this is set, start caching the ad automatically from Start
    /// </summary>
    public bool cacheOnStart = false;

    /// <summary>
    /// Rewards support.
    /// If set to off or the provider does not support rewards this flag has no
    /// effect.
    /// The default is 'Off'.
    /// </summary>
    public Rewards rewards = Rewards.Off;
    
    /// <summary>
    /// Custom rewards support.
    /// If set to off or the provider does not support custom rewards this flag has no
    /// effect.
    /// The default is 'Off'.
    /// </summary>
    public CustomRewards customRewards = CustomRewards.Off;
    
    /// <summary>
    /// Custom Reward item UID from the virtual goods
    /// </summary>
    public string customRewardItem = null;

    /// <summary>
    /// Custom Reward item quantity
    /// </summary>
    public int customRewardQuantity;
    
    #endregion
 
    #region public variables 

    /// <summary>
    /// Changes to true when the component is invalid (i.e. can not
    /// get ads or can't find providers).
    /// </summary>
    public bool invalid = false;

    #endregion   

    #region private mambers 
        
    /// <summary>
    /// The sparrow.
    /// </summary>
    private Sparrow sf = null;
    
    /// <summary>
    /// The Ad placement.
    /// </summary>
    private SfLibAdPlacement _adPlacement = null;

    /// <summary>
    /// The current provider.
    /// </summary>
    private SfLibAdIntegration _currentProvider = null;
    
    /// <summary>
    /// Virtual Good item UID.
    /// </summary>
    string uidVG = null;
    
    /// <summary>
    /// Virtual Good item quantity.
    /// </summary>
    int quantityVG = 0;
    
    /// <summary>
    /// Flag for hit quota limit or not.
    /// </summary>
    private bool hadQuotaLimit = false;
        
    #endregion    
    
    #region state variables
    
    /// <summary>
    /// State of SfAd.
    /// </summary>
    private enSTATES _state = enSTATES.STATE_LIMBO;
    
    /// <summary>
    /// Flag of requesting ad, will be cleared after show a ad
    /// </summary>
    private bool _showAd = false;

    /// <summary>
    /// Flag for cache ad.
    /// </summary>
    private bool _cacheAd  = false;
    
    /// <summary>
    /// Flag for caching failed, try the next provider; reset after handling.
    /// </summary>
    private bool _nextCacheProvider = false;
    
    /// <summary>
    /// Flag cache is done, reset after show the ad 
    /// </summary>
    private bool _cached  = false;    
    
    /// <summary>
    /// Flag for show ad after cache, reset after run show ad once
    /// </summary>
    private bool _showAfterCache  = false;
    #endregion   
    
    #region events

    /// <summary>
    /// Ad initialise event handler.
    /// </summary>
    public event AdEvent OnInit;
    
    /// <summary>
    /// Ad cache event handler.
    /// </summary>
    public event AdEvent OnCache;
    
    /// <summary>
    /// Ad cache failed event handler.
    /// </summary>
    public event AdEvent OnCacheFailed;

    #endregion
    
    #region public instance functions
    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
    }

    /// <summary>
    /// Init SfAd instance.
    /// </summary>
    private void Init()
    {
        // Runs from Update whenever the component is in LIMBO. That is the first frame, and again
        // after each invalidation that a new request revives. It re-resolves the placement and its
        // first provider every time. Any failure sets invalid, which Update turns into
        // INVALIDATED.
        sf = Sparrow.GetInstance();
        
        if (sf == null){
            invalid = true;
        }
        else if (sf.IsAdPlacementEnabled(placement))
        {
            //Get a AdPlacement instance using Placement's name
            _adPlacement = SfLibAdPlacementManager.getAdPlacement(placement);

            if(_adPlacement != null)
            {
                //Initialise the realtime data of the Placement
                _adPlacement.resetFirstProvider();
                //Check hit quota or not
                hadQuotaLimit = _adPlacement.appliedQuotaLimit();
                
                if(!hadQuotaLimit){
                    //Get a one and only current best matched provider
                    _currentProvider = _adPlacement.getCurrentIntegrationProvider();
                     
                    if (_currentProvider != null)
                    {
                        //Everytime after get a new provider, add the listeners to it
                        hookCurrentProvider();
                        
                        // Working copies, so an unknown item can be dropped without touching the
                        // inspector fields.
                        uidVG = customRewardItem;
                        quantityVG = customRewardQuantity;
                        
                        if(customRewards != CustomRewards.Off){
                            if(uidVG == null || uidVG.Length == 0){
                                Debug.LogWarning("Custom reward item not set!");
                            }
                        }

                        // A UID not found among the virtual goods is dropped. Off and Optional go
                        // on without a custom reward; Required makes the component invalid.
                        if ((uidVG != null && uidVG.Length > 0)&& sf.VgGetItem(uidVG) == null)
                        {
                            uidVG = null;
                            quantityVG = 0;
                            if (customRewards == CustomRewards.Required)
                            {
                                invalid = true;
                                return;
                            }
                        }

                        //Check if current Provider supports Ad type, Rewards required, Customer Rewards required
                        if (!_currentProvider.checkSupport(adType, rewards, customRewards, uidVG, quantityVG))
                        {
                            //if not support, setup next provider and update listeners
                            nextProvider();
                            
                            // nextProvider has already set invalid when the rotation ran out; the
                            // request flags are cleared as well.
                            if(_currentProvider == null)
                            {
                                // try all the ad providers and none of them supports
                                // caching and showing this type of ad
                                _cacheAd = false;
                                _showAd = false;
                                invalid = true;
                            }
                        }
                    }else{  //No available provider here
                        // Clearing the request flags keeps INVALIDATED from reviving at once; only
                        // a new ShowAd or CacheAd makes it retry.
                        _cacheAd = false;
                        _showAd = false;
                        invalid = true;
                        
                    } //end Provider is not null
                }else{  // hit quota limit, do nothing
                    _cacheAd = false;
                    _showAd = false;
                    invalid = true;
                } //end had quota limit
            }
            else
            {
                invalid = true;
            }

        }
        else
        {
            invalid = true;
        }
        //Everything is set then launch the event
        if (OnInit != null){
            OnInit();
        }
    }
    
    
    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update ()
    {
        // responding to user showing 'show' and 'cache' requests
        switch (_state)
        {
        // the default state in the beginning, 
        // the state that the component goes back from 'invalid'
        case enSTATES.STATE_LIMBO:
            // In Start mode the ad is cached and then shown as soon as the cache completes. With
            // cacheOnStart it is cached without showing. Otherwise the component waits in
            // INITIALIZED for a request, set by direct assignment because ChangeState only does
            // work for CACHING.
            Init();
            if(invalid == false)
            {
                if(adShowMode == AdShowMode.Start)
                {
                    _showAfterCache = true;
                    ChangeState(enSTATES.STATE_CACHING);
                }
                else if(cacheOnStart)
                {
                    _showAfterCache = false;
                    ChangeState(enSTATES.STATE_CACHING);
                }
                else
                {
                    _state = enSTATES.STATE_INITIALIZED;
                }
            }
            else
            {
                _state = enSTATES.STATE_INVALIDATED;
            }
            break;

        // doesn't handle anything, and waiting for invalid become false to switch state back
        // to 'limbo'
        case enSTATES.STATE_INVALIDATED:
            // INVALIDATED is left only when a request is pending. The flags stay set, so the
            // rebuilt component serves that request after LIMBO. The old provider is released
            // first because Init hooks the provider it finds without releasing anything.
            if (_showAd || _cacheAd)
            {
                invalid = false;
                // the provider is invalidated now, so we remove it
                releaseCurrentProvider();
                _state = enSTATES.STATE_LIMBO;
            }
            break;
            
        // after init, ready to cache
        case enSTATES.STATE_INITIALIZED:
            // A show request wins. A cache request pending at the same time is absorbed later by
            // the caching state, which clears both flags.
            if(_showAd)
            {
                _showAd = false;
                _showAfterCache = true;
                ChangeState(enSTATES.STATE_CACHING);
            }
            else if(_cacheAd)
            {
                _cacheAd = false;
                _showAfterCache = false;
                ChangeState(enSTATES.STATE_CACHING);
            }
            break;
            
        // preparing showing the ad
        case enSTATES.STATE_TRYING_TO_SHOW:
            // Only -3, the provider refusing, leads to another provider. The other codes
            // invalidate the component: -1 invalid, -2 no Sparrow, -4 disabled placement.
            int result = Show();

            // state transition due to the results of showing from the provider
            switch(result)
            {
            // provider accepted showing request
            case 1:
                _state = enSTATES.STATE_SHOWING;
                break;
            // provider rejects showing request, try a new provider
            case -3:
                _state = enSTATES.STATE_FINDING_PROVIDER;
                break;
            // any other errors
            default:
                _state = enSTATES.STATE_INVALIDATED;
                break;
            }
            break;
            
        // in this state, there are two situations causing to choose
        // a new provider: 
        // 1) the current provider does not support the the ad type
        // 2) current request to show ad was rejected from the current provider
        case enSTATES.STATE_FINDING_PROVIDER:
            // The new provider is asked to show without caching first. If it refuses too, -3
            // brings the component back here, so this repeats until a provider accepts or the
            // rotation runs out.
            nextProvider();
            if(_currentProvider != null)
            {
                _state = enSTATES.STATE_TRYING_TO_SHOW;
            }
            else
            {
                _state = enSTATES.STATE_INVALIDATED;
            }
            break;
        
        // actively cache the ad, while caching other incoming show ad requests are bufferred,
        // special handling is required if the ad was already cached (due to tying to show while
        // caching)
        case enSTATES.STATE_CACHING:
            // a show request waits for the cache, a cache request is served by this one
            _showAfterCache = _showAfterCache || _showAd;
            _showAd = false;
            _cacheAd = false;
            // _cached is set by onCacheIntegration. With the ad cached and no show pending, the
            // component stays in this state, which is the cached-and-ready state; a later ShowAd
            // then shows on the next frame.
            if(_cached && _showAfterCache)
            {
                // if cache was done and also we have pending show requests, show it now
                _cached = false;
                _showAfterCache = false;
                _state = enSTATES.STATE_TRYING_TO_SHOW;
            }
            else if(_nextCacheProvider) // cache failed, try next provider
            {
                // A failed cache moves to the next supporting provider and caches again with it.
                // When none is left, OnCacheFailed is raised and the component invalidates.
                _nextCacheProvider = false;
                nextProvider();
                if(_currentProvider != null)
                {
                    Cache();
                }
                else
                {
                    //Notify the listeners that this ad failed to be cached
                    if (OnCacheFailed != null)
                    {
                        OnCacheFailed();
                    }
                    _state = enSTATES.STATE_INVALIDATED;
                }
            }
            else if (invalid)
            {
                _state = enSTATES.STATE_INVALIDATED;
            }
            break;

        // after provider accepted showing request,
        // waiting for the the event where provider says ad finished showing
        case enSTATES.STATE_SHOWING:
            // onShowDoneIntegration releases the provider and sets invalid. An ad that finished
            // normally therefore leaves through INVALIDATED and waits for the next request, which
            // re-runs Init.
            if (invalid == true)
            {
                _state = enSTATES.STATE_INVALIDATED;
            }
            else if (_showAd || _cacheAd)
            {
                // The provider is invalidated now since it exposed onShowDone event
                // is is being invalidated, we release it and go back to limbo, to request a new provider
                releaseCurrentProvider();
                _state = enSTATES.STATE_LIMBO;
            }
            break;
            
        }
    }
      
    /// <summary>
    /// Changes SfAd instance to a new state.
    /// </summary>
    /// <param name='newState'>
    /// New state.
    /// </param>
    private void ChangeState(enSTATES newState)
    {
        // Only CACHING has entry work: the results of an earlier cache are cleared before the new
        // one starts. Callers set _showAfterCache before calling.
        switch(newState)
        {
        case enSTATES.STATE_CACHING:
            _cached = false;
            _nextCacheProvider = false;
            Cache();
            break;
        }
        _state = newState;
    }
    
    /// <summary>
    /// Raises the destroy event.
    /// Release the current provider.
    /// </summary>
    void OnDestroy()
    {
        // Unhooks the provider's events so it no longer calls into a destroyed component.
        releaseCurrentProvider();
    }
    
    /// <summary>
    /// Determines whether this instance has applied quota limit.
    /// </summary>
    /// <returns>true if hit the quota limit for the given time period or else false</returns>
    public bool AppliedQuotaLimit()
    {
        return hadQuotaLimit;
    }
    #endregion
    
    /// <summary>
    /// Provides the ad cache functionality.
    /// </summary>
    public void CacheAd()
    {
        // Only sets a flag. Update acts on it on the next frame, and repeated calls before then
        // count as one request.
        _cacheAd = true;
    }
    
    /// <summary>
    /// Start actually caching process that are implemented by different ad providers.
    /// </summary>
    private void Cache()
    {
        // When invalid, listeners get OnCacheFailed at once, from inside Update.
        if(!invalid)
        {
            // passing all the parameters to the provider
            _currentProvider.cacheAd(placement, 
                                     adType,
                                     rewards,
                                     customRewards,
                                     uidVG,
                                     quantityVG);          
        }
        else
        {
            //Notify the listeners that this ad failed to be cached
            if(OnCacheFailed != null)
            {
                OnCacheFailed();
            }
        }
    }
    
    /// <summary>
    /// Provides the ad show functionality.
    /// </summary>
    public void ShowAd()
    {
        // As with CacheAd, Update serves the request, so calls within one frame collapse into one.
        _showAd = true;
    }
    
    /// <summary>
    /// Start actually showing process that are implemented by different ad providers.
    /// </summary>
    private int Show()
    {
        int result;
        
        // Return reason values
        // -1 - The AdComponent is invalidated
        // -2 - Invalid Sparrow
        // -3 - The provider is unable to show the ad
        // -4 - Placement is disabled
        
        if(invalid)
        {
            result = -1;
        }
        else if(sf == null)
        {
            result = -2;
        }
        else
        {
            if (sf.IsAdPlacementEnabled(placement))
            {
                // check whether the provider is able to show the ad or not.
                if (_currentProvider.canShowAd(placement, 
                                           adType,
                                           rewards,
                                           customRewards,
                                           uidVG,
                                           quantityVG) )
                {
                    // Track impression
                    sf.TrackAdImpression(placement, _currentProvider.getName(), (adType == AdType.Interstitial ? "interstitial" : "moregames"));
                    // passing all the parameters to the provider
                    _currentProvider.showAd(placement, 
                                           adType,
                                           rewards,
                                           customRewards,
                                           uidVG,
                                           quantityVG);
                    
                    // AppResume showing checks this blocker, so the pause and resume caused by
                    // this ad don't trigger another one.
                    sf._adBlocker.Block();
                    // successfully requested to show the ad
                    result = 1;
                }
                else
                {
                    // failed to request show now
                    result = -3;
                }
            }
            else
            {
                result = -4;
            }
        }
        return result;
    }
    
    /// <summary>
    /// A numeric encoding of a provider name.
    /// </summary>
    /// <returns>
    /// number representing the encoding of a provider name
    /// </returns>
    /// <param name='prov'>
    /// plain text provider name
    /// </param>
    private double getEncodedProvider(string prov)
    {
        // Sums each character code shifted left by its index; "ab" gives 97 + (98 << 1) = 293, and
        // an empty name gives 0. An int shift uses only the low five bits of its count, so from
        // the 33rd character on the shifts start over.
        double result = 0;
        
        for(int i = 0; i < prov.Length; i++)
        {
            char c = prov[i];
            result += (c << i);
        }
        
        return result;
    }
    
    
    /// <summary>
    /// Provides a string description of the reward requirements
    /// </summary>
    /// <returns>
    /// The sring description.
    /// </returns>
    /// <param name='rwd'>
    /// is it off, optional or required
    /// </param>
    private string rewardsString(Rewards rwd)
    {
        // Values outside the three named members give an empty string.
        if(rwd == Rewards.Off)
        {
            return "off";
        }
        else if(rwd == Rewards.Optional)
        {
            return "optional";
        }
        else if(rwd == Rewards.Required)
        {
            return "required";
        }
        return "";
    }
    
    /// <summary>
    /// Provides a string description of the custom reward requirements
    /// </summary>
    /// <returns>
    /// The sring description.
    /// </returns>
    /// <param name='rwd'>
    /// is it off, optional or required
    /// </param>
    private string customRewardsString(CustomRewards rwd)
    {
        if(rwd == CustomRewards.Off)
        {
            return "off";
        }
        else if(rwd == CustomRewards.Optional)
        {
            return "optional";
        }
        else if(rwd == CustomRewards.Required)
        {
            return "required";
        }
        return "";
    }
    
    /// <summary>
    /// Releases the current provider.
    /// </summary>
    private void releaseCurrentProvider()
    {
        // Removing freshly created delegates works because delegates with the same target and
        // method compare equal. The null check lets this run repeatedly.
        if (_currentProvider != null)
        {
            _currentProvider.onCache -= new SfLibAdIntegration.IntegrationEvent(onCacheIntegration);
            _currentProvider.onCacheFailed -= new SfLibAdIntegration.IntegrationEvent(onCacheFailedIntegration);
            _currentProvider.onShowDone -= new SfLibAdIntegration.IntegrationEvent(onShowDoneIntegration);
            _currentProvider = null;
        }
    }
    
    /// <summary>
    /// Add all listeners to the new selected provider
    /// </summary>
    private void hookCurrentProvider()
    {
        // Callers must release the previous provider first, or its events keep reaching this
        // component.
        _currentProvider.onCache += new SfLibAdIntegration.IntegrationEvent(onCacheIntegration);
        _currentProvider.onCacheFailed += new SfLibAdIntegration.IntegrationEvent(onCacheFailedIntegration);
        _currentProvider.onShowDone += new SfLibAdIntegration.IntegrationEvent(onShowDoneIntegration);
    }

    /// <summary>
    /// Nexts the provider and puts it into realtime data.
    /// </summary>
    private void nextProvider()
    {
        // Recursively skips every provider that fails checkSupport; each skipped one is hooked and
        // then released by the next call. Running out of providers sets invalid.
        releaseCurrentProvider();
        _adPlacement.requestNextProvider();
        _currentProvider = _adPlacement.getCurrentIntegrationProvider();
        if (_currentProvider != null){
            hookCurrentProvider();
            if (!_currentProvider.checkSupport(adType, rewards, customRewards, uidVG, quantityVG))
            {
                nextProvider();
            }   
        }else{
            // try all the ad providers and none of them supports
            // caching and showing this type of ad
            invalid = true;
        }
    }
    
    
    /// <summary>
    /// This method is called when the ad component is clicked (in Unity's terminalogy), so one can use 
    /// Unity's onClick feature to use this feature or handle this method via script
    /// </summary>
    void OnClick ()
    {
        if(adShowMode == AdShowMode.OnClick)
        {
            ShowAd ();
        }
    }

    /// <summary>
    /// Shows the ad on the resume from the application pause, unless the pause came from an ad just shown.
    /// </summary>
    void OnApplicationPause (bool pause)
    {
        // Only on resume, not on pause.
        if (!pause && adShowMode == AdShowMode.AppResume && sf != null && !sf._adBlocker.IsBlocked())
        {
            ShowAd ();
        }
    }
    #region private callback
    
    // provider has cached the ad
    void onCacheIntegration (string epl)
    {
        // Events arriving after invalidation, possibly from a released provider, are ignored.
        if (invalid == true)
        {
            return;
        }
        // one placement may get two provider, the two providers are waiting 
        // for acceptance event at the same time, so only the event for
        // this placement is accepted
        if (placement.CompareTo (epl) != 0) {
            return;
        }
        
        // Consumed by the CACHING state; OnCache is raised straight away.
        _cached = true;
        
        //Notify the listeners that this ad is finally put into cache successfully
        if(OnCache != null)
        {
            OnCache();
        }
    }
    
    // current provider failed to cache
    void onCacheFailedIntegration (string epl)
    {
        if (invalid == true)
        {
            return;
        }
        if (placement.CompareTo (epl) != 0) {
            return;
        }
        
        // Handled by the CACHING state on the next Update.
        _nextCacheProvider = true;
    }
    
    // current provider finished showing the ad
    void onShowDoneIntegration (string epl)
    {
        // Releasing and marking invalid is the normal end of a show. The SHOWING state turns it
        // into INVALIDATED, and the next request restarts from LIMBO, where Init resets the
        // placement to its first provider.
        if (invalid == false && placement.CompareTo (epl) == 0) {
            // reset the component for being able to show another action
            // with current provider is invalidated        
            releaseCurrentProvider();
            // go back to 'limbo'
            invalid = true;
        }
    }
    #endregion
 
}
