/*
 * Chooses which ad provider serves one named placement. initFromPlacementSyntax parses a string
 * such as "vungle,%60,#3;vungle-prompt,%40|*30,#10" into per-provider limits and placement-wide
 * limits. resetFirstProvider builds the cycle: either it keeps only the provider that already
 * cached an ad, or it picks a start provider by weighted random draw and lists the providers that
 * pass the quotas and have a registered integration. getCurrentIntegrationProvider hooks the
 * current provider's integration events, and requestNextProvider moves on to the next entry. A
 * show-done event for this placement records the impression and releases the hook.
 */
using UnityEngine;
using System.Collections.Generic;

public class SfLibAdPlacement {


    /// <summary>
    /// -1 means no limit on shows for the whole placement; a "#N" global token sets it.
    /// </summary>
    private int _max_impressions= -1;
    /// <summary>
    /// Seconds required between two shows of this placement, set by a "*N" global token; 0 allows
    /// back-to-back shows.
    /// </summary>
    private int _min_time_interval;
    private int _impressions;
    /// <summary>
    /// Whole seconds since startup at the last show; 0 is treated as no show recorded yet.
    /// </summary>
    private long _last_impression_time;

    private string _placement;
    /// <summary>
    /// Holds the providers in syntax order, while _adCycle holds the filtered, rotated order for
    /// the current attempt, indexed by current.
    /// </summary>
    private List<SfLibAdPlacementProviderData> _adProviders = new List<SfLibAdPlacementProviderData>();

    private int current;

    private List<SfLibAdPlacementProviderData> _adCycle = new List<SfLibAdPlacementProviderData>();

    private SfLibAdIntegration integration;
    private string integrationName;
    private string origionalSyntax;

    /// <summary>
    /// Set when the hooked integration reports a cache for this placement; this makes
    /// resetFirstProvider keep that provider.
    /// </summary>
    private bool isCached;

    /// <summary>
    /// After a reset, this is true only if a provider was skipped for quota and none was left.
    /// </summary>
    private bool hadQuotaLimit;


    // Called when this placement is cached to cache the same, single integration.
    public void onCatchCached(string epl)
    {
        // Integrations are shared by all placements, so events carry the placement name and only a
        // match counts.
        if (_placement.CompareTo(epl)==0)
        {
            isCached = true;
        }
    }

    // Called when any integration reports show done - only internally when the integration reports to THIS placement
    public void onCatchShow(string epl)
    {
        if (_placement.CompareTo(epl) == 0)
        {
            // A finished show counts the impression and drops the hook and cached mark, so the
            // next reset draws a provider again.
            confirmShowCurrent();
            releaseIntegration();
        }
    }

    public bool appliedQuotaLimit()
    {
        return hadQuotaLimit;
    }

    private void hookIntegration(SfLibAdIntegration i,string name)
    {
        integrationName = name;
        integration = i;
        // Only cache and show-done are subscribed; cache failures are not heard here.
        i.onCache += onCatchCached;
        i.onShowDone += onCatchShow;
    }

    private void releaseIntegration()
    {
        if (integration != null)
        {
            integration.onCache -= onCatchCached;
            integration.onShowDone -= onCatchShow;
        }

        integration = null;
        integrationName = null;
        isCached = false;
    }


    public string getCurrentSyntaxString()
    { 
        return origionalSyntax; 
    }

    public void initFromPlacementSyntax(string placement, string placementSyntax)
    {
        _placement = placement;
        origionalSyntax = placementSyntax;
        initFromSyntaxHelper(placementSyntax);
    }

    public void resetFirstProvider()
    {
        hadQuotaLimit = false;

        _adCycle.Clear();
        current = 0;

        // A provider that already cached an ad is reused alone: the first entry with its name is
        // taken, with no allocation draw and no quota checks.
        if (isCached && integration != null && integrationName != null)
        {
            // Only add the same, single integration.
            for (int i = 0; i < _adProviders.Count; i++)
            {
                if (_adProviders[i]!=null && integrationName.CompareTo(_adProviders[i].getProviderName())==0)
                {
                    _adCycle.Add(_adProviders[i]);
                    break;
                }
            }
        }else
        {
            // Reseting cached integration
            releaseIntegration();

            // Cycling
            int startHere = getFirstProviderBasedOnAllocation();
            createCycleListStartingAt(startHere);
            // Providers over their quota are skipped; the placement is only stopped when none is left.
            hadQuotaLimit = hadQuotaLimit && _adCycle.Count == 0;
        }
    }

    private int getFirstProviderBasedOnAllocation()
    {
        // Draws 0 to 99 (Random.Range excludes the int max) and returns the first provider whose
        // running percentage total exceeds the draw. Example: with 60% and 40%, draws 0-59 give
        // index 0 and draws 60-99 give index 1. With the default 100% each, the first provider
        // always wins. If the totals never pass the draw, index 0 is used.
        int num = Random.Range(0, 100);
        int at = 0;
        for (int i = 0; i < _adProviders.Count; i++)
        {
            at += _adProviders[i]._alloc_percentage;
            if (num < at)
            {
                return i;
            }
        }

        return 0;
    }

