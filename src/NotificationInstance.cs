/*
 * Base behaviour for notification bubbles. It animates the bubble toward a target slot, fills two
 * radial progress images, and smoothly grows or shrinks an expansion box. The expand button and
 * autoExpand set the expanded state, and each change to expanded fires onExpand. Subclasses call
 * TickNotificationPosition each frame from their own PlaySequence, which here just waits one
 * frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class NotificationInstance : MonoBehaviour
{
    public readonly UnityEvent onExpand = new UnityEvent();
    [HideInInspector]
    public float feedDisplayTargetX;

    [SerializeField]
    protected AnimationCurve popupCurve;

    private float expansionVelocity;
    private float expansion;

    [SerializeField]
    private Image radial;
    [SerializeField]
    private Image darkRadial;
    [SerializeField]
    private RectTransform expansionBox;
    [SerializeField]
    private Button expandButton;

    public bool autoExpand;
    private bool isExpanded;

    [SerializeField]
    protected float popupTime = 0.5f;

    [HideInInspector]
    public float duration = 1.5f;

    public bool IsBeingHeld { get; protected set; }

    public RectTransform popupBubble;

    public RectTransform ExpansionBox
    {
        get { return expansionBox; }
    }

    public virtual float width
    {
        get {
            float bubbleWidth = popupBubble.sizeDelta.x * popupBubble.localScale.x;
            // Bubble width plus the expansion box's extent past the bubble's x, both scaled, and
            // never less than the bubble alone.
            return Mathf.Max(bubbleWidth + ((expansionBox.sizeDelta.x + expansionBox.anchoredPosition.x - popupBubble.anchoredPosition.x) * expansionBox.localScale.x), bubbleWidth);
        }
    }

    public virtual float height
    {
        get {
            float bubbleHeight = popupBubble.sizeDelta.y * popupBubble.localScale.y;
            // The larger of the box's scaled vertical extent and the bubble's scaled height; the
            // two are not added.
            return Mathf.Max((expansionBox.sizeDelta.y + expansionBox.anchoredPosition.y - popupBubble.anchoredPosition.y) * expansionBox.localScale.y, bubbleHeight);
        }
    }

    private Vector2 expansionBoxScale;

    public virtual IEnumerator PlaySequence(Transform followPoint = null)
    {
        yield return null;
    }

    public virtual void Cancel()
    {

    }

    protected virtual void Awake()
    {
        expandButton.onClick.AddListener(()=>
        {
            // Each click flips the state, but onExpand fires only on the way to expanded.
            isExpanded = !isExpanded;
            if (isExpanded)
            {
                onExpand.Invoke();
            }
        });

        // Recorded once so that expansion can scale the box from zero up to its authored size.
        expansionBoxScale = expansionBox.localScale;
    }

    protected virtual void Start()
    {
        Debug.Log("AutoExpand? " + autoExpand);
        // Overrides any clicks before Start with the autoExpand setting.
        isExpanded = autoExpand;
        if (isExpanded)
        {
            onExpand.Invoke();
        }
    }

    protected void TickNotificationPosition(float delta)
    {
        if (OrientationTracker.Instance.IsPortraitProper)
        {
            // The rate grows with distance: target 200 from 0 gives (200·0.03+5)·dt, about 0.18 at
            // 60 fps.
            popupBubble.anchoredPosition = new Vector2(0, Mathf.Lerp(popupBubble.anchoredPosition.y, feedDisplayTargetX,
                (Mathf.Abs(feedDisplayTargetX - popupBubble.anchoredPosition.y) * 0.03f + 5) * Time.deltaTime));
        }
        else
        {
            // In landscape the same target is used on x, negated.
            popupBubble.anchoredPosition = new Vector2(
                Mathf.Lerp(popupBubble.anchoredPosition.x, -feedDisplayTargetX,
                (Mathf.Abs(-feedDisplayTargetX - popupBubble.anchoredPosition.x) * 0.03f + 5) * Time.deltaTime), 0);
        }
        // The two radial images fill in opposite directions as delta rises.
        radial.fillAmount = (1.0f - delta);
        darkRadial.fillAmount = delta;

        // Expansion eases toward 1 when expanded and toward 0 otherwise, scaling the box about its
        // recorded size.
        expansion = Mathf.SmoothDamp(expansion, isExpanded ? 1.0f : 0.0f, ref expansionVelocity, Time.deltaTime * 3.0f);
        expansionBox.localScale = new Vector3(expansionBoxScale.x * expansion, expansionBoxScale.y * expansion, 1.0f);


    }
}
