/*
 * Fires the "Purchase" animator trigger and plays the attached sound when OnPaintingSold is
 * invoked, using components cached in Start.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(AudioSource))]
public class RegisterTrigger : MonoBehaviour {
	Animator animator;
	AudioSource audioSource;

	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator>();
		audioSource = GetComponent<AudioSource>();
	}
	
	void OnPaintingSold () {
		animator.SetTrigger("Purchase");
		audioSource.Play();
	}
}
