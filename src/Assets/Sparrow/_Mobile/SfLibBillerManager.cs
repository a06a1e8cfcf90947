/*
 * Routes in-app billing between the game and a single platform billing integration, and grants
 * purchased content locally. Call Initialise first to load the biller config and the scene's
 * SfPurchase components. Then call AddIntegration, then InitializeBiller, which hooks the stored
 * integration and starts it. The integration reports back through its events into the static On*
 * callbacks. Those callbacks update the shared _state and raise the public events of the same
 * names. Purchases, prices, titles and restores reach the integration only once _state is
 * BILLER_INITIALIZED; otherwise they return empty values or failure events.
 */
using UnityEngine;
using System.Collections.Generic;

public class SfLibBillerManager
{
    #region Statics

	/// <summary>
	/// Set by Initialise; AddIntegration reads the per-platform biller from it, so Initialise must
	/// run before any integration is added.
	/// </summary>
	private static SfBillerConfig _billerConfig;
    private static SfLibBillerIntegration _integration;
    /// <summary>
    /// Moves from UNINITIALIZED to INITIALIZING in InitializeBiller, then to INITIALIZED or back to
    /// UNINITIALIZED only in OnBillerReady.
    /// </summary>
    private static enState _state = enState.BILLER_UNINITIALIZED;
    /// <summary>
    /// Holds only integrations whose name matched the configured biller for the running platform
    /// when they were added.
    /// </summary>
    private static Dictionary<SfBillerConfig.enBillers, SfLibBillerIntegration> _integrations = new Dictionary<SfBillerConfig.enBillers, SfLibBillerIntegration>();

    /// <summary>
    /// Filled by Initialise and read by GetPurchaseAmount, OnPurchaseComplete and
    /// OnTransactionsRestored.
    /// </summary>
    public static List<SfPurchase> _purchases;

	#endregion

    #region Events

    public static event System.Action<bool> onBillerReady;
    public static event System.Action<string> onPurchaseCancelled;
    public static event System.Action<string> onPurchaseComplete;
    public static event System.Action<string> onPurchaseFailed;
    public static event System.Action<string> onPurchaseRefunded;
    public static event System.Action<bool> onTransactionsRestored;

    #endregion

    #region private classes etc.

    private enum enState
    {
        BILLER_UNINITIALIZED = 0,
        BILLER_INITIALIZING,
        BILLER_INITIALIZED,
    }

    #endregion

    #region Public methods

    public static void Initialise()
    {
        _billerConfig = UnityEngine.Object.FindObjectOfType(typeof(SfBillerConfig)) as SfBillerConfig;

        SfPurchase[] purchases = UnityEngine.Object.FindObjectsOfType(typeof(SfPurchase)) as SfPurchase[];
        // The list is rebuilt on every call, so a repeated Initialise replaces the earlier set of
        // purchases.
        _purchases = new List<SfPurchase>();

        foreach (SfPurchase p in purchases)
        {
            _purchases.Add(p);
        }
    }

    public static bool AddIntegration(SfBillerConfig.enBillers name, SfLibBillerIntegration integration)
    {
        SfBillerConfig.enBillers checkAgainst;

        bool returnValue = false;

		// Android and iOS use their own configured biller; every other platform, including the
		// editor, falls back to the editor biller.
		if (Application.platform == RuntimePlatform.Android)
		{
			checkAgainst = _billerConfig._androidBiller;
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			checkAgainst = _billerConfig._iosBiller;
		}
		else
		{
			checkAgainst = _billerConfig._editorBiller;
		}

		// For example, with Android configured for biller X, adding X on Android stores it and
		// returns true, while any other name returns false and is not stored. Dictionary.Add
		// throws if the same name is added twice.
		if (name == checkAgainst)
		{
			_integrations.Add(name, integration);
			returnValue = true;
		}
		
		return returnValue;
    }

    private static SfLibBillerIntegration GetIntegration()
    {
        SfLibBillerIntegration returnValue = null;

        // Returns the first stored integration whose key is not NONE, or null when none qualifies.
        foreach (KeyValuePair<SfBillerConfig.enBillers, SfLibBillerIntegration> kvp in _integrations)
        {
            if (kvp.Key != SfBillerConfig.enBillers.NONE)
            {
                returnValue = kvp.Value;
                break;
            }
        }

        return returnValue;
    }

