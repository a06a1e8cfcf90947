/*
 * Keeps two static registries keyed by lowercase name, one for ad integrations and one for
 * placements. Integrations are registered once per provider name. Placements are built from
 * "name=syntax" strings, and each placement uses getAdIntegrationProvider to find the integration
 * for a provider it lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class SfLibAdPlacementManager  {

    private static Dictionary<string, SfLibAdPlacement> _adPlacements = new Dictionary<string, SfLibAdPlacement>();

    private static Dictionary<string, SfLibAdIntegration> _adIntegrations = new Dictionary<string, SfLibAdIntegration>();

    public static void addAdIntegration( string iprov, SfLibAdIntegration integrator )
    {
        // Dictionary.Add throws on a duplicate key, so each lowered provider name can be
        // registered only once.
        _adIntegrations.Add(iprov.ToLower(),integrator);
    }

    public static SfLibAdIntegration getAdIntegrationProvider(string provider)
    {
        provider = provider.ToLower();

        SfLibAdIntegration integ=null;
        _adIntegrations.TryGetValue(provider, out integ);
        return integ;
    }

    public static bool addAdPlacement(string placementSyntax)
    {
        bool added = false;

        if (placementSyntax != null && placementSyntax.Length > 0)
        {
            // The whole string is lowered, including provider names and syntax. Example:
            // "Main=Vungle,%60|#5" is stored under the key "main" with the syntax "vungle,%60|#5".
            placementSyntax = placementSyntax.ToLower();
            if (placementSyntax.Contains("="))
            {
                string[] parts = placementSyntax.Split(new char[]{'='});
                if (parts.Length > 1  &&  parts[0] != null && parts[0].Length > 0)
                {
                    SfLibAdPlacement placement = getAdPlacement(parts[0]);
                    // Adding the same syntax again returns false and keeps the old placement with
                    // its counters. A different syntax replaces it with a new placement whose
                    // counters start at zero.
                    if (placement != null && placement.getCurrentSyntaxString()==parts[1])
                    {
                        // Already exists
                        return false;
                    }

                    _adPlacements.Remove(parts[0]);

                    placement = new SfLibAdPlacement();
                    placement.initFromPlacementSyntax(parts[0], parts[1]);
                    _adPlacements.Add(parts[0], placement);
                   
                    added = true;
                }
            }
        }

        return added;
    }

    public static SfLibAdPlacement getAdPlacement(string placement)
    {
        placement = placement.ToLower();
        SfLibAdPlacement plac = null;
        _adPlacements.TryGetValue(placement, out plac);
        return plac;
    }

}
