/*
 * Holds a reference to a bubble's Transform and has no behaviour of its own.
 */
using UnityEngine;

public class SpeechBubble
{
	public Transform bubble;
}
