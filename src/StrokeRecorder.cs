/*
 * Measures strokes from a series of positions. UpdateStroke opens a stroke and adds distance and
 * frame time once movement passes RequiredDistance, and DumpStroke ends the stroke.
 * CalculateResults reports the stroke count, overall speed, and median length and duration. The
 * whole record, including an unfinished stroke, can be turned into a SerializedStrokeRecord and
 * rebuilt from one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StrokeRecorder
{

    /// <summary>
    /// time holds summed frame times while recording, but Finish replaces it with the time elapsed
    /// since startTime.
    /// </summary>
    class Stroke
    {
        public float time { get; private set; }
        public float startTime { get; private set; }

        public float distance { get; set; }
        public Stroke()
        {
            time = 0;
            startTime = Time.time;
            distance = 0;
        }

        public Stroke(float time, float startTime, float distance)
        {
            this.time = time;
            this.startTime = startTime;
            this.distance = distance;
        }

        public void Finish()
        {
            // Overwrites the sum built by Add, so frames where movement stayed under
            // RequiredDistance are counted too.
            time = Time.time - startTime;
        }

        public void Add(float time, float distance)
        {
            this.time += time;
            this.distance += distance;
        }
    }

    Stroke stroke;
    List<Stroke> strokes = new List<Stroke>();

    public struct StrokeResults
    {
        public float medianLength;
        public float medianTime;
        public float velocity;
        public int nStrokes;
    }

    /// <summary>
    /// Minimum movement, in the units of the positions, before a step counts toward a stroke.
    /// </summary>
    public float RequiredDistance = 12.0f;

    Vector3 previousControlPoint;
    Vector3 currentControlPoint;

    public StrokeResults CalculateResults()
    {
        var results = new StrokeResults();
        results.nStrokes = strokes.Count;
        if (strokes.Count > 0)
        {
            float totalDistance = 0;
            float totalTime = 0;
            foreach (var s in strokes)
            {
                totalDistance += s.distance;
                totalTime += s.time;
            }
            // Overall speed is total distance over total time, not a mean of per-stroke speeds,
            // and is 0 when no time was recorded.
            results.velocity = totalTime > 0 ? totalDistance / totalTime : 0;

            // Sorting reorders the shared list in place, so stroke order is not kept after this
            // call.
            strokes.Sort((x, y) => { return x.distance.CompareTo(y.distance); });
            // The two indices are equal for an odd count and are the middle pair for an even one.
            // With 4 strokes they are 1 and 2 (1.5 rounded down and up), averaging the two middle
            // distances; with 3 both are 1.
            results.medianLength = (strokes[(strokes.Count - 1) / 2].distance + strokes[Mathf.CeilToInt((strokes.Count - 1) / 2.0f)].distance) / 2.0f;

            strokes.Sort((x, y) => { return x.time.CompareTo(y.time); });
            results.medianTime = (strokes[(strokes.Count - 1) / 2].time + strokes[Mathf.CeilToInt((strokes.Count - 1) / 2.0f)].time) / 2.0f;
        }
        else
        {
            results.medianLength = 0;
            results.medianTime = 0;
        }
        return results;
    } 

    public void UpdateStroke(Vector3 newPos)
    {
        currentControlPoint = newPos;
        // The first position after Clear or DumpStroke opens a new stroke and becomes its
        // reference point, so that call adds no distance.
        if(stroke == null)
        {
            stroke = new Stroke();
            strokes.Add(stroke);
            previousControlPoint = currentControlPoint;
        }

        float d = Vector3.Distance(currentControlPoint, previousControlPoint);
        // Movement counts only in steps of at least RequiredDistance from the last counted point.
        // With 12 and moves to 5, 10 and 15, the third call adds one step of 15, and only that
        // frame's deltaTime is added as time.
        if(d >= RequiredDistance)
        {
            stroke.Add(Time.deltaTime, d);
            previousControlPoint = currentControlPoint;
        }
    }

    public void Clear()
    {
        // Drops every stroke and the open one; control points are left as they were.
        strokes.Clear();
        stroke = null;
    }

    public void DumpStroke()
    {
        if(stroke != null)
        {
            stroke.Finish();
            stroke = null;
        }

        // Zeroing these does not matter for measuring, because the next UpdateStroke resets
        // previousControlPoint when it opens a stroke.
        currentControlPoint = new Vector3(0, 0, 0);
        previousControlPoint = new Vector3(0, 0, 0);
    }

    public SerializedStrokeRecord Serialize()
    {
        var s = new SerializedStrokeRecord();
        s.previousControlPoint = new SerializedVector()
        {
            x = previousControlPoint.x,
            y = previousControlPoint.y,
            z = previousControlPoint.z
        };

        s.currentControlPoint = new SerializedVector()
        {
            x = currentControlPoint.x,
            y = currentControlPoint.y,
            z = currentControlPoint.z
        };

        s.RequiredDistance = RequiredDistance;

        // The open stroke is written separately as well as inside strokes, since it was added to
        // the list when it began.
        s.stroke = stroke == null ? null : new SerializedStrokeRecord.SerializedStroke()
        {
            distance = stroke.distance,
            startTime = stroke.startTime,
            time = stroke.time
        };

        s.strokes = strokes.Select((StrokeRecorder.Stroke v) => new SerializedStrokeRecord.SerializedStroke()
        {
            distance = v.distance,
            startTime = v.startTime,
            time = v.time
        }).ToArray();
        return s;
    }

    public StrokeRecorder()
    {

    }

    public StrokeRecorder(SerializedStrokeRecord strokeRecord)
    {
        this.RequiredDistance = strokeRecord.RequiredDistance;
        this.stroke = strokeRecord.stroke == null ? null : new StrokeRecorder.Stroke(strokeRecord.stroke.time, strokeRecord.stroke.startTime, strokeRecord.stroke.distance);
        this.previousControlPoint = new Vector3()
        {
            x = strokeRecord.previousControlPoint.x,
            y = strokeRecord.previousControlPoint.y,
            z = strokeRecord.previousControlPoint.z
        };

        this.currentControlPoint = new Vector3()
        {
            x = strokeRecord.currentControlPoint.x,
            y = strokeRecord.currentControlPoint.y,
            z = strokeRecord.currentControlPoint.z
        };

        this.strokes = strokeRecord.strokes.Select((SerializedStrokeRecord.SerializedStroke v) => new StrokeRecorder.Stroke(v.time, v.startTime, v.distance)).ToList();
        // The stroke in progress is also in the list, so that entry becomes the stroke itself.
        if (this.stroke != null)
            this.strokes[this.strokes.FindLastIndex(v => v.startTime == this.stroke.startTime)] = this.stroke;
    }
}
