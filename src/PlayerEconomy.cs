/*
 * Keeps the player's money in a PlayerData component and gathers pending transactions in a
 * PlayerBalance until a flush applies them. AddTransaction and AddDailyExpenses record entries.
 * FlushBalance adds every recorded amount to money, while FlushFresh adds only the sales category.
 * Both then keep the finished ledger as LastWeekBudget and start an empty one. Once Start has
 * subscribed, each change to the stored money is forwarded to OnMoneyChange. PlayerExpense is a
 * named amount that can be translated and written out as an XML field.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;
using UnityEngine.SceneManagement;
using MoonSharp.Interpreter;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;


[Serializable]
public class PlayerExpense : ITranslateable
{
    [Translateable]
    public string name;
    public int amount;
    public void Translate(string xml)
    {
        Debug.LogWarning("TRANSLTATED title subtitle");
        // The key is xml plus ".name", the same id that Write emits, so a written field reads back
        // into name.
        name = TranslationStore.Instance[xml + ".name"];
    }
    public void Write(string xml, System.Xml.XmlWriter writer)
    {
        writer.WriteWhitespace(Environment.NewLine + "\t");
        writer.WriteComment("expense name '" + name + "' for the economy ui");
        writer.WriteWhitespace(Environment.NewLine + "\t");
        writer.WriteStartElement("field");
        writer.WriteAttributeString("id", xml + ".name");
        // Angle brackets in the name become square brackets in the written text.
        writer.WriteString(name.Replace('<', '[').Replace('>', ']'));
        writer.WriteEndElement();
    }

}

public class MoneyChangeEvent : UnityEvent<int>
{
}

[AddComponentMenu("")]
public class PlayerEconomy : MonoBehaviour
{
    private int totalPaintingSoldValue;

    public readonly UnityEvent<int> OnMoneyChange = new MoneyChangeEvent();

    private PlayerBalance playerBudget = new PlayerBalance();
    [ReadOnly]
    [SerializeField]
    private PlayerData playerData;
    [Translateable]
    public string PaintingsSalesCategoryName = "Sales";

    public PlayerEconomy()
    {
        paintingsSold = 0;
        totalPaintingSoldValue = 0;
        // LastWeekBudget starts empty, which lets AddDailyExpenses seed it on first use.
        LastWeekBudget = new PlayerBalance();
    }


    [TweakableField(TweakableField.Options.DEFAULT)]     [SerializeField]
    private int startMoney = 300;

    public int money
    {
        get => playerData.money.Value;
        set => playerData.money.Value = value;
    }
    public PlayerBalance PlayerBudget
    {
        get => playerBudget;
    }

    public PlayerBalance LastWeekBudget { get; private set; }

    public int paintingsSold { get; private set; }
    /// <summary>
    /// The division is done in float; with no sales it is 0/0 and yields NaN.
    /// </summary>
    public float averagePaintingPrice => totalPaintingSoldValue / (float)paintingsSold;

    public int StartMoney => startMoney;

    private void OnValidate()
    {
        playerData = GetComponent<PlayerData>();
    }

    private void Start()
    {
        money = startMoney;
        // Subscribes only after startMoney is assigned; from then on every change to the stored
        // value is passed to OnMoneyChange.
        playerData.money.AddListener(OnMoneyChange.Invoke);
    }

    public void AddTransaction(int money, string category, string name)
    {
        // Only transactions whose category equals PaintingsSalesCategoryName count toward
        // paintingsSold and the price average.
        if (category.Equals(PaintingsSalesCategoryName))
        {
            paintingsSold++;
            totalPaintingSoldValue += money;
        }

        playerBudget.AddBalanceItem(category, name, money);
    }

    public void FlushBalance()
    {
        // Sums every entry across all categories, e.g. +200 in sales and -131 in rent raise money
        // by 69.
        money += playerBudget.budgetItems.SelectMany(arr => arr.Value).Sum(v => v.amount);
        // The ledger object itself moves to LastWeekBudget, and a fresh one takes its place.
        LastWeekBudget = playerBudget ;
        playerBudget = new PlayerBalance();
    }

    public void FlushFresh()
    {
        // Entries outside the sales category are dropped by this flush without touching money.
        if (playerBudget.budgetItems.ContainsKey(PaintingsSalesCategoryName))
        {
            money += playerBudget.budgetItems[PaintingsSalesCategoryName].Select(arr => arr.amount).Sum();
        }
        LastWeekBudget = playerBudget;
        playerBudget = new PlayerBalance();
    }

    [Obsolete]
    public void AddDailyExpenses()
    {
        //original day length, used when first adding rent expenses
        var dayLength = DayCycle.instance.dayLengthInSeconds / 1.5f;

        var perDay = dayLength / 210;
        perDay *= 1.2f;

        playerBudget.AddBalanceItem("Other", "Rent", (int)(-131f * perDay));
        playerBudget.AddBalanceItem("Other", "Wine", (int)(-54f * perDay));
        playerBudget.AddBalanceItem("Other", "Baguettes", (int)(-17f * perDay));
    }

    public void AddDailyExpenses(PlayerExpense[] expenses)
    {
        // Each expense becomes a category named after it with one "n/a" item. Positive amounts are
        // halved, truncated and negated, e.g. 131 gives -65. Non-positive amounts are only
        // negated, e.g. -20 gives +20.
        foreach (var expense in expenses) playerBudget.AddBalanceItem(expense.name, "n/a", - (int)(expense.amount * (expense.amount > 0 ? .5f : 1f)));
        // The same entries are copied into LastWeekBudget only while it has no categories, as
        // after construction.
        if (!LastWeekBudget.budgetItems.Any()) foreach (var expense in expenses) LastWeekBudget.AddBalanceItem(expense.name, "n/a", - (int)(expense.amount * (expense.amount > 0 ? .5f : 1f)));
    }
   

}
