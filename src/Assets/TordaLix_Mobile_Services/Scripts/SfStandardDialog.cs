/*
 * Shows a native Android yes/no alert through EtceteraAndroid and turns the answer into callbacks.
 * The alert event handlers only set flags. Update acts on a flag by starting a coroutine that
 * waits half a second, sends SfDialogConfirm or SfDialogCancel to this object and raises OnConfirm
 * or OnCancel. It then resets the flags and, if destroyWhenDone is set, destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SfStandardDialog : MonoBehaviour
{
	public static void QuickShowDialogYesNo (string title, string description, string txtYes, string txtNo, DialogEvent confirmEvent, DialogEvent cancelEvent)
	{
		GameObject go = new GameObject ("sf.temp.dialog");
		SfStandardDialog sfds = go.AddComponent<SfStandardDialog> ();

		sfds.title = title;
		sfds.description = description;

		sfds.txtYes = txtYes;
		sfds.txtNo = txtNo;
		
		sfds.dialogType = DialogType.YesNo;
		sfds.destroyWhenDone = true;

		if (confirmEvent != null)
		{
			sfds.OnConfirm = confirmEvent;
		}
		
		if (cancelEvent != null)
		{
			sfds.OnCancel = cancelEvent;
		}
		
		// AddComponent runs OnEnable at once, so the alert handlers are subscribed before the
		// alert appears; dialogShowMode stays Manual, so Start does not show it a second time.
		sfds.ShowDialog ();
	}

	public delegate void DialogEvent ();

	public event DialogEvent OnConfirm;
	public event DialogEvent OnCancel;

	// Types
	public enum DialogType { YesNo }
	public enum DialogShowMode { Manual, Start, OnClick, AppResume }

	// Vars
	public DialogType dialogType = DialogType.YesNo;
	public DialogShowMode dialogShowMode = DialogShowMode.Manual;

	public string title = string.Empty;
	public string description = string.Empty;

	bool fireConfirm = false;
	bool fireCancel = false;

	bool processSelection = false;

	public bool destroyWhenDone = true;

	public string txtYes = "Yes";
	public string txtNo = "No";

	// Use this for initialization
	void Start ()
	{
		if (dialogShowMode == DialogShowMode.Start)
		{
			ShowDialog ();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// processSelection stops a second coroutine from starting while one is waiting; confirm
		// wins if both flags are set in the same frame.
		if (!processSelection)
		{
			if (fireConfirm)
			{
				processSelection = true;
				StartCoroutine (DoConfirm ());
			}
			else if (fireCancel)
			{
				processSelection = true;
				StartCoroutine (DoCancel ());
			}
		}
	}

	// Show dialog
	public void ShowDialog ()
	{
		EtceteraAndroid.showAlert (title, description, txtYes, txtNo);
	}
	
	// Dialog control
	public void OnApplicationPause (bool pause)
	{
		if (!pause)
		{
			if (dialogShowMode == DialogShowMode.AppResume)
			{
				ShowDialog ();
			}
		}
	}

	void SelectionDone ()
	{
		fireConfirm = fireCancel = processSelection = false;
		if (destroyWhenDone)
		{
			Destroy (gameObject);
		}
	}
	
	IEnumerator DoConfirm ()
	{
		yield return new WaitForSeconds (0.5f);

		SendMessage ("SfDialogConfirm", SendMessageOptions.DontRequireReceiver);
		
		if (OnConfirm != null)
		{
			OnConfirm ();
		}

		SelectionDone ();
	}
	
	IEnumerator DoCancel ()
	{
		yield return new WaitForSeconds (0.5f);

		SendMessage ("SfDialogCancel", SendMessageOptions.DontRequireReceiver);
		
		if (OnCancel != null)
		{
			OnCancel ();
		}
		
		SelectionDone ();
	}

	void OnEnable ()
	{
		// These are static manager events, so every enabled instance reacts to any alert, not only
		// to the one it showed.
		EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClickedEvent;
		EtceteraAndroidManager.alertCancelledEvent += alertCancelledEvent;
	}

	void OnDisable ()
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= alertButtonClickedEvent;
		EtceteraAndroidManager.alertCancelledEvent -= alertCancelledEvent;
	}

	void alertButtonClickedEvent (string positiveButton )
	{
		// Buttons are told apart by their labels, so if txtYes and txtNo are equal, every click
		// counts as confirm.
		if (positiveButton == txtYes)
		{
			fireConfirm = true;
		}
		else if (positiveButton == txtNo)
		{
			fireCancel = true;
		}
	}

	void alertCancelledEvent ()
	{
		// USER CANCELED
		fireCancel = true;
	}
}
