/*
 * Spawns customer agents from AIAgentStorage into a container object at random intervals and hooks
 * daily events into DayCycle. Customer names are picked by category prefix and shuffled, and
 * refreshed lists skip names already present in the container. Spawning begins on the first
 * OnFirstPaintingPlaced call or on StartCustomerSpawning. Outside endless mode the evening events
 * save the game, warn the player and then present the bill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using static PlayerBalance;

[RequireComponent(typeof(AIAgentStorage))]
[RequireComponent(typeof(DayCycle))]
[AddComponentMenu("")]
public class AgentSpawner : MonoBehaviour
{
    private DayCycle dayCycle;
    protected AIAgentStorage storage;

    [SerializeField]
    private Transform agentSpawnLocation;
    public Vector3 agentSpawnPoint { get => agentSpawnLocation.position; }
    protected Transform agentContainer;
    [SerializeField]
    private Sprite taxIcon;

    [SerializeField, TweakableField(TweakableField.Options.DEFAULT)]
    private float minSpawnInterval = 15;
    [SerializeField, TweakableField(TweakableField.Options.DEFAULT)]
    private float maxSpawnInterval = 35;
    [SerializeField, TweakableField(TweakableField.Options.DEFAULT)]
    private string baseCustomerCategory = "Pleb";
    [SerializeField, TweakableField(TweakableField.Options.DEFAULT)]
    private string firstCustomerCategory = "Mats";
    [SerializeField, TweakableField(TweakableField.Options.DEFAULT)]
    private string secondCustomerCategory = "Punk";
    [SerializeField, TweakableField(TweakableField.Options.DEFAULT)]
    private string criticName = "Narcisse";
    /// <summary>
    /// Compared with the container's direct child count, not with a count of customer components.
    /// </summary>
    [SerializeField, TweakableField(TweakableField.Options.DEFAULT)]
    private int customerCapacity = 6;

    [SerializeField, Translateable]
    private string taxAlertTitle = "Economy";
    [SerializeField, Translateable]
    private string taxAlertText = "Bills inbound!";

    /// <summary>
    /// Cleared by the first OnFirstPaintingPlaced call, so that call starts the spawner only once.
    /// </summary>
    [SerializeField]
    private bool waitForFirstPainting = true;

    private Coroutine customerSpawner;

    private Queue<string> agentList;

    [Translateable]
    public PlayerExpense[] playerExpenses = new PlayerExpense[0];

    private void ResetList()
    {
        agentList = GetFreshCustomerList();
    }

    /// <summary>
    /// Takes every stored name that starts with Customer. plus one of the three categories,
    /// ignoring case. Each name is paired with the container's customers of the same qualified
    /// name, and only names with none present are kept, ordered by random keys. Example: with A, B
    /// and C stored and a B in the container, the queue holds A and C in random order.
    /// </summary>
    protected virtual Queue<string> GetFreshCustomerList()
    {
        var matchingNames = storage.ListMatchingAgents(x =>
        {
            return x.StartsWith("Customer." + baseCustomerCategory, StringComparison.OrdinalIgnoreCase)
                || x.StartsWith("Customer." + firstCustomerCategory, StringComparison.OrdinalIgnoreCase)
                || x.StartsWith("Customer." + secondCustomerCategory, StringComparison.OrdinalIgnoreCase);
        }
        );

        var currentlyPresent = agentContainer.GetComponentsInChildren<AICustomerController>();

        foreach (var z in currentlyPresent)
        {
            Debug.Log(z.qualifiedName);
        }

        //NOTICE: in the case of nullable values in the inner sequence, will simply tag as empty group
        var presentMatches = matchingNames.GroupJoin(currentlyPresent, q => q, a => a.qualifiedName, (q, grp) => { return new { q, grp}; });

        var randomSelection = presentMatches.Where(g => g.grp == null || g.grp.Any() == false).OrderBy(g => UnityEngine.Random.Range(0f, 1f)).Select(g => g.q);

        // Building the queue runs the deferred query, so the random keys are drawn here.
        return new Queue<string>(randomSelection);
    }

    /// <summary>
    /// The container is created here at the scene root, and both customer list builders read it.
    /// </summary>
    protected virtual void Start()
    {
        storage = GetComponent<AIAgentStorage>();
        dayCycle = GetComponent<DayCycle>();

        // The tax warning shares 19:00 with DayEnd, and the bill follows at 21:00.
        if (!MonoSingleton<Player>.Instance.IsEndlessMode)
        {
            dayCycle.AddScheduledDailyEvent(AlertTaxManSpawning, new TimeSpan(19, 0, 0));
            dayCycle.AddScheduledDailyEvent(SpawnTaxMan, new TimeSpan(21, 0, 0));
        }
        dayCycle.AddScheduledDailyEvent(DayBegin, new TimeSpan(9, 0, 0));
        dayCycle.AddScheduledDailyEvent(DayEnd, new TimeSpan(19, 0, 0));

        agentContainer = new GameObject("Agent Container").transform;
        agentContainer.localPosition = Vector3.zero;
        agentContainer.localRotation = Quaternion.identity;
    }

    private void Update()
    {
    }

    private void AlertTaxManSpawning(DayCycleEvent.Context context)
    {
        MonoSingleton<Player>.Instance.SaveGame();

        var noti = UISystem.instance.speechManager.CreateTimedNotification(taxAlertTitle, taxAlertText, 12, InformationInstance.NotificationType.Warning, taxIcon, true);
        noti.StartCoroutine(noti.PlaySequence(null));
    }

    //Ask for payment for all Expenses
    private void SpawnTaxMan(DayCycleEvent.Context context)
    {
        //Save expenses into budget, then show bills screen
        int totalExpenses = MonoSingleton<Player>.Instance.economy.PlayerBudget.budgetItems
            .Where(b => b.Key != MonoSingleton<Player>.Instance.economy.PaintingsSalesCategoryName)
            .Sum(x => x.Value.Sum(j => j.amount));

        // The total was summed before this flush and before playerExpenses are added, over every
        // budget entry outside the paintings sales category. The money shown is read after both
        // calls.
        MonoSingleton<Player>.Instance.economy.FlushBalance();
        MonoSingleton<Player>.Instance.economy.AddDailyExpenses(playerExpenses);

        var noti = UISystem.instance.speechManager.CreateTimedBills(taxAlertTitle, totalExpenses.ToString(),
            MonoSingleton<Player>.Instance.economy.money.ToString(), 8, BillsInstance.NotificationType.Info, taxIcon);
        noti.StartCoroutine(noti.PlaySequence(null));

        MonoSingleton<Player>.Instance.SaveGame();
    }

    /// <summary>
    /// Uses the first stored name that starts with Special. plus agentName, matched
    /// case-sensitively, unlike the customer names. The agent is placed at the spawn point but not
    /// parented to the container, so it does not count toward customerCapacity.
    /// </summary>
    public TAgentType SpawnSpecial<TAgentType>(string agentName)
    {
        string specialName = storage.ListMatchingAgents(x => x.StartsWith("Special." + agentName))[0];

        var tmp = storage.InstantiateAgent(specialName);
        tmp.transform.position = agentSpawnLocation.position;
        TAgentType type = tmp.GetComponent<TAgentType>();
        return type;
    }

    public void StopCustomerSpawning()
    {
        if (customerSpawner != null)
        {
            StopCoroutine(customerSpawner);
        }
    }

    public void StartCustomerSpawning()
    {
        customerSpawner = StartCoroutine(CustomerSpawner());
    }

    private void DayBegin(DayCycleEvent.Context context)
    {
        Debug.Log("DAY begins!");
    }

    private void DayEnd(DayCycleEvent.Context context)
    {
        Debug.Log("DAY ends!");
        // Customers still in the gallery head home.
        agentContainer.BroadcastMessage("OnDayOver", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// After one frame, queues the base category shuffled, followed by fresh names not already
    /// queued, so base customers come out first. Each pass refills the queue when fewer than four
    /// names remain and spawns one customer if a name is waiting and the container is below
    /// capacity. It then waits a random number of seconds between the min and max intervals.
    /// </summary>
    private IEnumerator CustomerSpawner()
    {
        yield return null;

        agentList = new Queue<string>(storage.ListMatchingAgents(x => x.StartsWith("Customer." + baseCustomerCategory, StringComparison.OrdinalIgnoreCase))
            .OrderBy(x => UnityEngine.Random.Range(0f, 1f)));
        agentList = new Queue<string>(agentList.Concat(GetFreshCustomerList().Except(agentList)));

        while (true)
        {
            Debug.Log(agentList.Count);

            //Refill the list once it runs low
            if(agentList.Count < 4)
            {
                // ResetList replaces the queue, so names still waiting are dropped and names of
                // customers already present are left out.
                ResetList();
            }

            if (agentList.Count > 0 && agentContainer.childCount < customerCapacity)
            {
                string customerName = agentList.Dequeue();

                var tmp = storage.InstantiateAgent(customerName);
                tmp.transform.parent = agentContainer.transform;
                // Warp moves the agent onto the spawn point through its NavMeshAgent.
                tmp.GetComponent<NavMeshAgent>().Warp(agentSpawnLocation.position);
                tmp.transform.rotation = agentSpawnLocation.rotation;
            }

            yield return new WaitForSeconds(UnityEngine.Random.Range(minSpawnInterval, maxSpawnInterval));
        }
    }

    public void OnFirstPaintingPlaced()
    {
        if (waitForFirstPainting == true)
        {
            waitForFirstPainting = false;

            customerSpawner = StartCoroutine(CustomerSpawner());
        }
    }

    /// <summary>
    /// Unity calls this when the component is added or reset in the editor. With no spawn location
    /// set, it creates one as a child at the spawner's origin.
    /// </summary>
    private void Reset()
    {
        if(agentSpawnLocation == null)
        {
            agentSpawnLocation = new GameObject("Agent Spawn Location").transform;
            agentSpawnLocation.transform.parent = transform;
            agentSpawnLocation.transform.localPosition = Vector3.zero;
            agentSpawnLocation.transform.localRotation = Quaternion.identity;
        }
    }
}
