/*
 * Base for manager types, holding shared identity, template and money-ready fields, plus virtual
 * hooks whose defaults pay no money, add no acceleration and keep a money multiplier of 1.
 */
using System.Collections.Generic;

public abstract class ManagerData
{
    public ManagerType type;
    public Dictionary<string, string> tmpl = new Dictionary<string, string>();

    public bool isMoneyReady = false;

    public virtual string Id { get; set; }
    public virtual string Name { get; set; }
    public virtual string Res { get; set; }
    public virtual string HeadRes { get; set; }
    public virtual string SmallHeadRes { get; set; }

    /// <summary>
    /// A value of 1 means no bonus; DirectorData sets it to 1 plus its parameter.
    /// </summary>
    public float moneyPlus = 1f;

    public virtual void Init(string id)
    {
        
    }

    public virtual double GetMoney(double moneyPerSec)
    {
        return 0;
    }

    public virtual float GetAcceleration()
    {
        return 0;
    }

    public virtual float GetMoneyPlus()
    {
        return moneyPlus;
    }

    public virtual void Clear()
    {

    }

}
