/// <summary>
/// Stores a product's parent level, base price and resource name; GetPrice scales the price by the
/// player's current money rate on each call.
/// </summary>
public class Goods
{
    int _parentLevel;
    double _price;
    string _res;

    // 商品数据
    public Goods(int parentLevel, double price, string res, int advance)
    {
        this._parentLevel = parentLevel;
        this._price = price;
        this._res = res + advance.ToString();
    }

    public int GetParentLevel()
    {
        return this._parentLevel;
    }

    public double GetPrice()
    {
        return this._price * Player.Instance().MoneyRate;
    }

    public string GetRes()
    {
        return this._res;
    }
}
