/*
 * Holds one shop product. Init reads it from the Shop table, copies the record's string columns
 * into properties and parses the enum columns.
 */
using System.Collections.Generic;
using UnityEngine;
public class ProductData
{
    public Dictionary<string, string> temp = new Dictionary<string, string>();

    public string Id { get; set; }
    public string ProductName { get; set; }
    public string Price { get; set; }
    public string Icon { get; set; }
    public string Vaule { get; set; }
    public string BackRes { get; set; }
    public ShopTag ShopType { get; set; }
    public ProductsType ProductType { get; set; }
    public IAPType IapType { get; set; }
    public void Init(string id)
    {
        // temp is replaced by the fetched record. A missing column makes the indexer throw
        // KeyNotFoundException, and an unknown enum name makes Enum.Parse throw.
        temp = GameData.getRecord("Shop", id);
        Id = temp["ItemID"];
        ProductName = temp["ProductName"];
        Price = temp["Price"];
        Icon = temp["Icon"];
        Vaule = temp["Vaule"];
        BackRes = temp["BackRes"];
        ShopType = (ShopTag)System.Enum.Parse(typeof(ShopTag), temp["ShopType"]);
        ProductType = (ProductsType)System.Enum.Parse(typeof(ProductsType), temp["ProductType"]);
        // An empty IAPType cell skips parsing and leaves IapType at its current value.
        if (temp["IAPType"] != string.Empty)
        {
            IapType = (IAPType)System.Enum.Parse(typeof(IAPType), temp["IAPType"]);
        }
    }
}
