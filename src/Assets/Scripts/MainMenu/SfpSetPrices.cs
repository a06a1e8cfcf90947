/*
 * Fills each price label with the store price of the pack at the same index.
 */
using UnityEngine;

public class SfpSetPrices : MonoBehaviour 
{
	public TextMesh[] _priceLabel ;
	
	public PackAddGold[] _transactionId ;

	Sparrow _sparrow;
	
	public void SetPrices()
	{
		// The arrays are paired by index, so _transactionId needs at least as many entries as
		// _priceLabel.
		for (int i = 0; i < _priceLabel.Length; ++i) 
		{
			_priceLabel[i].text = SfpAPI.GetPrice (_transactionId[i].transaction_ID);
		}
	}
}
