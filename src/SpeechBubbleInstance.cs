  /*
   * A timed notification showing an author, a message and a painting, optionally with a second
   * bubble placed in the world. PlaySequence runs as a coroutine for duration seconds. It scales
   * both bubbles by a pop-in/pop-out curve, toggles the world bubble when inWorld changes, and
   * advances the base notification position. When time runs out it sends OnBubbleLifeTimeEnd up
   * the hierarchy for the owner to remove it. Cancel skips ahead to the closing pop.
   */
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;
  using UnityEngine.UI;
  public class SpeechBubbleInstance : NotificationInstance
    {
      [SerializeField]
      private RectTransform worldBubble;
      [SerializeField]
      private Text[] authorFields;
      [SerializeField]
      private Text[] contentBoxes;
      [SerializeField]
      private RawImage paintingImage;
      [SerializeField]
      private RawImage landscapeImage;
      [SerializeField]
      private RawImage circlePaintingImage;
      [SerializeField]
      private Image authorImage;
      [HideInInspector]
      public bool inWorld;
      private bool inWorldLast;
      private float startTime;
      public bool shouldShowWorldBubble
      {
          get
          {
              return this.inWorld;
          }
      }
      protected override void Start()
      {
          base.Start();
          // Starting inWorldLast opposite to inWorld forces the first PlaySequence frame to apply
          // the world bubble's active state.
          this.inWorldLast = !this.inWorld;
      }
      private void Update()
      {
      }
      /// <summary>
      /// Every field in each array gets the same author or text; the parameter shadows the
      /// authorImage field, so the field is reached through this.
      /// </summary>
      public void SetText(string author, string text, Sprite authorImage)
      {
          foreach (Text authorField in this.authorFields)
          {
              authorField.text = author;
          }
          foreach (Text contentBox in this.contentBoxes)
          {
              contentBox.text = text;
          }
          this.authorImage.sprite = authorImage;
      }
      /// <summary>
      /// The circular image always gets the texture and is turned 90 degrees about Z for landscape.
      /// The portrait or landscape frame is shown, and the other one's parent is hidden.
      /// </summary>
      public void SetPainting(Texture texture, bool isPortrait = true)
      {
          this.circlePaintingImage.texture = texture;
          if (isPortrait)
          {
              this.paintingImage.texture = texture;
              this.paintingImage.transform.parent.gameObject.SetActive(true);
              this.landscapeImage.transform.parent.gameObject.SetActive(false);
              this.circlePaintingImage.transform.rotation = Quaternion.identity;
          }
          else
          {
              this.landscapeImage.texture = texture;
              this.landscapeImage.transform.parent.gameObject.SetActive(true);
              this.paintingImage.transform.parent.gameObject.SetActive(false);
              this.circlePaintingImage.transform.rotation = Quaternion.Euler(0, 0, 90);
          }
      }
      public override IEnumerator PlaySequence(Transform followPoint)
      {
          this.startTime = Time.time;
          while (Time.time - this.startTime < this.duration)
          {
              // The first factor rises from 0 to 1 over the first popupTime seconds and the second
              // falls from 1 to 0 over the last popupTime seconds. With duration 5 and popupTime
              // 0.5, the curve input is 0.5 at 0.25 s, 1 at 2 s and 0.5 at 4.75 s.
              float delta = this.popupCurve.Evaluate(Mathf.Clamp01((Time.time - this.startTime) / this.popupTime) * (1 - Mathf.Clamp01((Time.time - this.startTime - this.duration + this.popupTime) / this.popupTime)));
              if (this.inWorldLast != this.inWorld)
              {
                  this.worldBubble.gameObject.SetActive(this.inWorld);
                  this.inWorldLast = this.inWorld;
              }
              this.worldBubble.localScale = new Vector3(delta, delta, 1);
              this.popupBubble.localScale = new Vector3(delta, delta, 1);
              // Progress is elapsed time over duration minus two popupTimes; with 5 and 0.5 it
              // reaches 1 at 4 s and exceeds 1 during the closing pop.
              base.TickNotificationPosition((Time.time - this.startTime) / (this.duration - this.popupTime * 2));
              if (this.shouldShowWorldBubble)
              {
              }
              yield return null;
          }
          // Sent once, after the loop; if the coroutine is stopped early it is not sent.
          base.SendMessageUpwards("OnBubbleLifeTimeEnd", this);
      }
      public override void Cancel()
      {
          // Moves startTime back so that at least duration - popupTime has elapsed, which jumps
          // into the closing pop. Min keeps an already closing bubble from restarting. With
          // duration 5 and popupTime 0.5, started at 10 and cancelled at 11, startTime becomes
          // 6.5, leaving half a second.
          this.startTime = Mathf.Min(this.startTime, Time.time - this.duration + this.popupTime);
      }
  }
