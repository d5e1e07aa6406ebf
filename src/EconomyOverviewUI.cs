/*
 * Shows the player's budget as three text columns, one row per category key, with last week's sum
 * and this week's sum, plus totals and cash beneath. BeginSession stores a callback and rebuilds
 * the columns from the current and last-week budgets. Closing by button, by a click outside or by
 * disabling the object clears the session and invokes that callback. Each rebuild destroys the
 * previous rows and creates one new text object per column for each category, so the rows line up
 * by child index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EconomyOverviewUI : MonoBehaviour
{
	private void Start()
	{
	}

	private void OnDisable()
	{
		// Only an open session is finished, so disabling the panel while it is idle does nothing.
		if (this.session != null)
		{
			this.OnCloseButtonPressed();
		}
	}

	private RectTransform InstantiateBudgetItem(RectTransform prefab)
	{
		// Instantiate gives the clone a "(Clone)" suffix, so the prefab's name is restored. The
		// copy is also activated in case the prefab is kept inactive.
		RectTransform rectTransform = UnityEngine.Object.Instantiate<RectTransform>(prefab);
		rectTransform.gameObject.SetActive(true);
		rectTransform.name = prefab.name;
		return rectTransform;
	}

	private string ColorToHex(Color color)
	{
		// Each channel is scaled to 0-255, truncated and written as two lowercase hex digits, and
		// alpha is dropped; Color.green gives 00ff00.
		return ((int)(color.r * 255f)).ToString("x2") + ((int)(color.g * 255f)).ToString("x2") + ((int)(color.b * 255f)).ToString("x2");
	}

	private string StringifyInt(int value)
	{
		// Zero shows as a dash. Other values are wrapped in a rich-text color tag, so with the
		// default negative color -120 becomes <color=#ff0000>-120</color>.
		if (value == 0)
		{
			return "-";
		}
		return "<color=#" + this.ColorToHex((value < 0) ? this.negativeResultColor : this.positiveResultColor) + ">" + value + "</color>";
	}

	public void UpdateBalance()
	{
		for (int i = 0; i < this.categoriesParent.childCount; i++)
		{
			// Destroy takes effect at the end of the frame, so childCount stays fixed and indexing
			// by i reaches every child. DetachChildren then removes the children from the parent
			// at once, so they are not mixed with the new rows.
			UnityEngine.Object.Destroy(this.categoriesParent.GetChild(i).gameObject);
		}
		this.categoriesParent.DetachChildren();
		for (int j = 0; j < this.lastWeekParent.childCount; j++)
		{
			UnityEngine.Object.Destroy(this.lastWeekParent.GetChild(j).gameObject);
		}
		this.lastWeekParent.DetachChildren();
		for (int k = 0; k < this.currentWeekParent.childCount; k++)
		{
			UnityEngine.Object.Destroy(this.currentWeekParent.GetChild(k).gameObject);
		}
		this.currentWeekParent.DetachChildren();
		// Inner join of the current and last-week categories by key. Each row passes the key, the
		// last-week sum of amounts and the current sum of amounts, in that order.
		BudgetRow<string, int, int>[] sortedBalance = MonoSingleton<Player>.Instance.economy.PlayerBudget.budgetItems.Join(MonoSingleton<Player>.Instance.economy.LastWeekBudget.budgetItems, (KeyValuePair<string, List<PlayerBalance.BalanceItem>> cat) => cat.Key, (KeyValuePair<string, List<PlayerBalance.BalanceItem>> pCat) => pCat.Key, (KeyValuePair<string, List<PlayerBalance.BalanceItem>> cat, KeyValuePair<string, List<PlayerBalance.BalanceItem>> pCat) => new BudgetRow<string, int, int>(cat.Key, pCat.Value.Sum((PlayerBalance.BalanceItem v) => v.amount), cat.Value.Sum((PlayerBalance.BalanceItem v) => v.amount))).ToArray<BudgetRow<string, int, int>>();
		// A category present in only one week gets 0 for the other week's sum.
		IEnumerable<BudgetRow<string, int, int>> currentOnly = from c in MonoSingleton<Player>.Instance.economy.PlayerBudget.budgetItems
		where !sortedBalance.Any((BudgetRow<string, int, int> f) => f.key.Equals(c.Key))
		select new BudgetRow<string, int, int>(c.Key, 0, c.Value.Sum((PlayerBalance.BalanceItem v) => v.amount));
		IEnumerable<BudgetRow<string, int, int>> lastWeekOnly = from p in MonoSingleton<Player>.Instance.economy.LastWeekBudget.budgetItems
		where !sortedBalance.Any((BudgetRow<string, int, int> f) => f.key.Equals(p.Key))
		select new BudgetRow<string, int, int>(p.Key, p.Value.Sum((PlayerBalance.BalanceItem v) => v.amount), 0);
		// No sort is applied: rows come in join order, then the current-only rows, then the
		// last-week-only rows.
		sortedBalance = sortedBalance.Concat(currentOnly).Concat(lastWeekOnly).ToArray<BudgetRow<string, int, int>>();
		int lastWeekTotal = 0;
		int currentWeekTotal = 0;
		foreach (BudgetRow<string, int, int> entry in sortedBalance)
		{
			// A negative current sum counts as 0 in its row and in the total, while last week's
			// sums are kept as they are. For example, current sums of 200 and -50 give a current
			// total of 200.
			int currentSum = (entry.sum < 0) ? 0 : entry.sum;
			lastWeekTotal += entry.lastSum;
			currentWeekTotal += currentSum;
			// Each row adds one child to each of the three parents in the same order, so the
			// columns stay aligned by index.
			GameObject categoryObject = new GameObject(entry.key, new Type[]
			{
				typeof(RectTransform)
			});
			categoryObject.transform.SetParent(this.categoriesParent, false);
			Text categoryText = categoryObject.AddComponent<Text>();
			categoryText.font = this.defaultFontUsed;
			categoryText.fontSize = this.defaultFontSize;
			categoryText.color = this.defaultFontColor;
			categoryText.text = entry.key;
			GameObject lastWeekObject = new GameObject("LastWeekItem", new Type[]
			{
				typeof(RectTransform)
			});
			lastWeekObject.transform.SetParent(this.lastWeekParent, false);
			Text lastWeekText = lastWeekObject.AddComponent<Text>();
			lastWeekText.font = this.defaultFontUsed;
			lastWeekText.fontSize = this.defaultFontSize;
			lastWeekText.color = this.defaultFontColor;
			lastWeekText.text = this.StringifyInt(entry.lastSum);
			lastWeekText.fontStyle = FontStyle.Bold;
			GameObject currentWeekObject = new GameObject("CurrentWeekItem", new Type[]
			{
				typeof(RectTransform)
			});
			currentWeekObject.transform.SetParent(this.currentWeekParent, false);
			Text currentWeekText = currentWeekObject.AddComponent<Text>();
			currentWeekText.font = this.defaultFontUsed;
			currentWeekText.fontSize = this.defaultFontSize;
			currentWeekText.color = this.defaultFontColor;
			currentWeekText.text = this.StringifyInt(currentSum);
			currentWeekText.fontStyle = FontStyle.Bold;
		}
		this.lastWeekSumField.text = this.StringifyInt(lastWeekTotal);
		this.currentWeekSumField.text = this.StringifyInt(currentWeekTotal);
		// Cash shows money plus the clamped current total, so 1000 money and a total of 200 shows
		// 1200.
		this.cashField.text = this.StringifyInt(MonoSingleton<Player>.Instance.economy.money + currentWeekTotal);
	}

	internal void BeginSession(AgentInteractionContext iContext, InteractableRegister register, Action onFinished)
	{
		this.session = new EconomyOverviewUI.Session
		{
			agentContext = iContext,
			register = register,
			onFinished = onFinished
		};
		this.UpdateBalance();
	}

	private void OnCloseButtonPressed()
	{
		// A session must be active, and onFinished non-null. The session is cleared before the
		// callback runs, so OnDisable does not finish the same session twice.
		EconomyOverviewUI.Session localSession = this.session;
		this.session = null;
		localSession.onFinished();
	}

	private void OnClickOutsideUI()
	{
		this.OnCloseButtonPressed();
	}

	private EconomyOverviewUI.Session session;

	[SerializeField]
	private Font defaultFontUsed;

	[SerializeField]
	private int defaultFontSize = 20;

	[SerializeField]
	private Color defaultFontColor = Color.black;

	[SerializeField]
	private Color neutralResultColor = Color.white;

	[SerializeField]
	private Color positiveResultColor = Color.green;

	[SerializeField]
	private Color negativeResultColor = Color.red;

	[SerializeField]
	private RectTransform categoriesParent;

	[SerializeField]
	private RectTransform lastWeekParent;

	[SerializeField]
	private RectTransform currentWeekParent;

	[SerializeField]
	private Text lastWeekSumField;

	[SerializeField]
	private Text currentWeekSumField;

	[SerializeField]
	private Text cashField;

	private class Session
	{
		public InteractableRegister register;

		public AgentInteractionContext agentContext;

		public Action onFinished;
	}
}
