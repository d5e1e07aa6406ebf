/*
 * Spawns end-game visitors in a repeating cycle. For each name pattern in agentSpawnOrder, it
 * picks a random stored agent whose name contains that pattern. It strips the agent's regular
 * behaviours, attaches an EndGameAgentController and places it at the spawn point. After each
 * spawn it waits. The cycle repeats while running stays true.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

[RequireComponent(typeof(AIAgentStorage))]
public class EndGameAgentSpawner : MonoBehaviour
{
    [SerializeField]
    Transform agentSpawnLocation;

    [SerializeField, Tooltip("Can be any agent ('Customers.Hipster.Benjamin', 'Special', 'Customer.Aristocrat')")]
    string[] agentSpawnOrder;

    AIAgentStorage storage;

    [SerializeField]
    float agentSpawnInterval = 1;

    public bool running { get; set; }
    void Start()
    {
        storage = GetComponent<AIAgentStorage>();
        StartCoroutine(SpawnAgentsSequence());
    }

    IEnumerator SpawnAgentsSequence()
    {

        running = true;
        yield return new WaitForSeconds(2);
        while (running)
        {
            foreach (var name in agentSpawnOrder)
            {
                // A plain substring match, shuffled by a random sort key; FirstOrDefault gives
                // null when no stored agent name contains the pattern.
                string agentName = storage.ListMatchingAgents((a) => a.Contains(name)).OrderBy(v => UnityEngine.Random.Range(0, 1.0f)).FirstOrDefault();

                if (agentName == null)
                {
                    Debug.Log("Agent mismatch in sequence");
                    continue;
                }

                EndGameAgentController spawn = CreateEndGameController(agentName);
                spawn.transform.position = agentSpawnLocation.position;

                // A random 5 to 15 seconds scaled by agentSpawnInterval; a value of 2 makes the
                // gaps 10 to 30 seconds.
                yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 15f) * agentSpawnInterval);
            }

            // A pass that spawned nobody still waits a frame before the next one.
            yield return null;
        }
    }

    EndGameAgentController CreateEndGameController(string name)
    {
        var o = storage.InstantiateAgent(name);
        // The regular customer and progression controllers are removed so that only the end-game
        // controller drives the agent.
        Destroy(o.GetComponent<AICustomerController>());
        Destroy(o.GetComponent<AICustomerPersona>());
        Destroy(o.GetComponent<ProgressionAgentController>());
        // Only added when missing, because the controller's Start calls GetSpot on this component.
        if (o.GetComponent<IdleSpotSelector>() == null)
            o.AddComponent<IdleSpotSelector>();
        EndGameAgentController controller = o.AddComponent<EndGameAgentController>();



        return controller;
    }
}
