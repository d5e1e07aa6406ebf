/*
 * Builds a camera rail from start to dest through this object's child positions. The rail is built
 * greedily: from the current head, it takes the nearest unused child that is strictly closer to
 * dest than the head.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraTravelNodes : MonoBehaviour {
    [SerializeField]
    private Transform inEditorFrom;
    [SerializeField]
    private Transform inEditorTo;

	public Vector3[] GetRailPoints(Vector3 start, Vector3 dest)
    {
        var pointOfInterests = new Vector3[transform.childCount];
        for (int i = 0; i < pointOfInterests.Length; ++i)
        {
            pointOfInterests[i] = transform.GetChild(i).position;
        }

        var pois = new List<Vector3>(pointOfInterests);
        var rail = new List<Vector3>();
        rail.Add(start);
        var goalSeek = false;
        while(!goalSeek)
        {
            var head = rail[rail.Count - 1];

            // Sorts the remaining points by distance from the current head, so the first match is
            // the nearest qualifying point.
            pois.Sort((x, y) =>
            {
                var vx = x - head;
                var magx = vx.magnitude;
                var vy = y - head;
                return magx.CompareTo(vy.magnitude);
            });

            var goal = false;

            for (int i = 0; i < pois.Count && !goal; ++i)
            {
                goal = (dest - pois[i]).magnitude < (dest - head).magnitude;
                if(goal)
                {
                    rail.Add(pois[i]);
                    pois.RemoveAt(i);
                }
            }

            // Each added point is strictly closer to dest and is removed from the pool, so the
            // loop ends. If no point qualifies, the rail is just [start, dest].
            goalSeek = !goal;
        }

        rail.Add(dest);

        return rail.ToArray();
    }
}