    // Creates a list, sorted in the actual order from ... until the "until"-provider.
    private void createCycleListStartingAt(int startHere)
    {
        // Walks from startHere to the end, then wraps from 0 to startHere-1, so the drawn provider
        // comes first and the rest follow in syntax order. Example: four providers and start 2
        // give 2, 3, 0, 1.
        for (int i = startHere; i < _adProviders.Count; i++)
        {
            // Quota skips set hadQuotaLimit, while a provider with no registered integration only
            // logs a warning.
            if (checkQuotaProviderAllowed(_adProviders[i]))
            {
                if (SfLibAdPlacementManager.getAdIntegrationProvider(_adProviders[i].getProviderName()) != null)
                {
                    _adCycle.Add(_adProviders[i]);
                }
                else
                { Debug.LogWarning("Expected ad provider (" + _adProviders[i].getProviderName() + ") has no integration provider (for target platform)"); }
            }
            else
            { Debug.Log(_adProviders[i].getProviderName() + " - Ad provider skipped. Exceeded quota"); 
                hadQuotaLimit = true; }
        }

        for (int i = 0; i < startHere && i < _adProviders.Count; i++)
        {
            if (checkQuotaProviderAllowed(_adProviders[i]))
            {
                if (SfLibAdPlacementManager.getAdIntegrationProvider(_adProviders[i].getProviderName()) != null)
                {
                    _adCycle.Add(_adProviders[i]);
                }
                else
                { Debug.LogWarning("Expected ad provider (" + _adProviders[i].getProviderName() + ") has no integration provider (for target platform)"); }
            }
            else
            { Debug.Log(_adProviders[i].getProviderName() + " - Ad provider skipped. Exceeded quota"); 
                hadQuotaLimit = true; }
        }
    }
        
    private bool checkQuotaProviderAllowed(SfLibAdPlacementProviderData pd)
    {
        // Placement limits are checked first and block every provider: with #5, the sixth show of
        // the placement is refused whatever the provider.
        if (_max_impressions != -1 && _impressions >= _max_impressions)
        {
            return false;
        }

        // Times are whole seconds since startup. Example: with interval 30 and the last show at
        // 100, the gap at 120 is 20 and the provider is refused; from 130 it is allowed.
        long diff = (long)Time.realtimeSinceStartup - _last_impression_time;
        if (_last_impression_time != 0 && diff < _min_time_interval)
        {
            return false;
        }


        // Provider quota check

        if (pd._max_impressions != -1 && pd._impressions >= pd._max_impressions)
        {
            return false;
        }

        // The same interval rule, using this provider's own last show time and interval.
        diff = (long)Time.realtimeSinceStartup - pd._last_impression_time;
        if (pd._last_impression_time != 0 && diff < pd._min_time_interval)
        {
            return false;
        }
        return true;
    }

    public void requestNextProvider()
    {
        // Moving past the last entry makes getCurrentProviderData return null, so
        // getCurrentIntegrationProvider returns null once the cycle is used up.
        current++;
        releaseIntegration();
    }


    ////
    // On ad provider ad show Done confirmation call
    ////
    private void confirmShowCurrent()
    {
        SfLibAdPlacementProviderData data = getCurrentProviderData();
        if (data != null)
        {
            // Counts for the placement and, through confirmShow, for the provider entry. Nothing
            // in this class resets these counters, so #N limits hold for the life of the placement
            // object.
            _impressions++;
            _last_impression_time = (long)Time.realtimeSinceStartup;

            data.confirmShow();

        }

    }

    // Returns the current provider integration (not based on order, so returns always the SAME (as long as you have not called "requestNextProvider")
    public SfLibAdIntegration getCurrentIntegrationProvider()
    {
        if (getCurrentProviderData() != null)
        {
            // Releasing first drops any earlier hook and also clears isCached, so a cached mark
            // only lasts until the next call here.
            releaseIntegration();

            // Looked up by name on each call; the hook is made only when the integration is
            // registered.
            SfLibAdIntegration integ =SfLibAdPlacementManager.getAdIntegrationProvider(getCurrentProviderData().getProviderName());
            if (integ != null)
            {
                hookIntegration(integ, getCurrentProviderData().getProviderName());
            }

            return integ;
        }

        return null;
    }

    private SfLibAdPlacementProviderData getCurrentProviderData()
    {
        if (current >= 0 && current < _adCycle.Count)
        {
            return _adCycle[current];
        }

        return null;
    }

