/*
 * Opens the configured Facebook page when this object receives an OnClick message.
 */
using UnityEngine;

public class SfFacebookIcon : MonoBehaviour {

	void OnClick() {
		SfFacebookConfig.OpenFacebookPage();
	}
}
