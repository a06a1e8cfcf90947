/*
 * Billing integration that forwards purchases, price and title lookups, purchase counts and
 * restores to Unibiller, and maps Unibiller's events back to the base class callbacks by item id.
 * DoInitialise has to run first: it subscribes all six handlers before calling
 * Unibiller.Initialise, so the ready event has a listener.
 */
using UnityEngine;

public class SfBillerIntegrationUnibill : SfLibBillerIntegration{
	
	public override bool DoInitialise(){
        Unibiller.onBillerReady += OnBillerReadyEvent;
        Unibiller.onPurchaseCancelled += OnPurchaseCancelledEvent;
        Unibiller.onPurchaseComplete += OnPurchaseCompleteEvent;
        Unibiller.onPurchaseFailed += OnPurchaseFailedEvent;
        Unibiller.onPurchaseRefunded += OnPurchaseRefundedEvent;
        Unibiller.onTransactionsRestored += OnTransactionsRestoredEvent;
        Unibiller.Initialise();
		return true;
	}
	
	/// <summary>
	/// Both overloads only start the purchase. The outcome arrives later through one of the event
	/// handlers below.
	/// </summary>
	public override bool DoInitiatePurchase(SfPurchase item){
		Unibiller.initiatePurchase(item._id);
		return true;
	}

    public override bool DoInitiatePurchase(string purchaseId)
    {
        Unibiller.initiatePurchase(purchaseId);
        return true;
    }

    /// <summary>
    /// Both the price and the title come from the purchasable item that Unibiller looks up by id.
    /// </summary>
    public override string GetPurchasePrice(string purchaseId)
    {
        return Unibiller.GetPurchasableItemById(purchaseId).localizedPriceString;
    }

    public override string GetPurchaseTitle(string purchaseId)
    {
        return Unibiller.GetPurchasableItemById(purchaseId).localizedTitle;
    }

    public override int GetPurchaseCount(SfPurchase item)
    {
        return Unibiller.GetPurchaseCount(item._id);
    }

    public override int GetPurchaseCount(string purchaseId)
    {
        return Unibiller.GetPurchaseCount(purchaseId);
    }
	
	public override bool DoRestoreTransactions(){
		Unibiller.restoreTransactions();
		return true;
	}
	
	//INTERFACE
	public void OnBillerReadyEvent(UnibillState state){
		switch(state){
		case UnibillState.SUCCESS:
			OnBillerReady(enSfBillerState.SUCCESS);
			break;
		case UnibillState.SUCCESS_WITH_ERRORS:
			OnBillerReady(enSfBillerState.SUCCESS_WITH_ERRORS);
			break;
		case UnibillState.CRITICAL_ERROR:
			OnBillerReady(enSfBillerState.CRITICAL_ERROR);
			break;
		}	
	}
	
	/// <summary>
	/// The purchase handlers pass only the item's Id on to the base class.
	/// </summary>
	public void OnPurchaseCancelledEvent(PurchasableItem item){
		OnPurchaseCancelled(item.Id);
	}
	
	public void OnPurchaseCompleteEvent(PurchasableItem item){
        Debug.Log("Unibill Complete");
		OnPurchaseComplete(item.Id);
	}
	
	public void OnPurchaseFailedEvent(PurchasableItem item){
		OnPurchaseFailed(item.Id);
	}
	
	public void OnPurchaseRefundedEvent(PurchasableItem item){
		OnPurchaseRefunded(item.Id);
	}
	
	public void OnTransactionsRestoredEvent(bool success){
		OnTransactionsRestored(success);
	}
}
