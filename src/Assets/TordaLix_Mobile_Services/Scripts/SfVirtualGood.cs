/*
 * Holds inspector data for one virtual good; its quantity is read from PlayerPrefs under a key
 * built from the game object's name.
 */
using UnityEngine;

public class SfVirtualGood : MonoBehaviour
{
	public int initialQuantity = 0;
	public int maxQuantity = -1;

	public int vcUnitPrice = 0;

	public string title = string.Empty;
	public string description = string.Empty;
	public string gategory = string.Empty;

	public int type = 0;

	public bool disableTracking = false;

	public int GetQuantity ()
	{
		return PlayerPrefs.GetInt ("sf.vgq." + gameObject.name);
	}
}
