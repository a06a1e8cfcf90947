// Stands in for the Fuse (Fuseboxx) analytics and ads SDK: a plain stand-in, nothing is sent anywhere.
// It keeps what the game gives it in public static lists, answers from what the host set, and raises the events the integration code waits for.
using System;
using System.Collections;
using System.Collections.Generic;

public class FuseAPI {
	public enum PurchaseState { PURCHASED, REFUNDED }

	public class RegisteredEvent {
		public string name, paramName, paramValue, variableName;
		public double variableValue;
	}

	public class InAppPurchase {
		public PurchaseState state;
		public string store, product, transactionId, title, currency;
		public DateTime date;
		public double price;
	}

	// Set by the host
	public static Dictionary<string, string> gameConfiguration = new Dictionary<string, string>();
	public static int adsAvailable = 1;
	public static int sessionLoginError = 0;

	// Read by the host
	public static List<string> sessionsStarted = new List<string>();
	public static List<RegisteredEvent> events = new List<RegisteredEvent>();
	public static List<int[]> currencies = new List<int[]>();
	public static List<int> levels = new List<int>();
	public static List<InAppPurchase> purchases = new List<InAppPurchase>();
	public static int adChecks = 0;
	public static int adsShown = 0;
	public static int moreGamesShown = 0;
	public static int notificationsShown = 0;

	// GameData*, AdClicked, OverlayWillClose and NotificationAction answer server or player actions that this stand-in has none of: never raised.
#pragma warning disable 0414
	public static event Action SessionStartReceived = null;
	public static event Action<int> SessionLoginError = null;
	public static event Action GameConfigurationReceived = null;
	public static event Action<int, int> GameDataError = null;
	public static event Action<string, string, Hashtable, int> GameDataReceived = null;
	public static event Action<int> GameDataSetAcknowledged = null;
	public static event Action<int, int> AdAvailabilityResponse = null;
	public static event Action AdClicked = null;
	public static event Action AdDisplayed = null;
	public static event Action AdWillClose = null;
	public static event Action OverlayWillClose = null;
	public static event Action<string> NotificationAction = null;
#pragma warning restore 0414

	public static void StartSession(string gameId) {
		sessionsStarted.Add(gameId);
		if (sessionLoginError != 0) {
			if (SessionLoginError != null) SessionLoginError(sessionLoginError);
			return;
		}
		if (SessionStartReceived != null) SessionStartReceived();
		if (GameConfigurationReceived != null) GameConfigurationReceived();
	}

	public static string GetGameConfigurationValue(string key) {
		string value;
		if (key != null && gameConfiguration.TryGetValue(key, out value)) return value;
		return null;
	}

	public static void RegisterEvent(string name) {
		RegisterEvent(name, null, null, null, 0);
	}

	public static void RegisterEvent(string name, string paramName, string paramValue, string variableName, double variableValue) {
		RegisteredEvent e = new RegisteredEvent();
		e.name = name;
		e.paramName = paramName;
		e.paramValue = paramValue;
		e.variableName = variableName;
		e.variableValue = variableValue;
		events.Add(e);
	}

	public static void RegisterCurrency(int type, int balance) {
		currencies.Add(new int[] { type, balance });
	}

	public static void RegisterLevel(int level) {
		levels.Add(level);
	}

	public static void RegisterInAppPurchase(PurchaseState state, string store, string product, string transactionId, DateTime date, string title, double price, string currency) {
		InAppPurchase p = new InAppPurchase();
		p.state = state;
		p.store = store;
		p.product = product;
		p.transactionId = transactionId;
		p.date = date;
		p.title = title;
		p.price = price;
		p.currency = currency;
		purchases.Add(p);
	}

	public static void CheckAdAvailable() {
		adChecks++;
		if (AdAvailabilityResponse != null) AdAvailabilityResponse(adsAvailable, 0);
	}

	public static void ShowAd() {
		adsShown++;
		if (AdDisplayed != null) AdDisplayed();
		if (AdWillClose != null) AdWillClose();
	}

	public static void DisplayMoreGames() {
		moreGamesShown++;
	}

	public static void DisplayNotifications() {
		notificationsShown++;
	}
}
