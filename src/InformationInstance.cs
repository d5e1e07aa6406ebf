/*
 * Builds and runs one pop-up notification bubble on top of NotificationInstance. The static Create
 * methods instantiate a prefab and call Setup, which fills in the header, body, type icon and
 * context sprite and decides whether the OK button shows. They also decide whether the display is
 * time-limited and what OK calls. PlaySequence then scales the bubble in and out over its duration
 * while the base class moves it toward its feed slot; cancelling shrinks it away early. Either way
 * it finishes by sending OnBubbleLifeTimeEnd up the hierarchy.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class InformationInstance : NotificationInstance
{
    [SerializeField]
    private Image notificationTypeImage;
    [SerializeField]
    private Image contentContextImage;
    [SerializeField]
    private RectTransform hintArrow;
    [SerializeField]
    private Text header;
    [SerializeField]
    private Text content;
    [SerializeField]
    private Button okButton;

    /// <summary>
    /// When true, PlaySequence wires the OK button and pointer-hover tracking.
    /// </summary>
    private bool cancelable;
    /// <summary>
    /// When true, the display loop ignores duration and runs until canceled.
    /// </summary>
    private bool indefinite;

    [SerializeField]
    private float baseHeight = 100;
    /// <summary>
    /// Set in Setup from the bubble's own height; Update never lets the expansion box get shorter
    /// than this.
    /// </summary>
    private float minHeight;

    /// <summary>
    /// If set, the OK button calls this instead of canceling the bubble itself.
    /// </summary>
    private UnityAction onClose;
    private bool canceled;

    private bool killTextureOnLifetimeEnd;

    public enum NotificationType
    {
        Info,
        Warning,
        Critical
    }

    public void Hint()
    {
        // The arrow hides again on the first expansion, through the onExpand listener added in
        // Setup.
        hintArrow.gameObject.SetActive(true);
    }

    private void Update()
    {   
        // Example: baseHeight 100 and body text 60 high give 160, unless the bubble's recorded
        // height is larger.
        ExpansionBox.sizeDelta = new Vector2(ExpansionBox.sizeDelta.x, 
            Mathf.Max(minHeight, baseHeight + content.rectTransform.rect.height));
    }

    private void Setup(string header, string content, NotificationType type, Sprite context, bool isPortrait, float duration, bool cancelable)
    {
        minHeight = popupBubble.sizeDelta.y;
        this.cancelable = cancelable;
        this.header.text = header;
        this.content.text = content;
        this.duration = duration;

        switch (type)
        {
            case NotificationType.Info:
                notificationTypeImage.sprite = Resources.Load<Sprite>("UI/TooltipImage");
                break;
            case NotificationType.Warning:
                notificationTypeImage.sprite = Resources.Load<Sprite>("UI/AlertImage");
                break;
            case NotificationType.Critical:
                notificationTypeImage.sprite = Resources.Load<Sprite>("UI/NotificationImage");
                break;
        }

        contentContextImage.sprite = context;

        // The longer side is stretched by the aspect ratio: a 200×100 sprite gives scale (2,1,1),
        // and a 100×200 sprite gives (1,2,1).
        if (context.rect.width > context.rect.height)
        {
            contentContextImage.rectTransform.localScale = new Vector3(context.rect.width / context.rect.height, 1.0f, 1.0f);
        }
        else
        {
            contentContextImage.rectTransform.localScale = new Vector3(1.0f, context.rect.height / context.rect.width, 1.0f);
        }

        if (isPortrait)
        {
            contentContextImage.transform.localRotation = Quaternion.identity;
        }
        else
        {
            // Landscape context images are turned back by the inverse of the painting's landscape
            // rotation.
            contentContextImage.transform.localRotation = Quaternion.Inverse(Painting.LandscapeRotator);
        }

        okButton.gameObject.SetActive(cancelable);
        onExpand.AddListener(() => { hintArrow.gameObject.SetActive(false); });
    }

    public static InformationInstance Create(InformationInstance notificationPrefab, string header, string content, float duration,
        NotificationType typeImage, Sprite contextImage, bool isPortrait, bool cancelable)
    {
        InformationInstance instance = Instantiate(notificationPrefab);
        instance.Setup(header, content, typeImage, contextImage, isPortrait, duration, cancelable);
        // Only this factory hides the hint arrow explicitly; the others leave it as the prefab has
        // it.
        instance.hintArrow.gameObject.SetActive(false);
        return instance;
    }

    public static InformationInstance CreateIndefinite(InformationInstance notificationPrefab, string header, string content,
        NotificationType typeImage, Sprite contextImage, bool cancelable, UnityAction onCancel)
    {
        InformationInstance instance = Instantiate(notificationPrefab);
        // The context is always shown unrotated here, and the loop's length does not depend on the
        // duration of 1.
        instance.Setup(header, content, typeImage, contextImage, true, 1, cancelable);
        instance.indefinite = true;
        instance.onClose = onCancel;
        return instance;
    }

    public static InformationInstance CreateCancelable(InformationInstance notificationPrefab, string header, string content,
        float duration, NotificationType typeImage, Sprite contextImage, bool cancelable, UnityAction onCancel)
    {
        InformationInstance instance = Instantiate(notificationPrefab);
        instance.Setup(header, content, typeImage, contextImage, true, duration, cancelable);
        instance.onClose = onCancel;
        return instance;
    }

    public static InformationInstance CreateIndefinite(InformationInstance notificationPrefab, string header, string content,
        NotificationType typeImage, Sprite contextImage)
    {
        InformationInstance instance = Instantiate(notificationPrefab);
        instance.Setup(header, content, typeImage, contextImage, true, 1, false);
        instance.indefinite = true;
        return instance;
    }

    public IEnumerator PlaySequenceThenDestroyTexture(Transform followPoint = null)
    {
        // Makes OnDestroy free the context image's texture once this bubble is destroyed.
        killTextureOnLifetimeEnd = true;
        yield return StartCoroutine(PlaySequence(followPoint));
    }

    public override IEnumerator PlaySequence(Transform followPoint)
    {
        canceled = false;

        if (cancelable)
        {
            // With no onClose the bubble cancels itself; with one, the callback decides what
            // happens.
            okButton.onClick.AddListener(() =>
            {
                if (onClose == null)
                {
                    canceled = true;
                }
                else
                {
                    onClose();
                }
            });

            EventTrigger.TriggerEvent pressTrigger = new EventTrigger.TriggerEvent();
            pressTrigger.AddListener(d =>
            {
                Debug.Log("ET");
                // Pointer enter and exit toggle IsBeingHeld; for non-cancelable bubbles this code
                // never sets it.
                IsBeingHeld = true;
            });

            EventTrigger.TriggerEvent releaseTrigger = new EventTrigger.TriggerEvent();
            releaseTrigger.AddListener(d =>
            {
                Debug.Log("LV");
                IsBeingHeld = false;
            });

            EventTrigger trigger = popupBubble.gameObject.AddComponent<EventTrigger>();
            trigger.triggers.Add(new EventTrigger.Entry()
            {
                eventID = EventTriggerType.PointerEnter,
                callback = pressTrigger
            });
            trigger.triggers.Add(new EventTrigger.Entry()
            {
                eventID = EventTriggerType.PointerExit,
                callback = releaseTrigger
            });
        }

        float startTime = Time.time;
        Debug.Log("Showing");
        // Indefinite bubbles ignore duration, so only canceled ends the loop.
        while (!canceled && (indefinite || Time.time - startTime < duration))
        {
            // The curve input ramps 0→1 over the first popupTime and, unless indefinite, 1→0 over
            // the last; with popupTime 0.5 and duration 3, t=0.25 gives 0.5 and t=2.75 gives 0.5.
            float delta = popupCurve.Evaluate(Mathf.Clamp01((Time.time - startTime)/ popupTime) * 
                (indefinite ? 1 : 1.0f - Mathf.Clamp01((Time.time - startTime - duration + popupTime)/ popupTime)));
            popupBubble.localScale = new Vector3(delta, delta, 1);

            // Progress excludes both pop phases: duration 3 and popupTime 0.5 give divisor 2, so
            // t=1 yields 0.5.
            TickNotificationPosition((Time.time - startTime) / (duration - popupTime * 2));

            yield return null;
        }
        Debug.Log("End showing");

        // A cancel gets its own shrink animation; a timed-out bubble has already scaled down in
        // the loop.
        if (canceled)
        {
            StartCoroutine(InterruptFadeout());
        }
        else
        {
            SendMessageUpwards("OnBubbleLifeTimeEnd", this);
        }
    }

    public override void Cancel()
    {
        canceled = true;
    }

    private IEnumerator InterruptFadeout()
    {
        float startTime = Time.time;
        // dt runs from 0 to 1 over popupTime, so the curve is read backwards from 1 down to 0.
        for (float dt = (Time.time - startTime) / popupTime; dt < 1.0f; dt = (Time.time - startTime) / popupTime)
        {
            float delta = popupCurve.Evaluate(1.0f - dt);
            popupBubble.localScale = new Vector3(delta, delta, 1);


            // Keeps easing toward the feed target on y during the fade, using the same
            // distance-scaled rate as the base class.
            popupBubble.anchoredPosition = new Vector2(popupBubble.anchoredPosition.x,
                Mathf.Lerp(popupBubble.anchoredPosition.y, feedDisplayTargetX,
                (Mathf.Abs(feedDisplayTargetX - popupBubble.anchoredPosition.y) * 0.03f + 5) * Time.deltaTime));
            yield return null;
        }

        SendMessageUpwards("OnBubbleLifeTimeEnd", this);
    }

    /// <summary>
    /// Destroys the sprite's texture too, so the context image is freed along with the bubble.
    /// </summary>
    private void OnDestroy()
    {
        if (killTextureOnLifetimeEnd)
        {
            Destroy(contentContextImage.mainTexture);
        }
    }
}