    private void initFromSyntaxHelper(string syntax)
    {
        // Global
        string[] parts;
        string globalSettings=null;
        string providerSyntax=null;

        // Only the first two '|' parts are used: parts[0] is the provider list and parts[1] the
        // global settings. Without '|', the whole text is the provider list and there are no
        // global limits.
        if (syntax.Contains("|"))
        {
            parts = syntax.Split(new char[] { '|' });
            if (parts.Length > 1)
            { globalSettings = parts[1]; }

            if (parts.Length > 0)
            { providerSyntax = parts[0]; }
        }
        else
        {
              providerSyntax = syntax;
        }

        initGlobalSettingsHelper(globalSettings);

        if (providerSyntax != null && providerSyntax.Length > 0)
        {
            if (providerSyntax.Contains(";"))
            {
                // Providers are separated by ';'; an empty entry adds nothing because it has no
                // name.
                parts = providerSyntax.Split(new char[] { ';' });
                for (int i = 0; i < parts.Length; i++)
                {
                    initProviderFromSyntaxHelper(parts[i]);
                }
            }
            else
            {
                initProviderFromSyntaxHelper(providerSyntax);
            }
        }
    }

    private void parseGlobalHelper(string glb)
    {
        if (glb != null && glb.Length > 0)
        {
            if (glb.Contains("*"))
            {
                // A token containing '*' is read as an interval in seconds and one containing '#'
                // as a count. Text that does not parse as an integer, like "#x", is ignored and
                // the default stays.
                string str = glb.Replace("*", string.Empty);
                int val;
                if (int.TryParse(str, out val))
                { 
                    _min_time_interval = val; 
                }
            }
            else
            if (glb.Contains("#"))
            {
                string str = glb.Replace("#", string.Empty);
                int val;
                if (int.TryParse(str, out val))
                { 
                    _max_impressions = val;
                }
            }
        }
    }

    private void initGlobalSettingsHelper(string glb)
    {
        if (glb == null || glb.Length == 0)
            return;

        if (glb.Contains(","))
        {
            // Global tokens are comma-separated; empty ones are skipped.
            string[] gparts = glb.Split(new char[]{','});

            for (int g = 0; g < gparts.Length; g++)
            {
                if (gparts[g] != null && gparts[g].Length > 0)
                {
                    parseGlobalHelper(gparts[g]);
                }
            }
        }else
        {
            parseGlobalHelper(glb);
        }
    }

    private void initProviderFromSyntaxHelper(string syntax)
    {
        // Defaults are unlimited shows, no interval and 100% weight.
        int max_impressions = -1;
        int min_time_interval = 0;
        int alloc_percentage = 100;
        string pName = string.Empty;
         
        // Without a comma the whole entry is the name, so "vungle#3" becomes a provider named
        // "vungle#3"; limits need comma-separated tokens such as "vungle,#3".
        if (syntax.Contains(","))
        {
            string[] cparts = syntax.Split(new char[] { ',' });
            for (int o = 0; o < cparts.Length; o++)
            {
                if (cparts[o] != null && cparts[o].Length > 0)
                {
                    if (cparts[o].Contains("*"))
                    {
                        string str = cparts[o].Replace("*", string.Empty);
                        int val;
                        if (int.TryParse(str, out val))
                        {
                            min_time_interval = val;
                        }
                    }
                    else
                    if (cparts[o].Contains("#"))
                    {
                        string str = cparts[o].Replace("#", string.Empty);
                        int val;
                        if (int.TryParse(str, out val))
                        {
                            max_impressions = val;
                        }
                    }
                    else
                    if (cparts[o].Contains("%"))
                    {
                        string str = cparts[o].Replace("%", string.Empty);
                        int val;
                        if (int.TryParse(str, out val))
                        {
                            alloc_percentage = val;
                        }
                    }
                    else
                    {
                        // Any token without '*', '#' or '%' is the name; if several appear, the
                        // last one wins.
                        pName = cparts[o];
                    }
                }
            }
        }else
        {
            pName = syntax;
        }
        
        // An entry with only limit tokens has no name and is dropped.
        if (pName != null && pName.Length > 0)
        {
            SfLibAdPlacementProviderData providerData = new SfLibAdPlacementProviderData(pName, max_impressions, min_time_interval, alloc_percentage);
            _adProviders.Add(providerData);
        }
    }



}

/// <summary>
/// Per-provider limits from the syntax plus the provider's own show counters, which confirmShow
/// updates and checkQuotaProviderAllowed reads.
/// </summary>
public class SfLibAdPlacementProviderData
{
    public int _max_impressions;
    public int _min_time_interval;

    public int _alloc_percentage;

    private string _providerName;

    public int _impressions;
    public long _last_impression_time;

    public SfLibAdPlacementProviderData(string provider, int max_impressions, int min_time_interval, int alloc_percentage)
    {
        _max_impressions = max_impressions;
        _min_time_interval = min_time_interval;
        _alloc_percentage = alloc_percentage;

        _providerName = provider;
    }

    public string getProviderName()
    {
        return _providerName;
    }

    public void confirmShow()
    {
        _impressions++;
        _last_impression_time = (long)Time.realtimeSinceStartup;
    }
}
