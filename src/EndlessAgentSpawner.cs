/*
 * Spawner variant that draws customers from a configured pool of name prefixes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public class EndlessAgentSpawner : AgentSpawner {
    [SerializeField]
    string[] customerPool;

    protected override void Start() {
        base.Start();
        StartCustomerSpawning();
    }

    /// <summary>
    /// Lists stored agents named 'Customer.' plus a pool entry, case-insensitively. The group join
    /// drops names that already match a live controller's qualifiedName under agentContainer. The
    /// rest are shuffled by random sort keys.
    /// </summary>
    protected override Queue<string> GetFreshCustomerList() {
        string[] all = this.storage.ListMatchingAgents(
            x => this.customerPool.Any(c => x.StartsWith("Customer." + c, StringComparison.InvariantCultureIgnoreCase))
        );
        var agents = this.agentContainer.GetComponentsInChildren<AICustomerController>();
        foreach(var a in agents) {
            Debug.Log(a.qualifiedName);
        }
        var result = (from q in all
                      join agent in agents
                      on q equals agent.qualifiedName into grp
                      select new { q, grp })
            .Where(g => g.grp == null || !g.grp.Any())
            .OrderBy(g => UnityEngine.Random.Range(0f, 1f))
            .Select(g => g.q);
        return new Queue<string>(result);
    }
}
