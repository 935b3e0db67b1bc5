/*
 * Holds one shop product: master-data fields, store-provided price fields and the computed bonus
 * flags. toJson serializes it for the purchase backup, setDataFromMasterJSON fills the master
 * fields, and setDataFromJson restores a backup entry by reading both groups.
 */
using System;
using SimpleJSON;

public class PaidItemDetail
{
    /// <summary>
    /// Equals the number of keys toJson writes, and restoreBackUp discards backups with fewer keys,
    /// so adding a key to toJson needs this raised to match.
    /// </summary>
    public const int KEY_COUNT = 17;//backuped keys. new JSONNode(item.toJson().ToString()).Count
    public int amount;
    public int itemID;
    public string itemType;
    public string productID;
    public int vipPoint;
    public string icon;

    public int dispOrder;
    public bool enable;
    public bool origin = false;
    public bool popular = false;
    public double estimatedJPY;

    //provided by IAP SDK.
    public string price;
    public string title;
    public string description;
    public string currencyCode;
    public double priceAmount;

    /// <summary>
    /// Filled by PurchaseSystem's aggregateBonus and never serialized.
    /// </summary>
    public int bonus = 0;
    public bool bestValue = false;
    
    /// <summary>
    /// Only read back from a backup; toJson writes the running bundle version instead of this
    /// field.
    /// </summary>
    public string appver;

    public PaidItemDetail()
    {
    }

    public JSONClass toJson(){
        // Commas are removed from price, title and description before storing, so these three must
        // be non-null here or Replace throws.
        return new JSONClass(){
            {"amount", new JSONData(amount)},
            {"itemID", new JSONData(itemID)},
            {"itemType", new JSONData(itemType)},
            {"productID", new JSONData(productID)},
            {"vipPoint", new JSONData(vipPoint)},
            {"icon", new JSONData(icon)},
            {"dispOrder", new JSONData(dispOrder)},
            {"enable", new JSONData(enable)},
            {"origin", new JSONData(origin)},
            {"popular", new JSONData(popular)},
            {"estimatedJPY", new JSONData(estimatedJPY)},
            {"price", new JSONData(price.Replace(",", string.Empty))},
            {"title", new JSONData(title.Replace(",", string.Empty))},
            {"description", new JSONData(description.Replace(",", string.Empty))},
            {"currencyCode", new JSONData(currencyCode)},
            {"priceAmount", new JSONData(priceAmount)},
            {"appver", new JSONData(SystemInfomation.BundleVesion)}
        };
    }

    /// <summary>
    /// Reads the eleven master keys and leaves price, title, description, currencyCode and
    /// priceAmount untouched.
    /// </summary>
    public void setDataFromMasterJSON(JSONNode json)
    {
        amount = json["amount"].AsInt;
        itemID = json["itemID"].AsInt;
        itemType = json["itemType"].ToString();
        productID = json["productID"].ToString();
        vipPoint = json["vipPoint"].AsInt;
        icon = json["icon"].ToString();

        dispOrder = json["dispOrder"].AsInt;
        enable = json["enable"].AsBool;
        origin = json["origin"].AsBool;
        popular = json["popular"].AsBool;
        estimatedJPY = json["estimatedJPY"].AsDouble;
    }

    /// <summary>
    /// Restores a backup entry; the text fields use ToString, which gives their bare text.
    /// </summary>
    public void setDataFromJson(JSONNode json)
    {
        setDataFromMasterJSON(json);
        price = json["price"].ToString();
        title = json["title"].ToString();
        description = json["description"].ToString();
        currencyCode = json["currencyCode"].ToString();
        priceAmount = json["priceAmount"].AsDouble;

        appver = json["appver"].ToString();
    }

    public override string ToString()
    {
        // Text for logs: a fixed tag followed by the same JSON that the backup stores.
        return "[PaidItemDetail] " + toJson().ToString();
    }
}
