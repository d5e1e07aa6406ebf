/*
 * Keeps one shared registry of interest advertisers and customers.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("")]
public class AIInterestManager : MonoBehaviour
{
    static AIInterestManager _inst;
    /// <summary>
    /// Created lazily: an access with no instance makes a new GameObject carrying this component,
    /// so a live instance is returned.
    /// </summary>
    public static AIInterestManager inst
    {
        get
        {
            if (_inst == null)
            {
                GameObject go = new GameObject("AI Interest Manager");
                _inst = go.AddComponent<AIInterestManager>();
            }
            return _inst;
        }
    }

    List<AIInterestAdvertiser> advertisers;
    List<AIInterestCustomer> customers;
    public AIInterestManager()
    {
        advertisers = new List<AIInterestAdvertiser>();
        customers = new List<AIInterestCustomer>();
    }

    /// <summary>
    /// Adds without a duplicate check, so registering twice lists the object twice.
    /// </summary>
    public void RegisterAdvertiser(AIInterestAdvertiser advertiser)
    {
        advertisers.Add(advertiser);
    }
    public void RegisterCustomer(AIInterestCustomer customer)
    {
        customers.Add(customer);
    }
}
