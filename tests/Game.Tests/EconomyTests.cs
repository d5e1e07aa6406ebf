/*
 * Tests the player's economy. Nights waits in an act for the nightly flush and bills, reads the
 * register's overview, and then loses by going broke. Flush calls the economy directly to check
 * how transactions and daily expenses are booked. Overview flushes once so the overview has both
 * weeks, then checks its columns and what closing returns to. Plain, Column and Field read the
 * overview's texts by child path, without rich-text tags.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class EconomyTests
{
    [Fact]
    public void Bills_come_at_night_the_register_shows_the_budget_and_going_broke_loses() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(EconomyTests), nameof(Nights));

    [Fact]
    public void Flushing_pays_every_item_and_daily_expenses_book_half_a_cost_or_a_whole_refund() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(EconomyTests), nameof(Flush));

    [Fact]
    public void The_overview_pairs_both_weeks_by_category_and_counts_no_loss_this_week() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(EconomyTests), nameof(Overview));

    /// <summary>
    /// Strips tags, so "&lt;color=red&gt;-50&lt;/color&gt;" reads "-50".
    /// </summary>
    static string Plain(Text text) => Regex.Replace(text.text, "<[^>]*>", "");

    /// <summary>
    /// Texts come in hierarchy order, one for each row of the column.
    /// </summary>
    static string[] Column(EconomyOverviewUI ui, string parent) =>
        ui.transform.Find(parent).GetComponentsInChildren<Text>().Select(Plain).ToArray();

    static string Field(EconomyOverviewUI ui, string field) => Plain(ui.transform.Find(field).GetComponent<Text>());

    static void Nights()
    {
        Act.Open();
        var economy = Player.Instance.economy;
        economy.AddTransaction(100, "Sales", "Sunset");
        economy.AddTransaction(-40, "Other", "Canvas");
        economy.AddTransaction(-10, "Other", "Brushes");

        Act.RunUntil(() => DayCycle.instance.today.Hour >= 21, 200);
        EngineLoop.Frame(1f / 30f);
        // 350 is the starting 300 plus 100, less 40 and 10, paid in the night's flush. The flush
        // also moved both categories into last week.
        Assert.Equal(350, economy.money);
        Assert.Equal(new[] { "Sales", "Other" }, economy.LastWeekBudget.budgetItems.Keys);
        var bills = Object.FindObjectsOfType<BillsInstance>().Single();
        Assert.Equal("-50", bills.transform.Find("balanceText").GetComponent<Text>().text);
        Assert.Equal("350", bills.transform.Find("moneyLeftText").GetComponent<Text>().text);

        // Taps half a unit above the register, at the centre height of its collider.
        Act.Tap(Object.FindObjectOfType<InteractableRegister>().transform.position + Vector3.up * 0.5f);
        Act.RunUntil(() => UISystem.instance.panelStates == UISystem.Panel.ECONOMY_OVERVIEW);
        var ui = UISystem.instance.GetPanel<EconomyOverviewUI>(UISystem.Panel.ECONOMY_OVERVIEW);
        Assert.Equal(new[] { "Rent", "Wine", "Sales", "Other" }, Column(ui, "categoriesParent"));
        // Last week's Other is -40 plus -10. The current week shows only Wine's +20 refund, with
        // the Rent cost reading "-", and cash 370 is 350 plus that 20.
        Assert.Equal(new[] { "-", "-", "100", "-50" }, Column(ui, "lastWeekParent"));
        Assert.Equal(new[] { "-", "20", "-", "-" }, Column(ui, "currentWeekParent"));
        Assert.Equal("370", Field(ui, "cashField"));
        ui.SendMessage("OnCloseButtonPressed");
        // The panel state is checked only once the painter is idle again after the close.
        Act.RunUntil(() => Player.Instance.PlayerController.isIdle);
        Assert.Equal(UISystem.Panel.NONE, UISystem.instance.panelStates);

        economy.AddTransaction(-1000, "Other", "Debt");
        // The -1000 debt drives money to zero or below, and the tracker's loseSceneName,
        // ActLoseBroke, loads within 400 s.
        Act.RunUntil(() => SceneManager.GetActiveScene().name == "ActLoseBroke", 400);
        Assert.True(economy.money <= 0);
        UISystem.instance.PushPanelState(UISystem.Panel.LOSE_PANEL);
        UISystem.instance.GetPanelObject(UISystem.Panel.LOSE_PANEL).SendMessage("OnExitButtonPressed");
        Assert.True(Application.quitRequested);
    }

    static void Flush()
    {
        Game.Boot();
        var economy = Player.Instance.economy;
        economy.AddTransaction(200, "Sales", "Dawn");
        economy.AddTransaction(-50, "Other", "Frame");
        // Rent 100 is a cost booked at half, as -50; Gift -20 is a refund booked whole, as +20.
        economy.AddDailyExpenses(new[] { new PlayerExpense { name = "Rent", amount = 100 }, new PlayerExpense { name = "Gift", amount = -20 } });
        // Last week was empty, so it shows the same expenses.
        Assert.Equal(-50, economy.LastWeekBudget.budgetItems["Rent"].Single().amount);
        Assert.Equal(20, economy.LastWeekBudget.budgetItems["Gift"].Single().amount);

        economy.FlushBalance();
        // The flush pays every current-week item: 300 + 200 sale - 50 frame - 50 rent + 20 gift =
        // 420.
        Assert.Equal(300 + 200 - 50 - 50 + 20, economy.money);
        // Flushing moves the current week's categories into last week in the order they were
        // added, and empties the current budget.
        Assert.Equal(new[] { "Sales", "Other", "Rent", "Gift" }, economy.LastWeekBudget.budgetItems.Keys);
        Assert.Empty(economy.PlayerBudget.budgetItems);

        economy.AddDailyExpenses(new[] { new PlayerExpense { name = "Rent", amount = 100 } });
        // Last week now keeps its one Rent item; the new expense goes only into the current week,
        // again at half.
        Assert.Single(economy.LastWeekBudget.budgetItems["Rent"]);
        Assert.Equal(-50, economy.PlayerBudget.budgetItems["Rent"].Single().amount);
    }

    static void Overview()
    {
        Act.Open();
        var economy = Player.Instance.economy;
        economy.AddTransaction(80, "Sales", "Noon");
        economy.AddTransaction(-30, "Upgrades", "frame");
        // The flush moves 80 and -30 into last week, so 40 and -25 land in the current week.
        economy.FlushBalance();
        economy.AddTransaction(40, "Sales", "Night");
        economy.AddTransaction(-25, "Other", "Rent");

        // Opened over another panel state, closing must go back exactly one state.
        UISystem.instance.PushPanelState(UISystem.Panel.GAME_MENU);
        var queue = new MainCharacterController.AgentActionQueue();
        // Sending OnAgentInteract with a bare queue, then entering that queue, runs the register's
        // actions without the painter walking over.
        Object.FindObjectOfType<InteractableRegister>().SendMessage("OnAgentInteract", new AgentInteractionContext { actionQueue = queue });
        queue.OnEnter(new AgentActionSystem.State.Context());
        var ui = UISystem.instance.GetPanel<EconomyOverviewUI>(UISystem.Panel.ECONOMY_OVERVIEW);
        Assert.Equal(new[] { "Sales", "Other", "Upgrades" }, Column(ui, "categoriesParent"));
        // Last week keeps its loss, so it sums to 80 - 30 = 50.
        Assert.Equal(new[] { "80", "-", "-30" }, Column(ui, "lastWeekParent"));
        // The current week lists only gains: Other's -25 shows as "-", the week sums to 40 rather
        // than 15, and cash is money plus those 40.
        Assert.Equal(new[] { "40", "-", "-" }, Column(ui, "currentWeekParent"));
        Assert.Equal("50", Field(ui, "lastWeekSumField"));
        Assert.Equal("40", Field(ui, "currentWeekSumField"));
        Assert.Equal((economy.money + 40).ToString(), Field(ui, "cashField"));

        ui.SendMessage("OnCloseButtonPressed");
        // Closing removes only the overview, leaving the GAME_MENU state pushed before it.
        Assert.Equal(UISystem.Panel.GAME_MENU, UISystem.instance.panelStates);
    }
}
