/*
 * Checks selling through bids. AcceptAndDeny hangs two paintings, lets customers come and answers
 * their bids. Haggle and RunOut build a single timed bid directly and watch haggling and expiry.
 * Random is seeded where the outcome depends on it.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

public class SaleTests
{
    [Fact]
    public void Accepting_a_bid_sells_the_painting_and_denying_one_keeps_it() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(SaleTests), nameof(AcceptAndDeny));

    [Fact]
    public void Haggling_raises_a_bid_on_success_and_cuts_it_on_failure_until_three_failures_lock_it() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(SaleTests), nameof(Haggle));

    [Fact]
    public void An_unanswered_bid_runs_out_and_is_refused() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(SaleTests), nameof(RunOut));

    /// <summary>
    /// Presses the named button child of a bid or notice by invoking its onClick.
    /// </summary>
    static void Press(Component bid, string button) => bid.transform.Find(button).GetComponent<Button>().onClick.Invoke();

    static void AcceptAndDeny()
    {
        UnityEngine.Random.InitState(3);
        Act.Open();
        var sold = CustomerTests.Hang("Frame1/Painting", CustomerTests.Good, Color.red);
        var kept = CustomerTests.Hang("Frame2/Painting", CustomerTests.Good, new Color(0, 0, 1));
        // The source is read before the sale, after which the sold painting object is destroyed.
        var soldSource = sold.source;
        Object.FindObjectOfType<AgentSpawner>().OnFirstPaintingPlaced();
        var economy = Player.Instance.economy;

        // Bids are matched to a painting by the source they show. Denying the blue painting's bid
        // must leave it hung and book no Sales item.
        Act.RunUntil(() => Object.FindObjectsOfType<BidInstance>().Any(b => CustomerTests.Shows(b, kept.source)), 400);
        Press(Object.FindObjectsOfType<BidInstance>().First(b => CustomerTests.Shows(b, kept.source)), "denyButton");
        Act.RunUntil(() => Object.FindObjectsOfType<BidInstance>().All(b => !CustomerTests.Shows(b, kept.source)));
        EngineLoop.Run(3f);
        Assert.True(Act.Find<InteractablePainting>("Frame2/Painting").container.GetPainting() == kept);
        Assert.False(economy.PlayerBudget.budgetItems.ContainsKey("Sales"));

        // The save file's write time before the sale proves that the sale saves again.
        var written = File.GetLastWriteTimeUtc(Player.SaveFilePath);
        Act.RunUntil(() => Object.FindObjectsOfType<BidInstance>().Any(b => CustomerTests.Shows(b, soldSource)), 400);
        var bid = Object.FindObjectsOfType<BidInstance>().First(b => CustomerTests.Shows(b, soldSource));
        int amount = bid.bidAmount;
        Press(bid, "acceptButton");
        Act.RunUntil(() => !Act.Find<InteractablePainting>("Frame1/Painting").container.hasPainting);
        EngineLoop.Run(1f);

        // The Sales item equals the accepted bid, and fame summed over factions 0 to 7 has risen
        // above zero.
        Assert.Equal(amount, economy.PlayerBudget.budgetItems["Sales"].Single().amount);
        Assert.Equal(1, economy.paintingsSold);
        Assert.True(Enumerable.Range(0, 8).Sum(f => Player.Instance.GetFame((AICustomerPersona.Faction)f)) > 0);
        Assert.Single(Player.Instance.GetHistoricalPaintings());
        Assert.Contains(Analytics.Events, e => e.name == "onSoldPainting");
        Assert.True(File.GetLastWriteTimeUtc(Player.SaveFilePath) > written);
        Assert.False(sold);

        // Sales lead to the offer to rate the app, whose link names the app's package.
        AppRateHinter.Instance.ShowHintNotification();
        EngineLoop.Frame(1f / 30f);
        Press(Object.FindObjectsOfType<InformationInstance>().First(n => n.transform.Find("header").GetComponent<Text>().text == "Rate App"), "okButton");
        // The opened link is a market details link with a package id.
        Assert.Matches(@"^market://details\?id=[\w.]+$", Application.OpenedUrls.Last());
        Game.AssertNoErrors();
    }

    static BidInstance Bid(int amount, BidInstance.OnFinish onFinish)
    {
        // The 36 s timer is what RunOut waits out: unanswered at 35 s, refused by 37 s. onFinish
        // receives the bid when it ends.
        var bid = UISystem.instance.speechManager.CreateTimedBid("Buyer", "Mine!", null, new Texture2D(4, 4), true, 36f, amount, onFinish);
        bid.StartCoroutine(bid.PlaySequence(null));
        return bid;
    }

    static void Haggle()
    {
        UnityEngine.Random.InitState(1);
        Game.Boot();
        var bid = Bid(1000, b => b.accepted);
        var button = bid.transform.Find("haggleButton").GetComponent<Button>();
        int successes = 0;
        // The haggle button stays usable until the bid locks. A success leaves nHaggles unchanged
        // and raises the bid. A failure counts nHaggles up and cuts the bid to no less than 70 %
        // of it, minus 1, so from 1000 to between 699 and 1000.
        while (button.interactable)
        {
            int before = bid.bidAmount, failures = bid.nHaggles;
            Press(bid, "haggleButton");
            if (bid.nHaggles == failures) { successes++; Assert.True(bid.bidAmount > before); }
            else Assert.InRange(bid.bidAmount, before * 0.7f - 1, before);
        }
        // Three failures lock the bid, and with seed 1 at least one haggle succeeds first.
        Assert.Equal(3, bid.nHaggles);
        Assert.True(successes > 0);
    }

    static void RunOut()
    {
        Game.Boot();
        bool? accepted = null;
        var bid = Bid(100, b => (accepted = b.accepted).Value);
        EngineLoop.Run(35f);
        Assert.Null(accepted);
        EngineLoop.Run(2f);
        Assert.False(accepted);
        Assert.False(bid);
        Assert.Contains(Analytics.Events, e => e.name == "bidInteractions" && (string)e.data["bid"] == "missed");
    }
}
