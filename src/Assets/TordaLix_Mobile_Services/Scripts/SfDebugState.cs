/*
 * Holds debug settings for the inspector, but Start always sets switchedOn to false and destroys
 * its own game object in its first Start.
 */
using UnityEngine;

public class SfDebugState : MonoBehaviour
{
	public bool switchedOn = true;
	public bool debugClearSavedData = false;
	
	public bool debugConfigVc = true;
	
	public string debugConfigVgUid = string.Empty;
	
	public int outCurrencyAmount = 0;
	public int outVgQuantity = 0;
	public float outTimeScale = 0f;
	
	private float debugConfigInterval = 2f;
	
	private Sparrow _sf = null;
	private SfVirtualGood _vg = null;
	private string _vgcached = string.Empty;
	
	void Awake ()
	{
	}
	
	// Use this for initialization
	void Start ()
	{
		switchedOn = false;
		if (!switchedOn)
		{
			Destroy (gameObject);
			return;
		}
	}
	
	void OnDestroy ()
	{
	}
}
