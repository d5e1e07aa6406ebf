using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Plays a sprite sequence forward on Show and backward on Hide, and shows a separate hover image
/// only while the sprite is hidden and the pointer is over it.
/// </summary>
[RequireComponent(typeof(Image))]
public class UIAnimatedSprite : MonoBehaviour
{
    [SerializeField]
    float duration = 1f;
    [SerializeField]
    AnimationCurve playbackCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    [SerializeField]
    Sprite[] animation;
    EventTrigger eventTrigger;
    [SerializeField]
    Image hoverImage;

    Image image;
    bool visible;
    float progress;
	Coroutine currentRoutine;
    bool hovering;

    private void Start()
    {
        //Image that displays the animation
        image = GetComponent<Image>();
        // Enables the image and leaves visible false, so the first Toggle or Show plays the show
        // animation.
        visible = !(image.enabled = true);
        progress = 0;

        //If no sprites warn
        if (animation.Length == 0)
        {
            Debug.LogWarning("No sprites in animation");
        }

        //Setup EventTrigger
        eventTrigger = gameObject.AddComponent<EventTrigger>();
        EventTrigger.TriggerEvent enter = new EventTrigger.TriggerEvent();
        eventTrigger.triggers.Add(new EventTrigger.Entry()
        {
            eventID = EventTriggerType.PointerEnter,
            callback = enter
        });
        enter.AddListener(OnHover);
        EventTrigger.TriggerEvent exit = new EventTrigger.TriggerEvent();
        eventTrigger.triggers.Add(new EventTrigger.Entry()
        {
            eventID = EventTriggerType.PointerExit,
            callback = exit
        });
        exit.AddListener(OnExit);

        //Set hover image to be invisible unless hovering
        hoverImage.enabled = false;
    }

    /// <summary>
    /// Editor-only setup that reuses a child named HoverImage or creates one sized like this rect.
    /// </summary>
    private void Reset()
    {
        Transform child = transform.Find("HoverImage");
        if (child == null)
        {
            child = new GameObject("HoverImage").transform;
            child.SetParent(transform);
            child.transform.localScale = Vector3.one;
            hoverImage = child.gameObject.AddComponent<Image>();
            child.GetComponent<RectTransform>().sizeDelta = GetComponent<RectTransform>().sizeDelta;
            // The hover image must not take raycasts, or it would sit on top and steal the enter
            // and exit events.
            hoverImage.raycastTarget = false;
        }
        else
        {
            hoverImage = child.GetComponent<Image>();
        }
    }

    void OnHover(BaseEventData data)
    {
        hovering = true;
        // No hover highlight once the sprite is shown.
        if (!visible) hoverImage.enabled = true;
    }

    void OnExit(BaseEventData data)
    {
        hovering = false;
        hoverImage.enabled = false;
    }
    /// <summary>
    /// Start show animation
    /// </summary>
    public void Show()
    {
        if (!visible)
        {
            visible = true;
            // The state flag flips even when there are no sprites, so a later Hide still finds
            // visible true.
            if (animation.Length == 0)
            {
                Debug.LogError("Attempted to play animation without sprites");
                return;
            }
            // Stopping the running routine keeps two coroutines from writing sprites and progress
            // at once.
            if (currentRoutine != null) StopCoroutine(currentRoutine);
            currentRoutine = StartCoroutine(_Show());
        }
    }

    /// <summary>
    /// Start hide animation
    /// </summary>
    public void Hide()
    {
        if (visible)
        {
            visible = false;
            if (animation.Length == 0)
            {
                Debug.LogError("Attempted to play animation without sprites");
                return;
            }
            if (currentRoutine != null) StopCoroutine(currentRoutine);
            currentRoutine = StartCoroutine(_Hide());
        }
    }

    /// <summary>
    /// Toggle state of sprite
    /// </summary>
    public void Toggle()
    {
        if (visible) Hide();
        else Show();
    }

    IEnumerator _Show()
    {
        // Hover is hidden during and after showing. _Hide restores it at the end.
        hoverImage.enabled = false;
        /* 
         * If playback is interupted then it starts from
         * current progress not from beginning.
         */

        float start = Time.time - progress * duration;
        int last = -1;
        // Shifting start back by the saved progress resumes mid-way. With duration 2 and progress
        // 0.4, the loop starts 0.8 seconds in, at 0.4.
        while ((progress = (Time.time - start) / duration) < 1)
        {
            float delta = progress;
            // The curve output in 0..1 is scaled to a frame index. With 5 sprites, 0.6 * 4 = 2.4
            // truncates to frame 2.
            int current = (int)(playbackCurve.Evaluate(delta) * (animation.Length - 1));
            if (current != last) image.sprite = animation[current];
            last = current;
            yield return null;
        }
        progress = 1;
        image.sprite = animation[animation.Length - 1];

    }

    IEnumerator _Hide()
    {
        /* 
         * If playback is interupted then it starts from
         * current progress not from beginning.
         */

        // progress stays the shown fraction, falling from 1 to 0, so an interrupted hide resumes
        // a show from where it is.
        float start = Time.time - (1 - progress) * duration;
        int last = -1;
        while ((progress = 1 - (Time.time - start) / duration) > 0)
        {
            float delta = 1 - progress;
            // Evaluating at 1 - delta walks the frames in reverse.
            int current = (int)(playbackCurve.Evaluate(1 - delta) * (animation.Length - 1));
            if (current != last) image.sprite = animation[current];
            last = current;
            yield return null;
        }
        progress = 0;
        image.sprite = animation[0];
        hoverImage.enabled = hovering;
    }
}