    /// <summary>
    /// Returns the current biller state.
    /// </summary>
    public static bool IsBillerReady()
    {
        return _state == enState.BILLER_INITIALIZED;
    }

    /// <summary>
    /// Initializes the biller, using the integration
    /// registered for the current platform.
    /// </summary>
    public static void InitializeBiller()
    {
        // A call made while INITIALIZING does nothing, so the integration is not started twice
        // while it reports back.
        if (_state == enState.BILLER_UNINITIALIZED)
        {
            _state = enState.BILLER_INITIALIZING;

            // The integration is hooked only once; later calls reuse the hooked one.
            if (_integration == null)
            {
                SfLibBillerIntegration integration = GetIntegration();
                if (integration != null) { HookIntegration(integration); }
            }

            if (_integration != null)
            {
                // Only an integration still UNINITIALIZED is started; its readiness arrives later
                // through onBillerReady into OnBillerReady.
                if (_integration._state == SfLibBillerIntegration.enIntegrationState.UNINITIALIZED)
                {
                    _integration.Initialise();
                }
                else
                {
                    // Reporting CRITICAL_ERROR resets _state to UNINITIALIZED, so a later
                    // InitializeBiller call can try again.
                    OnBillerReady(SfLibBillerIntegration.enSfBillerState.CRITICAL_ERROR);
                }
            }
            else
            {
                OnBillerReady(SfLibBillerIntegration.enSfBillerState.CRITICAL_ERROR);
            }

        }
        else if (_state == enState.BILLER_INITIALIZED)
        {
            // When already initialized, a repeated call raises onBillerReady(true) again, so late
            // subscribers still get the result.
            OnBillerReady(SfLibBillerIntegration.enSfBillerState.SUCCESS);
        }
    }

    /// <summary>
    /// Starts a transaction for the give purchase ID.
    /// </summary>
    /// <param name='purchaseID'>
    /// Purchase identifier.
    /// </param>
    public static void InitiatePurchase(string purchaseID)
    {
        if (_state == enState.BILLER_INITIALIZED)
        {
            _integration.InitiatePurchase(purchaseID);
        }
        else
        {
            // When the biller is not ready, failure is reported at once through the same callback
            // the integration would use.
            OnPurchaseFailed(purchaseID);
        }
    }

    /// <summary>
    /// Returns the price for the purchase id
    /// </summary>
    /// <returns>
    /// The purchase price
    /// </returns>
    /// <param name='purchaseId'>
    /// Purchase identifier.
    /// </param>
    public static string GetPurchasePrice(string purchaseId)
    {
        // Stays empty until the biller is initialized.
        string returnValue = string.Empty;

        if (_state == enState.BILLER_INITIALIZED)
        {
            returnValue = _integration.GetPurchasePrice(purchaseId);
        }

        return returnValue;
    }

    /// <summary>
    /// Returns the title for the purchase id
    /// </summary>
    /// <returns>
    /// The purchase title
    /// </returns>
    /// <param name='purchaseId'>
    /// Purchase identifier.
    /// </param>
    public static string GetPurchaseTitle(string purchaseId)
    {
        string returnValue = string.Empty;

        if (_state == enState.BILLER_INITIALIZED)
        {
            returnValue = _integration.GetPurchaseTitle(purchaseId);
        }

        return returnValue;
    }

    /// <summary>
    /// Gets the purchase amount.
    /// </summary>
    /// <returns>
    /// The purchase amount.
    /// </returns>
    /// <param name='purchaseId'>
    /// Purchase identifier.
    /// </param>
    public static string GetPurchaseAmount(string purchaseId)
    {
        string returnValue = string.Empty;
        
        // Reads the local SfPurchase components rather than the integration, so it works before
        // the biller is ready. There is no break, so when several purchases share an id the last
        // match wins; with no match the result is empty.
        foreach (SfPurchase p in _purchases)
        {
            if (p._id.Equals(purchaseId)) { returnValue = string.Empty + p._amount; }
        }

        return returnValue;
    }

    /// <summary>
    /// Restores the previous transactions.
    /// </summary>
    public static void RestoreTransactions()
    {
        if (_state == enState.BILLER_INITIALIZED)
        {
            _integration.RestoreTransactions();
        }
        else
        {
            OnTransactionsRestored(false);
        }
    }

    #endregion

