/*
 * Keeps store product entries as a ScriptableObject asset. Each entry holds product and shop
 * types, icon, store ID, price text and a quantity. Callers read entries by index and count.
 */
using UnityEngine;

public class IAPData : ScriptableObject
{
    [System.Serializable]
    public struct Data
    {
        // 产品类型(钻石,金币包,VIP 特权等)
        public IAPType ProductType;

        // 钻石商城,金币商城
        public CrystalType ShopType;
        // 图片Icon
        public Sprite Icon;
        // 购买项目的ID
        public string ID;
        // 产品的价格
        public string Price;
        // 货物ID.这实际上不是用于购买
        // 程序中有些地方可能需要用购买这个物品乘以数量得到结果
        // 为了提高效率,采用了IAPData的方式
        public int value;
    }

    public Data[] DataArray;

    /// <summary>
    /// Indexes the array directly, so an index outside 0..GetLenth()-1 throws.
    /// </summary>
    public Data GetData(int index)
    {
        return DataArray[index];
    }

    public int GetLenth()
    {
        return DataArray.Length;
    }
}
