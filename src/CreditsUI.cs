/*
 * Plays an ending: a full-screen overlay fades in, epilogue text appears block by block, and then
 * black bars grow over the top and bottom before a credits panel scrolls up through its viewport.
 * Awake collapses both bars and records their height and the overlay and text colors, which the
 * fade and sequence methods reuse later. Each Play method starts a coroutine and returns it, so a
 * caller can yield until that sequence ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CreditsUI : MonoBehaviour
{
	private void Awake()
	{
		this.blackbarHeight = this.blackbarTop.sizeDelta.y;
		// Projecting onto the x axis keeps the width and zeroes the height, so (1920, 120) becomes
		// (1920, 0) and both bars start hidden.
		this.blackbarBot.sizeDelta = Vector3.Project(this.blackbarBot.sizeDelta, Vector3.right);
		this.blackbarTop.sizeDelta = Vector3.Project(this.blackbarTop.sizeDelta, Vector3.right);
		this.overlayImageColor = this.overlayImage.color;
		this.overlayImageAlpha = this.overlayImage.color.a;
		this.epilogueTextColor = this.epilogueText.color;
	}

	private void Initialize()
	{
		this.SetDefaults();
	}

	public void SetDefaults()
	{
		// A zero-duration cross fade sets the renderer alpha at once, which hides both without
		// changing their colors.
		this.overlayImage.CrossFadeAlpha(0f, 0f, true);
		this.epilogueText.CrossFadeAlpha(0f, 0f, true);
		this.creditsScrollContent.anchoredPosition = -Vector2.up * this.creditsScrollViewport.rect.height;
	}

	private void OnDisable()
	{
		base.StopAllCoroutines();
	}

	private void Update()
	{
	}

	public void FadeIn(Color overrideBackgroundColor, float duration)
	{
		// Renderer alpha multiplies the color's own alpha, so once the fade reaches 1 the overlay
		// shows at this color's alpha.
		this.overlayImage.color = overrideBackgroundColor;
		this.overlayImage.canvasRenderer.SetAlpha(0f);
		this.epilogueText.canvasRenderer.SetAlpha(0f);
		this.overlayImage.CrossFadeAlpha(1f, duration, true);
	}

	public void FadeIn(float duration)
	{
		this.overlayImage.color = this.overlayImageColor;
		this.overlayImage.canvasRenderer.SetAlpha(0f);
		this.epilogueText.canvasRenderer.SetAlpha(0f);
		this.overlayImage.CrossFadeAlpha(1f, duration, true);
	}

	public Coroutine PlayEpilogueSequence(IEnumerable<EndScreenTextSequencePart> sequence)
	{
		return base.StartCoroutine(this.EpilogueSequence(sequence, this.epilogueTextColor));
	}

	public Coroutine PlayEpilogueSequence(IEnumerable<EndScreenTextSequencePart> sequence, Color color)
	{
		return base.StartCoroutine(this.EpilogueSequence(sequence, color));
	}

	/// <summary>
	/// Each block fades in over its own duration, then fades out over FadeTime, and the next block
	/// starts 1 s later. An empty sequence finishes at once.
	/// </summary>
	private IEnumerator EpilogueSequence(IEnumerable<EndScreenTextSequencePart> sequence, Color color)
	{
		foreach (EndScreenTextSequencePart block in sequence)
		{
			// Each fade starts from the text's current renderer alpha and replaces any fade still
			// running. A block of duration 3 reaches full alpha just as its fade-out starts, and
			// the next block begins 4 s after this one did.
			this.epilogueText.color = color;
			this.epilogueText.text = block.text;
			this.epilogueText.CrossFadeAlpha(1f, block.duration, true);
			yield return new WaitForSeconds(block.duration);
			this.epilogueText.CrossFadeAlpha(0f, EndScreenTextSequencePart.FadeTime, true);
			yield return new WaitForSeconds(1f);
		}
	}

	public Coroutine PlayCreditsSequence()
	{
		return base.StartCoroutine(this.CreditsSequence());
	}

	private IEnumerator CreditsSequence()
	{
		// The bars grow linearly from 0 to blackbarHeight. With the 2.5 s default and 1.25 s
		// elapsed, y is half of blackbarHeight. A zero fade time means the loop never runs.
		float cineEndTime = Time.time + this.cinematicFadeTime;
		float cineHeight = this.blackbarHeight;
		this.creditsScrollContent.anchoredPosition = -Vector2.up * this.creditsScrollViewport.rect.height;
		while (Time.time - cineEndTime < 0f)
		{
			float x = this.blackbarTop.sizeDelta.x;
			float y = cineHeight * (Time.time - cineEndTime + this.cinematicFadeTime) / this.cinematicFadeTime;
			this.blackbarTop.sizeDelta = new Vector2(x, y);
			this.blackbarBot.sizeDelta = new Vector2(x, y);
			yield return null;
		}
		yield return new WaitForSeconds(this.beginScrollDelay);
		// The content moves from one viewport height below its start to its own height above it.
		// For example, 2000 of content and a 600 viewport at 100 per second give 2600 units in 26
		// s. scrollPixelsPerSecond must be above zero, because zero makes the duration infinite.
		float distance = this.creditsScrollContent.sizeDelta.y + this.creditsScrollViewport.rect.height;
		float duration = distance / this.scrollPixelsPerSecond;
		float endTime = Time.time + duration;
		while (Time.time - endTime < 0f)
		{
			this.creditsScrollContent.anchoredPosition = Vector2.up * (Time.time - endTime + duration) * this.scrollPixelsPerSecond - Vector2.up * this.creditsScrollViewport.rect.height;
			yield return null;
		}
	}

	[SerializeField]
	private RectTransform blackbarTop;

	[SerializeField]
	private RectTransform blackbarBot;

	[SerializeField]
	private RectTransform creditsScrollViewport;

	[SerializeField]
	private RectTransform creditsScrollContent;

	[SerializeField]
	private Image overlayImage;

	[SerializeField]
	private Text epilogueText;

	[ShowInInspector]
	private Color epilogueTextColor;

	[ShowInInspector]
	private float blackbarHeight;

	[ShowInInspector]
	private float overlayImageAlpha;

	[ShowInInspector]
	private Color overlayImageColor;

	[SerializeField]
	private float cinematicFadeTime = 2.5f;

	[SerializeField]
	private float beginScrollDelay = 1f;

	[SerializeField]
	private float scrollPixelsPerSecond = 100f;
}
