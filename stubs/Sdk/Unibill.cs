// Stands in for the Unibill store plugin (Unibiller, UnibillState, PurchasableItem): a plain stand-in, no store is reached and nothing is paid.
// Initialise reads the inventory XML that SfUnibillConfig wrote; a purchase is answered unpaid (cancelled);
// only a test's own call to CompletePurchaseForTest completes one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public class PurchasableItem {
	public string Id { get; private set; }
	public string localizedTitle { get; private set; }
	public string localizedPriceString { get; private set; }

	public PurchasableItem(string id, string title, string price) {
		Id = id;
		localizedTitle = title;
		localizedPriceString = price;
	}
}

public class Unibiller {
	// Read by the host
	public static string inventoryPath = null;
	public static List<PurchasableItem> items = new List<PurchasableItem>();
	public static Dictionary<string, int> purchaseCounts = new Dictionary<string, int>();
	public static List<string> purchasesStarted = new List<string>();
	public static int restoreCalls = 0;

	public static event Action<UnibillState> onBillerReady = null;
	public static event Action<PurchasableItem> onPurchaseCancelled = null;
	public static event Action<PurchasableItem> onPurchaseComplete = null;
	public static event Action<PurchasableItem> onPurchaseFailed = null;
	// No store refunds here: nothing is kept for it.
	public static event Action<PurchasableItem> onPurchaseRefunded { add { } remove { } }
	public static event Action<bool> onTransactionsRestored = null;

	public static void Initialise() {
		inventoryPath = UnityEngine.Application.persistentDataPath + "/unibillInventory.xml";
		List<PurchasableItem> read = new List<PurchasableItem>();
		UnibillState state = UnibillState.SUCCESS;
		try {
			XmlDocument doc = new XmlDocument();
			doc.Load(inventoryPath);
			foreach (XmlElement item in doc.SelectNodes("/inventory/item")) {
				string id = item.GetAttribute("id");
				if (id.Length == 0) continue;
				read.Add(new PurchasableItem(id, Text(item, "name"), Price(item)));
			}
		} catch (Exception e) {
			if (!(e is IOException || e is XmlException || e is UnauthorizedAccessException)) throw;
			state = UnibillState.CRITICAL_ERROR;
		}
		items = read;
		if (onBillerReady != null) onBillerReady(state);
	}

	private static string Text(XmlElement parent, string path) {
		XmlNode n = parent.SelectSingleNode(path);
		return n == null ? string.Empty : n.InnerText;
	}

	// The GooglePlay price, shown in the currency of the item's defaultLocale (e.g. en_US: "$1.00").
	private static string Price(XmlElement item) {
		string price = Text(item, "platforms/GooglePlay/priceInLocalCurrency");
		decimal amount;
		if (!decimal.TryParse(price, NumberStyles.Number, CultureInfo.InvariantCulture, out amount)) return price;
		try {
			string locale = Text(item, "platforms/GooglePlay/defaultLocale").Replace('_', '-');
			return amount.ToString("C", CultureInfo.GetCultureInfo(locale));
		} catch (CultureNotFoundException) {
			return amount.ToString("0.00", CultureInfo.InvariantCulture);
		}
	}

	public static PurchasableItem GetPurchasableItemById(string id) {
		foreach (PurchasableItem item in items) {
			if (item.Id == id) return item;
		}
		return null;
	}

	public static int GetPurchaseCount(string id) {
		int count;
		return id != null && purchaseCounts.TryGetValue(id, out count) ? count : 0;
	}

	// Answered unpaid: cancelled for a known item, failed for an unknown id.
	public static void initiatePurchase(string id) {
		purchasesStarted.Add(id);
		PurchasableItem item = GetPurchasableItemById(id);
		if (item != null) {
			if (onPurchaseCancelled != null) onPurchaseCancelled(item);
		} else {
			if (onPurchaseFailed != null) onPurchaseFailed(new PurchasableItem(id, string.Empty, string.Empty));
		}
	}

	public static void restoreTransactions() {
		restoreCalls++;
		if (onTransactionsRestored != null) onTransactionsRestored(true);
	}

	// For tests only: completes a purchase of a known item, counts it and raises onPurchaseComplete. False for an unknown id.
	public static bool CompletePurchaseForTest(string id) {
		PurchasableItem item = GetPurchasableItemById(id);
		if (item == null) return false;
		purchaseCounts[id] = GetPurchaseCount(id) + 1;
		if (onPurchaseComplete != null) onPurchaseComplete(item);
		return true;
	}
}
