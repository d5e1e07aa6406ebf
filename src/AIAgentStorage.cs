/*
 * Loads each AgentActionSystem asset under Resources/AIAgents once in Start and keys it by asset
 * name. Agents can then be cloned by that name, or the names a caller's filter accepts can be
 * listed.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("")]
public class AIAgentStorage : MonoBehaviour
{
    private Dictionary<string, AgentActionSystem> prefabs = new Dictionary<string, AgentActionSystem>();

    void Start()
    {
        var temp = Resources.LoadAll<AgentActionSystem>("AIAgents");
        foreach(var o in temp)
        {
            // Add throws on a duplicate key, so two loaded assets sharing a name stop the loading
            // loop.
            this.prefabs.Add(o.name, o);
        }
    }

    public GameObject InstantiateAgent(string name)
    {
        // An unknown name throws KeyNotFoundException, and before Start has run the dictionary is
        // still empty.
        var go = Instantiate(this.prefabs[name]);
        go.name = name;
        return go.gameObject;
    }

    public string[] ListMatchingAgents(System.Predicate<string> filter)
    {
        var list = (from agent in this.prefabs
                    where  filter(agent.Key)
                    select agent.Key);
        return list.ToArray();
    }
}
