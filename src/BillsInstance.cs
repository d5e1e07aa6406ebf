/*
 * A timed popup shows a bill, with a header, the balance, the money left and an icon picked by
 * severity. Create instantiates the prefab and fills it through Setup. PlaySequence then scales
 * the bubble in and out along popupCurve for the duration. If Cancel is called first, the bubble
 * shrinks away in InterruptFadeout; otherwise it sends OnBubbleLifeTimeEnd upward straight away.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BillsInstance : NotificationInstance
{
  public enum NotificationType
  {
    Info,
    Warning,
    Critical
  }

  [SerializeField]
  private Image notificationTypeImage;
  [SerializeField]
  private Image contentContextImage;
  [SerializeField]
  private Text header;
  [SerializeField]
  private Text balanceText;
  [SerializeField]
  private Text moneyLeftText;

  private bool canceled;

  private void Setup(string header, string balance, string moneyLeft, NotificationType type, Sprite context, float duration, bool cancelable)
  {
    this.header.text = header;
    balanceText.text = balance;
    moneyLeftText.text = moneyLeft;

    this.duration = duration;

    // Each severity loads its icon from Resources by a fixed path.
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
  }

  public static BillsInstance Create(
    BillsInstance notificationPrefab, string header, string balance, string moneyLeft, float duration, NotificationType typeImage, Sprite contextImage, bool cancelable)
  {
    var spawnedNotification = Instantiate(notificationPrefab);
    spawnedNotification.Setup(header, balance, moneyLeft, typeImage, contextImage, duration, cancelable);

    return spawnedNotification;
  }

  public override IEnumerator PlaySequence(Transform followPoint)
  {
    canceled = false; // Look, I don't want to write 'should never happen' but that should in theory never happen..

    var startTime = Time.time;
    // Stops early only when Cancel has set canceled; otherwise it runs for the full duration.
    while (!canceled && Time.time - startTime < duration)
    {
      //0 -> .5 -> 1.5 -> 2
      var delta = popupCurve.Evaluate(Mathf.Clamp01((Time.time - startTime) / popupTime) * (1-Mathf.Clamp01((Time.time-startTime-duration+popupTime) / popupTime)));

      popupBubble.localScale = new Vector3(delta, delta, 1);

      // Same progress measure as the bid popup: it reaches 1 at duration - 2 * popupTime.
      TickNotificationPosition((Time.time - startTime) / (duration - popupTime*2));

      yield return null;
    }

    if (canceled)
    {
      StartCoroutine(InterruptFadeout());
      // The fade-out coroutine sends OnBubbleLifeTimeEnd itself, so this path must not send it
      // again.
      yield break;
    }

    SendMessageUpwards("OnBubbleLifeTimeEnd", this);
  }

  //NOTE: Copy/paste from BidInstance
  public override void Cancel()
  {
    canceled = true;
  }

  private IEnumerator InterruptFadeout()
  {
    var startTime = Time.time;
    float delta;
    while((delta = (Time.time-startTime) / popupTime) < 1)
    {
      var dt = popupCurve.Evaluate(1 - delta);
      popupBubble.localScale = new Vector3(dt, dt, 1);

      // Eases y toward feedDisplayTargetX at a rate of (distance * 0.03 + 5) * deltaTime while the
      // scale shrinks.
      popupBubble.anchoredPosition = new Vector2(popupBubble.anchoredPosition.x, Mathf.Lerp(popupBubble.anchoredPosition.y, feedDisplayTargetX, (Mathf.Abs(feedDisplayTargetX - popupBubble.anchoredPosition.y) * 0.03f + 5f) * Time.deltaTime));
      yield return null;
    }

    SendMessageUpwards("OnBubbleLifeTimeEnd", this);
  }
}
