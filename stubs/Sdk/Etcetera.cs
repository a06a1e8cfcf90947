// Stands in for the Etcetera Android plugin's native alert (EtceteraAndroid, EtceteraAndroidManager): a plain stand-in, nothing is drawn.
// showAlert keeps the open alert; the host answers it with AnswerAlert, which raises the button or cancel event.
using System;
using System.Collections.Generic;

public class EtceteraAndroid {
	public class Alert {
		public string title, message, positiveButton, negativeButton;
	}

	// Read by the host
	public static Alert openAlert = null;
	public static List<Alert> alertsShown = new List<Alert>();

	public static void showAlert(string title, string message, string positiveButton, string negativeButton) {
		Alert a = new Alert();
		a.title = title;
		a.message = message;
		a.positiveButton = positiveButton;
		a.negativeButton = negativeButton;
		alertsShown.Add(a);
		openAlert = a;
	}

	// The host's answer to the open alert: "cancel", or the text of the button pressed. False when no alert is open.
	public static bool AnswerAlert(string text) {
		if (openAlert == null) return false;
		openAlert = null;
		if (text == "cancel") {
			EtceteraAndroidManager.RaiseCancelled();
		} else {
			EtceteraAndroidManager.RaiseButtonClicked(text);
		}
		return true;
	}
}

public class EtceteraAndroidManager {
	public static event Action<string> alertButtonClickedEvent = null;
	public static event Action alertCancelledEvent = null;

	internal static void RaiseButtonClicked(string text) {
		if (alertButtonClickedEvent != null) alertButtonClickedEvent(text);
	}

	internal static void RaiseCancelled() {
		if (alertCancelledEvent != null) alertCancelledEvent();
	}
}
