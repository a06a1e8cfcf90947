/*
 * Sends eventName to Sparrow's event tracking at Start, or only through Track when manuelTrack is
 * set; empty names are skipped.
 */
using UnityEngine;

public class SfTrackEvent : MonoBehaviour
{
	public string eventName = string.Empty;
	public bool manuelTrack = false;

	// Use this for initialization
	void Start ()
	{
		if (!manuelTrack)
		{
			Track ();
		}
	}

	public void Track ()
	{
		if ((eventName != null) && (eventName.Length>0))
		{
			Sparrow sf = Sparrow.GetInstance ();
			
			if (sf != null)
			{
				sf.TrackEvent (eventName);
			}
		}
	}
}
