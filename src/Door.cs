/*
 * Swings a hinge transform about its local Y axis between a closed angle and an open angle. A
 * coroutine drives the motion by sampling an animation curve over a set duration. doorState holds
 * the phase: -1 closed, 0 moving, 1 open. Open and Close start a coroutine only from the matching
 * resting state, so a request made while the door moves, or while it is already there, returns
 * false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Object = UnityEngine.Object;

public class Door : MonoBehaviour
{
    [SerializeField] private Transform doorHinge;

    [SerializeField] private float closedAngle;
    [SerializeField] private AnimationCurve openCurve;
    [SerializeField] private AnimationCurve closeCurve;
    [SerializeField] private float openAngle = 120;
    [SerializeField] private float openTime = 1;
    [SerializeField] private float closeTime = 1;
    
    public int doorState { get; private set; }

    // Start is called before the first frame update
    void Start()
    {
        // Until Start runs, doorState keeps its default of 0, which reads as moving, so Open and
        // Close both return false on the first frame before Start.
        doorState = -1;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public bool Open()
    {
        if (doorState != 1 && doorState != 0)
        {
            doorState = 0;
            StartCoroutine(_Open());
            return true;
        }

        return false;
    }

    public bool Close()
    {
        if (doorState != -1 && doorState != 0)
        {
            doorState = 0;
            StartCoroutine(_Close());
            return true;
        }

        return false;
    }

    IEnumerator _Open()
    {
        var startTime = Time.time;

        // The first sample waits one frame, so the hinge keeps its pose for the frame in which
        // Open was called.
        yield return null;
        
        while (Time.time - startTime < openTime)
        {
            // Elapsed fraction of openTime, e.g. 0.5 s into a 1 s open gives 0.5; inside the loop
            // it stays below 1.
            var delta = (Time.time - startTime)/(openTime);

            // LerpUnclamped lets curve values above 1 or below 0 swing past the end angles.
            doorHinge.transform.localRotation = Quaternion.Euler(0, Mathf.LerpUnclamped(closedAngle, openAngle, openCurve.Evaluate(delta)), 0);

            yield return null;
        }

        // Snaps to the curve's end value, because the last loop frame stops short of 1; with
        // openTime 0 the loop never runs and only this pose is applied.
        doorHinge.transform.localRotation = Quaternion.Euler(0, Mathf.LerpUnclamped(closedAngle, openAngle, openCurve.Evaluate(1)), 0);
        doorState = 1;
    }
    
    IEnumerator _Close()
    {
        var startTime = Time.time;

        yield return null;
        
        while (Time.time - startTime < closeTime)
        {
            var delta = (Time.time - startTime)/(closeTime);

            // The angles are reversed relative to opening, so a curve rising from 0 to 1 moves
            // from openAngle to closedAngle.
            doorHinge.transform.localRotation = Quaternion.Euler(0, Mathf.LerpUnclamped(openAngle, closedAngle, closeCurve.Evaluate(delta)), 0);

            yield return null;
        }

        doorHinge.transform.localRotation = Quaternion.Euler(0, Mathf.LerpUnclamped(openAngle, closedAngle, closeCurve.Evaluate(1)), 0);
        doorState = -1;
    }
}
