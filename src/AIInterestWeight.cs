/*
 * Data for an interest system: a customer has two need values, each with its own list of source
 * transforms.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class AIInterestAdvertiser
{
    public AIInterestNeeds needs;
    public Transform source;
}
public class AIInterestCustomer
{
    public float[] needs;
    public List<Transform>[] sources;
    public Transform source;

    public AIInterestCustomer()
    {
        needs = new float[2];
        sources = new List<Transform>[2];
        for(int i=0; i < 2; i ++)
        {
            needs[i] = 0;
            sources[i] = new List<Transform>();
        }
    }

    /// <summary>
    /// For each slot, adds the distance from every listed transform to this customer's source, so
    /// needs grow each tick; source must be set first.
    /// </summary>
    public void TickInterest()
    {
        for( int i = 0; i < 2; i++)
        {
            foreach(var adv in sources[i])
            {
                needs[i] += Vector3.Distance(adv.position, source.position);
            }
        }
    }
}
