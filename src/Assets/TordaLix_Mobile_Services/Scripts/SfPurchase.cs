/*
 * Describes one purchasable item as inspector data: a base ID, whether it grants currency or a
 * virtual good and how much, a tracking price, and per-store entries that pair an _override flag
 * with an alternative ID.
 */
using UnityEngine;

public class SfPurchase : MonoBehaviour
{
	[System.Serializable]
	public class SfPurchaseOverrideID
	{
		public bool _override;
		public string _id;
	}

	public string _id;

	public bool _isCurrency = false;
	public string _virtualGoodId = string.Empty;
	public int _amount = 0;
	public bool _consumable = false;

	public double trackingPrice = 0d;

	public SfPurchaseOverrideID _googlePlay = new SfPurchaseOverrideID ();
	public SfPurchaseOverrideID _amazonAppStore = new SfPurchaseOverrideID ();
	public SfPurchaseOverrideID _appleAppStore = new SfPurchaseOverrideID ();
	public SfPurchaseOverrideID _macAppStore = new SfPurchaseOverrideID ();

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