    #region private methods

    /// <summary>
    /// Routes every integration event through this class's static callbacks, so local granting and
    /// state changes happen before the public events fire.
    /// </summary>
    private static void HookIntegration(SfLibBillerIntegration integration)
    {
        _integration = integration;

        integration.onBillerReady += OnBillerReady;
        integration.onPurchaseCancelled += OnPurchaseCancelled;
        integration.onPurchaseComplete += OnPurchaseComplete;
        integration.onPurchaseFailed += OnPurchaseFailed;
        integration.onPurchaseRefunded += OnPurchaseRefunded;
        integration.onTransactionsRestored += OnTransactionsRestored;
    }

    private static void UnhookIntegration()
    {
        if (_integration != null)
        {
            _integration.onBillerReady -= OnBillerReady;
            _integration.onPurchaseCancelled -= OnPurchaseCancelled;
            _integration.onPurchaseComplete -= OnPurchaseComplete;
            _integration.onPurchaseFailed -= OnPurchaseFailed;
            _integration.onPurchaseRefunded -= OnPurchaseRefunded;
            _integration.onTransactionsRestored -= OnTransactionsRestored;
        }

        _integration = null;
    }

    #endregion

    #region private callbacks

    public static void OnBillerReady(SfLibBillerIntegration.enSfBillerState state)
    {
        // Any state other than CRITICAL_ERROR counts as success.
        if (state != SfLibBillerIntegration.enSfBillerState.CRITICAL_ERROR)
        {
            _state = enState.BILLER_INITIALIZED;
        }
        else
        {
            _state = enState.BILLER_UNINITIALIZED;
        }

        if (onBillerReady != null) { onBillerReady(state != SfLibBillerIntegration.enSfBillerState.CRITICAL_ERROR); }
    }

    public static void OnPurchaseCancelled(string purchaseId)
    {
        if (onPurchaseCancelled != null)
        {
            onPurchaseCancelled(purchaseId);
        }
    }
    
    public static void OnPurchaseComplete(string purchaseId)
    {
        // Content is granted before onPurchaseComplete is raised, so listeners see updated
        // balances.
        Sparrow sf = Sparrow.GetInstance();

        if ((UnityEngine.Object)sf != null)
        {
            foreach (SfPurchase p in _purchases)
            {
                if (p._id.Equals(purchaseId))
                {
                    // Only the first purchase with a matching id is granted. A currency purchase
                    // adds _amount to the virtual currency; any other purchase raises its virtual
                    // good's quantity by _amount.
                    if (p._isCurrency)
                    {
                        sf.VcAddAmount(p._amount);
                    }
                    else
                    {
                        sf.vgIncrease(p._virtualGoodId, p._amount);
                    }
                    break;
                }
            }
        }

        // Raised even when there is no Sparrow instance or no matching purchase.
        if (onPurchaseComplete != null) { onPurchaseComplete(purchaseId); }
    } 
    
    public static void OnPurchaseFailed(string purchaseId)
    {
        if (onPurchaseFailed != null) { onPurchaseFailed(purchaseId); }
    } 

    public static void OnPurchaseRefunded(string purchaseId)
    {
        if (onPurchaseRefunded != null) { onPurchaseRefunded(purchaseId); }
    } 
    
    public static void OnTransactionsRestored(bool success)
    {
        if (success)
        {
            Sparrow sf = Sparrow.GetInstance();

            if (sf != null)
            {
                SfVirtualGood vg;

                foreach (SfPurchase p in _purchases)
                {
                    // Consumable purchases are skipped, so restores only bring back one-time
                    // goods.
                    if (!p._consumable)
                    {
                        if (_integration.GetPurchaseCount(p._id) != 0)
                        {
                            vg = sf.VgGetItem(p._virtualGoodId);

                            if (vg != null)
                            {
                                // For example, a non-consumable with a purchase count of 2 whose
                                // good has quantity 0 becomes 1. If the quantity is already 1 or
                                // more, nothing changes, so repeated restores do not stack.
                                if (vg.GetQuantity() == 0) { sf.VgIncrease(vg, 1); }
                            }
                        }
                    }
                }
            }
        }

        // Listeners receive the integration's original success flag, whether or not any good was
        // granted.
        if (onTransactionsRestored != null) { onTransactionsRestored(success); }
    } 

    #endregion
}
