/*
 * Writes a Unibill inventory XML file describing the store settings and every purchase known to
 * SfLibBillerManager, then registers a Unibill billing integration. Everything happens in SfStart,
 * and only when a Sparrow instance exists. If SfLibBillerManager refuses the integration, it is
 * dropped and this object is destroyed. The file goes to the persistent data path as
 * unibillInventory.xml.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class SfUnibillConfig : MonoBehaviour{
    /// <summary>
    /// These inspector values are written unchanged into the inventory header; the bracketed key
    /// text is written as it stands unless it is replaced.
    /// </summary>
    public string _IOS_SKU = "1";
    public string _GooglePlayPublicKey = "[Your Key]";
    public bool _useAmazonSandbox = true;
    private Sparrow _sparrow;
    private SfBillerIntegrationUnibill _biller;

    void SfStart()
    {
		_sparrow = Sparrow.GetInstance();
		if (_sparrow != null) {
            // The file is written from SfLibBillerManager._purchases as it is at this moment, so
            // purchases added later are not in it.
            BuildXmlFile(SfLibBillerManager._purchases);
			_biller = new SfBillerIntegrationUnibill();
			if (!SfLibBillerManager.AddIntegration (SfBillerConfig.enBillers.UNIBILL, _biller)) {
				_biller = null;
				Destroy(gameObject);
			}
		}
	}
	
	private void BuildXmlFile(List<SfPurchase> items){
        Debug.Log(Application.persistentDataPath);
        // XmlWriter.Create with a file path creates the file, or overwrites one left from an
        // earlier run.
        XmlWriter writer = XmlWriter.Create(Application.persistentDataPath + "/unibillInventory.xml");
        writer.WriteStartDocument();

        writer.WriteStartElement("inventory");

        writer.WriteStartElement("iOSSKU");
        writer.WriteString(_IOS_SKU);
        writer.WriteEndElement();

        writer.WriteStartElement("androidBillingPlatform");
        // Any store other than GooglePlay is written as AmazonAppstore.
        if (_sparrow.androidStore == Sparrow.AndroidStore.GooglePlay){
            writer.WriteString("GooglePlay");
        } else {
            writer.WriteString("AmazonAppstore");
        }
        writer.WriteEndElement();

        writer.WriteStartElement("GooglePlayPublicKey");
        writer.WriteString(_GooglePlayPublicKey);
        writer.WriteEndElement();

        writer.WriteStartElement("useAmazonSandbox");
        // Written as the text true or false.
        writer.WriteString(_useAmazonSandbox ? "true" : "false");
        writer.WriteEndElement();

        // Each purchase becomes an item element inside inventory, after the four settings
        // elements.
        foreach (SfPurchase item in items)
        {
            PurchaseToXml(writer, item);
        }

        writer.WriteEndElement();

        writer.WriteEndDocument();
        writer.Close();
	}

    /// <summary>
    /// Writes one item with its id and a Consumable or NonConsumable type. The game object's name
    /// serves as both name and description, followed by one block per store. For example, a
    /// consumable "coins" item with no overrides gets a GooglePlay block with only price 1 and
    /// locale en_US, empty AmazonAppstore and MacAppStore blocks, and an AppleAppStore block with
    /// only price tier 1.
    /// </summary>
    private void PurchaseToXml(XmlWriter writer, SfPurchase item)
    {
        writer.WriteStartElement("item");
        writer.WriteAttributeString("id", item._id);
        writer.WriteAttributeString("purchaseType", item._consumable ? "Consumable" : "NonConsumable");

        writer.WriteStartElement("name");
        writer.WriteString(item.gameObject.name);
        writer.WriteEndElement();

        writer.WriteStartElement("description");
        writer.WriteString(item.gameObject.name);
        writer.WriteEndElement();

        writer.WriteStartElement("platforms");

        writer.WriteStartElement("GooglePlay");
        // A store-specific id element is written only when that store's override is set.
        if (item._googlePlay._override) {
            writer.WriteStartElement("GooglePlay.Id");
            writer.WriteString(item._googlePlay._id);
            writer.WriteEndElement();
        }
        // The price and locale are fixed values, not taken from the item.
        writer.WriteStartElement("priceInLocalCurrency");
        writer.WriteString("1");
        writer.WriteEndElement();
        writer.WriteStartElement("defaultLocale");
        writer.WriteString("en_US");
        writer.WriteEndElement();
        writer.WriteEndElement();

        writer.WriteStartElement("AmazonAppstore");
        if (item._amazonAppStore._override) {
            writer.WriteStartElement("AmazonAppstore.Id");
            writer.WriteString(item._amazonAppStore._id);
            writer.WriteEndElement();
        }
        writer.WriteEndElement();

        writer.WriteStartElement("AppleAppStore");
        if (item._appleAppStore._override) {
            writer.WriteStartElement("AppleAppStore.Id");
            writer.WriteString(item._appleAppStore._id);
            writer.WriteEndElement();
        }
        writer.WriteStartElement("appleAppStorePriceTier");
        writer.WriteString("1");
        writer.WriteEndElement();
        writer.WriteEndElement();

        writer.WriteStartElement("MacAppStore");
        if (item._macAppStore._override) {
            writer.WriteStartElement("MacAppStore.Id");
            writer.WriteString(item._macAppStore._id);
            writer.WriteEndElement();
        }
        writer.WriteEndElement();

        // The two closing calls end platforms and then item, in that order, to keep the nesting
        // valid.
        writer.WriteEndElement(); //End platforms
        writer.WriteEndElement(); //End Item
    }
}
