/*
 * SfStart copies the inspector URL into a static field so that the static OpenFacebookPage can
 * open it; before that, the call does nothing.
 */
using UnityEngine;

public class SfFacebookConfig : MonoBehaviour {

	public string fabebookPageUrl;
	
	// Use this for initialization
	void SfStart () {
		_fabebookPageUrl = fabebookPageUrl;
	}

	private static string _fabebookPageUrl = null;
	public static void OpenFacebookPage() {
		if (_fabebookPageUrl != null) {
			Application.OpenURL(_fabebookPageUrl);
		}
	}
}
