/*
 * A timed bid popup offers the player an amount for a painting, with accept, deny and haggle
 * buttons. Create instantiates a prefab and fills it through Setup. PlaySequence then registers
 * the popup with the parent UISoundScript, adjusts the offer at random, wires the buttons, and
 * scales the bubble in and out until a button or Cancel sets interrupted or the duration runs out.
 * The onFinish callback runs in both cases; afterwards the bubble either shrinks away in
 * InterruptFadeout or reports a timeout, and both paths end by sending OnBubbleLifeTimeEnd upward.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.UI;

public class BidInstance : NotificationInstance
{
  public bool accepted { get; private set; }

  [SerializeField]
  private Image portraitImage;

  [SerializeField]
  private RawImage paintingImage;

  [SerializeField]
  private RawImage circlePaintingImage;

  [SerializeField]
  private RawImage landscapeImage;

  [SerializeField]
  private Text header;

  [SerializeField]
  private Text content;

  [SerializeField]
  private Text bid;

  [SerializeField]
  private Button acceptButton;

  [SerializeField]
  private Button denyButton;

  [SerializeField]
  private Button haggleButton;

  [SerializeField]
  private ProgressBar progressBar;

  private OnFinish onFinish;

  public AudioSource bidSource;
  private UISoundScript soundSystem;

  public int bidAmount { get; private set; }
  private string formatString;

  public readonly UnityEvent OnHaggleFail = new UnityEvent();
  public readonly UnityEvent OnHaggleSuccess = new UnityEvent();

  [SerializeField]
  private int maxHaggles = 3;

  public int nHaggles { get; private set; }

  /// <summary>
  /// Chance that the next haggle succeeds. Each success multiplies it by successFalloffFactor, so
  /// with the defaults it drops from 0.9 to 0.72 and then to 0.576.
  /// </summary>
  [SerializeField]
  private float initalSuccessRate = 0.9f;

  [SerializeField]
  private float successFalloffFactor = 0.8f;

  [SerializeField, Tooltip("Height of the box excluding the content textbox")]
  private float baseHeight = 200;

  protected override void Start()
  {
    base.Start();
    // The bid stays silent until Update finds it at the front of the sound system's bidBubbles, so
    // only the oldest open bid is heard.
    bidSource.volume = 0;
  }

  private void Update()
  {
    // Grows the box with the wrapped content text. For example, 60 units of text on the default
    // base of 200 gives a height of 260.
    ExpansionBox.sizeDelta = new Vector2(ExpansionBox.sizeDelta.x, baseHeight + content.rectTransform.rect.height);

    if(soundSystem.bidBubbles.First.Value == this)
    {
      bidSource.volume = 1;
    }
  }

  private void Setup(string header, string content, Sprite portrait, Texture painting, bool isPortrait, float duration, int bid, OnFinish onFinish)
  {
    this.header.text = header;
    this.content.text = content;

    bidAmount = bid;
    // The prefab's bid text is kept as the format template before it is overwritten, because
    // PlaySequence and the haggle handlers reformat the amount with it later.
    formatString = this.bid.text;
    this.bid.text = string.Format(formatString, bid);

    portraitImage.sprite = portrait;
    circlePaintingImage.texture = painting;

    // Portrait paintings show in the upright frame. Landscape ones use the other frame, and the
    // round thumbnail is turned 90 degrees.
    if (isPortrait)
    {
      paintingImage.texture = painting;
      paintingImage.transform.parent.gameObject.SetActive(true);
      landscapeImage.transform.parent.gameObject.SetActive(false);
      circlePaintingImage.transform.localRotation = Quaternion.identity;
    }
    else
    {
      landscapeImage.texture = painting;
      landscapeImage.transform.parent.gameObject.SetActive(true);
      paintingImage.transform.parent.gameObject.SetActive(false);
      circlePaintingImage.transform.localRotation = Quaternion.Euler(0, 0, 90);
    }

    this.duration = duration;
    accepted = false;
    this.onFinish = onFinish;
  }

  public static BidInstance Create(
    BidInstance prefab, string header, string content, Sprite portrait, Texture painting, bool isPortrait, float duration, int bid, OnFinish onFinish)
  {
    var spawned = Instantiate(prefab);
    spawned.Setup(header, content, portrait, painting, isPortrait, duration, bid, onFinish);

    return spawned;
  }

  private bool interrupted;

  public delegate bool OnFinish(BidInstance bid);

  public override IEnumerator PlaySequence(Transform followPoint)
  {

    var startTime = Time.time;

    soundSystem = GetComponentInParent<UISoundScript>();
    soundSystem.bidBubbles.AddLast(this);

    interrupted = false;

    // Moves the offer by up to 10% either way and rounds up. For example, 100 times 1.034 gives
    // 103.4, which becomes 104.
    bidAmount = Mathf.CeilToInt(bidAmount*UnityEngine.Random.Range(0.9f, 1.1f));
    bid.text = string.Format(formatString, bidAmount);

    acceptButton.onClick.AddListener(()=> 
    {
      accepted = true;
      interrupted = true;

      Analytics.CustomEvent("bidInteractions", new System.Collections.Generic.Dictionary<string, object>{{"bid", "accepted"}});
    });

    haggleButton.onClick.AddListener(() => 
    {
      // A success raises the offer by 1% to 20% plus one. For example, 100 times 1.1 truncates to
      // 110 and becomes 111. It also makes later haggles less likely to succeed.
      if(UnityEngine.Random.Range(0f, 1f) < initalSuccessRate)
      {
        initalSuccessRate *= successFalloffFactor;
        bidAmount = ((int)(bidAmount*UnityEngine.Random.Range(1.01f, 1.2f)))+1;
        bid.text = string.Format(formatString, bidAmount);
        OnHaggleSuccess.Invoke();
        GetComponent<Animator>().SetTrigger("Bid_Raised");
      }
      else
      {
        ++nHaggles;
        // A failure cuts the offer by up to 30%, truncated. For example, 100 times 0.85 gives 85.
        bidAmount = (int)(bidAmount * UnityEngine.Random.Range(0.7f, 1.0f));
        bid.text = string.Format(formatString, bidAmount);
        OnHaggleFail.Invoke();
        GetComponent<Animator>().SetTrigger("Bid_Lowered");

        // The button locks once failures reach the serialized maxHaggles.
        if(nHaggles >= maxHaggles)
        {
          haggleButton.interactable = false;
        }
      }
    });

    denyButton.onClick.AddListener(() =>
    {
      accepted = false;
      interrupted = true;

      Analytics.CustomEvent("bidInteractions", new System.Collections.Generic.Dictionary<string, object>{{"bid", "denied"}});
    });

    // The loop ends on accept, deny or Cancel, or when the duration elapses.
    while(!interrupted && Time.time - startTime < duration)
    {
      // The scale ramps from 0 to 1 over the first popupTime, holds at 1, and falls back to 0 over
      // the last popupTime before being shaped by popupCurve. With popupTime 0.5 and duration 2, t
      // = 0.25 gives 0.5, t = 1 gives 1 and t = 1.75 gives 0.5.
      var delta = popupCurve.Evaluate	(Mathf.Clamp01((Time.time - startTime) / popupTime) * (1-Mathf.Clamp01((Time.time-startTime-duration+popupTime) / popupTime)));

      // The bar runs from 1 down to 0 at t = duration - 2 * popupTime. With duration 2 and
      // popupTime 0.5 it reads 0.5 at t = 0.5.
      progressBar.delta = 1 - ((Time.time - startTime) / (duration - popupTime * 2));

      popupBubble.localScale = new Vector3(delta, delta, 1);

      TickNotificationPosition((Time.time - startTime) / (duration - popupTime * 2));

      yield return null;
    }
    // Runs on accept, deny, cancel and timeout alike. The accepted flag tells the callback which
    // outcome it is seeing.
    onFinish(this);

    if (interrupted)
    {
      //the bid was interrupted, animate the fall-off
      StartCoroutine(InterruptFadeout());
    }
    else
    {
      //The bid wasn't interrupted, that means it timed out!
      Analytics.CustomEvent("bidInteractions", new System.Collections.Generic.Dictionary<string, object>{{"bid", "missed"}});

      SendMessageUpwards("OnBubbleLifeTimeEnd", this);
    }
  }

  private IEnumerator InterruptFadeout()
  {
    var startTime = Time.time;
    float delta;
    // Plays the popup scale in reverse over one popupTime while easing the bubble's y toward
    // feedDisplayTargetX.
    while((delta = (Time.time-startTime) / popupTime) < 1)
    {
      var dt = popupCurve.Evaluate(1 - delta);
      popupBubble.localScale = new Vector3(dt, dt, 1);

      // The easing rate grows with distance. A gap of 100 gives a rate of (100 * 0.03 + 5) *
      // deltaTime, which is 8 * deltaTime.
      popupBubble.anchoredPosition = new Vector2(popupBubble.anchoredPosition.x, Mathf.Lerp(popupBubble.anchoredPosition.y, feedDisplayTargetX, (Mathf.Abs(feedDisplayTargetX - popupBubble.anchoredPosition.y) * 0.03f + 5f) * Time.deltaTime));
      yield return null;
    }

    SendMessageUpwards("OnBubbleLifeTimeEnd", this);
  }

  public override void Cancel()
  {
    // Leaves accepted unchanged, so a cancelled bid follows the fade-out path with whatever choice
    // was last made.
    interrupted = true;
  }

  private void OnDestroy()
  {
    //Dereferencing it when the soundsystem is broken is tedious, and the bid shouldn't be a part of that list anyway when destroyed
    if(soundSystem != null)soundSystem.bidBubbles.Remove(this);
  }

  private delegate void Del();
}
