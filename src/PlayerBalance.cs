using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stores information about a Player's financial balance, including a record of specific transactions.
/// </summary>
public class PlayerBalance
{
    /// <summary>
    /// Maps each category name to its items in the order they were added.
    /// </summary>
    public Dictionary<string, List<BalanceItem>> budgetItems { get; private set; }

    public PlayerBalance()
    {
        budgetItems = new Dictionary<string, List<BalanceItem>>();
    }

    /// <summary>
    /// Records an amount of money the player gains or loses under a category
    /// </summary>
    public void AddBalanceItem(string category, string name, int amount)
    {
        // The first item in a category creates its list, so a category key never maps to an empty
        // list.
        if (!budgetItems.ContainsKey(category))
        {
            budgetItems[category] = new List<BalanceItem>();
        }
        // The amount is signed: gains are positive and losses negative, as passed in by the
        // caller.
        budgetItems[category].Add(new BalanceItem { name = name, amount = amount});
    }

    public class BalanceItem
    {
        public string name;
        public int amount;
        /// <summary>
        /// Set when the item is constructed, in local time.
        /// </summary>
        public DateTime timeStamp = DateTime.Now;
    }

    
}
