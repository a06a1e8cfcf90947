/*
 * When touched, starts a store purchase for the configured transaction id and fetches the Sparrow
 * instance on first use.
 */
using UnityEngine;
public class PackAddGold : MenuButton {
	
	public int _val;
	public string transaction_ID;
	public CameraMenuParametrs id;
	Sparrow _sparrow;
	
	public override void OnTouch ()
	{
		if(_sparrow == null)
			_sparrow = Sparrow.GetInstance();
		if(_sparrow != null) {
			_sparrow.InitiatePurchase(transaction_ID);
		}
	}
}
