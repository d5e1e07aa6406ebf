/*
 * Picks a free walkable NavMesh spot around this object by recursively quartering a square area.
 * GetSpot collects reserved positions and then tests cells breadth-first. A cell whose centre is
 * on the NavMesh and clear of all reservations is chosen; otherwise it is split into four if
 * NavMesh lies near it. Children of one level are shuffled before that level is tried, and the
 * search stops after 5000 cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

using Random = UnityEngine.Random;

public class IdleSpotSelector : MonoBehaviour
{
    /// <summary>
    /// Half-extent of the starting square, so the search covers ±20 units on x and z around this
    /// object.
    /// </summary>
    public static float areaSize = 20;

    
    void Start() {
        
    }

    struct Cell {
        public Vector3 center;
        public float width;
        public float height;
    }

    public Vector3 GetSpot() {
        var agents = FindObjectsOfType<NavMeshAgent>();
        var interacts = FindObjectsOfType<AgentInteractable>();

        var biggestRadius = Mathf.Max(agents.Select(v => v.radius).ToArray());
        // Agent destinations keep their own radius; interaction points and Exit-tagged objects use
        // the largest agent radius.
        var agentReservedPositions = agents.Select(v => new { position = v.destination, radius = v.radius })
            .Concat(interacts.Select(v => new { position = v.interactionPoint, radius = biggestRadius}))
            .Concat(GameObject.FindGameObjectsWithTag("Exit").Select(v => new { position = v.transform.position, radius = biggestRadius}))
            .ToArray();

        var cellList = new Queue<Cell>();
        cellList.Enqueue(new Cell {
            center = transform.position,
            width = areaSize,
            height = areaSize
        });
        var cellBuffer = new List<Cell>();
        Cell? choice = null;
        for (int idx = 0; idx < 5000 && choice == null; idx++) {
            // The queue holds the current level; when it empties, the buffered next level is
            // enqueued in random order.
            if (!cellList.Any()) {
                foreach (var v in cellBuffer.OrderBy(t => Random.Range(0f, 1f))) {
                    cellList.Enqueue(v);
                }
                cellBuffer.Clear();
            }
            Cell? cell;
            if (cellList != null && cellList.Count > 0 && cellList.Any()) {
                cell = cellList.Dequeue();
            } else {
                Debug.Log("Cell list: " + cellList);
                Debug.Log("Cell list count: " + cellList.Count);
                Debug.LogError("Could not find a cell to use for spot position at index: " + idx);
                // Reached when no cell was split in the last level, leaving nothing to test.
                break;
            }
            if (cell.HasValue) {
                NavMeshHit hit;
                // 1 << area index turns the Walkable area into a mask.
                if (NavMesh.SamplePosition(cell.Value.center, out hit, 0.1f, 1 << NavMesh.GetAreaFromName("Walkable"))
                    && !agentReservedPositions.Any(a => {
                        Vector3 distance = a.position - cell.Value.center;
                        Vector3 dim = new Vector3(cell.Value.width, 0, cell.Value.height);
                        // With square cells the normalized extent is (1,0,1)/√2, so each axis
                        // grows by about 0.71 × radius; e.g. width 10 and radius 0.5 gives about
                        // 10.35.
                        dim += (dim.normalized * a.radius) ;
                        return Mathf.Abs(distance.x) <= dim.x && Mathf.Abs(distance.z) <= dim.z;
                        })) {
                    choice = cell;
                } else if (NavMesh.SamplePosition(cell.Value.center, out hit, cell.Value.width * 1.42f, 1 << NavMesh.GetAreaFromName("Walkable"))) {
                    var upperRight = new Cell {
                        center = cell.Value.center + new Vector3(cell.Value.width / 2, 0, cell.Value.height / 2),
                        height = cell.Value.height / 2,
                        width = cell.Value.width / 2,
                    };
                    var lowerLeft = new Cell {
                        center = cell.Value.center + new Vector3(-cell.Value.width / 2, 0, -cell.Value.height / 2),
                        height = cell.Value.height / 2,
                        width = cell.Value.width / 2,
                    };
                    var upperLeft = new Cell {
                        center = cell.Value.center + new Vector3(-cell.Value.width / 2, 0, cell.Value.height / 2),
                        height = cell.Value.height / 2,
                        width = cell.Value.width / 2,
                    };
                    var lowerRight = new Cell {
                        center = cell.Value.center + new Vector3(cell.Value.width / 2, 0, -cell.Value.height / 2),
                        height = cell.Value.height / 2,
                        width = cell.Value.width / 2,
                    };
                    var cells = new Cell[] {
                    upperRight,
                    lowerLeft,
                    upperLeft,
                    lowerRight,
                };

                    cellBuffer.AddRange(cells);
                }
            }
        }
        NavMeshHit hit2;
        var areaMask = NavMesh.GetAreaFromName("Walkable");
        Console.WriteLine(areaMask);
        if (choice.HasValue) {
            // Snaps the chosen centre to the nearest NavMesh point; Vector3.zero is returned when
            // no cell was found.
            if (NavMesh.SamplePosition(choice.Value.center, out hit2, Mathf.Infinity, 1 << NavMesh.GetAreaFromName("Walkable"))) {
                return hit2.position;
            }
        }
        Debug.LogError("Could not find a valid location");
        return Vector3.zero;
    }
}
