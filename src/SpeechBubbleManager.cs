/*
 * Creates and lays out a feed of notifications: speech bubbles, information notices, bids and
 * bills. Each Create method clones a hidden template, activates it, parents it under this
 * transform and adds it to the front of instances, so the newest comes first. Every frame, Update
 * stacks the instances by writing each one's feedDisplayTargetX, using heights under
 * verticalTransform in portrait and widths under this transform otherwise. Instances report their
 * end by sending OnBubbleLifeTimeEnd upwards, which removes and destroys them.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class SpeechBubbleManager : MonoBehaviour
{
	[SerializeField]SpeechBubbleInstance speechBubblePrefab;
	[SerializeField]InformationInstance notificationPrefab;
	[SerializeField]BidInstance bidPrefab;
	[SerializeField]BillsInstance billsPrefab;
	[SerializeField]RectTransform verticalTransform;

	[SerializeField]float feedBubbleSpacing = 10f;
	public float currentHeight = 0;

	[Translateable]public string transactionTitle = "Transaction";
	[Translateable]public string transactionText = "{0} has sold for:\n{1}€";

	/// <summary>
	/// Ordered newest first; this order drives the layout in Update and the cancellation order in
	/// CancelAll.
	/// </summary>
	LinkedList<NotificationInstance> instances = new LinkedList<NotificationInstance>();

	public bool inWorld = true;

	void Start()
	{
		// The templates are hidden, and each clone is activated explicitly after Instantiate
		// because it copies the inactive state.
		speechBubblePrefab.gameObject.SetActive(false);
		notificationPrefab.gameObject.SetActive(false);
		bidPrefab.gameObject.SetActive(false);
		billsPrefab.gameObject.SetActive(false);
	}

	void Update()
	{
		// In portrait, every instance is reparented under verticalTransform every frame, keeping
		// its local layout values.
		if(MonoSingleton<OrientationTracker>.Instance.IsPortraitProper)
		{
			foreach(NotificationInstance instance in instances)
			{
				instance.transform.SetParent(verticalTransform,false);
			}
			
			int idx = 0;
			float pos = 0;
			// pos accumulates each size plus spacing, and every free instance gets -pos as its
			// target. A held instance keeps its target and restarts the count just past itself.
			// With heights 100 and 100 and spacing 10, the targets are 0 and -110; if the first is
			// held at -40, pos becomes 150 and the second gets -150.
			foreach(NotificationInstance instance in instances)
			{
				if(instance.IsBeingHeld)
				{
					pos = -instance.feedDisplayTargetX + instance.height + feedBubbleSpacing;
				}
				else
				{
					instance.feedDisplayTargetX = -pos;
					pos += instance.height + feedBubbleSpacing;
				}

				idx ++;
			}
		}
		else
		{
			// Moves every child of verticalTransform, not only instances, back under this
			// transform.
			while(verticalTransform.childCount > 0)
			{
				verticalTransform.GetChild(0).SetParent(transform,false);
			}
		
			int idx = 0;
			float pos = 0;
			foreach(NotificationInstance instance in instances)
			{
				if(instance.IsBeingHeld)
				{
					pos = -instance.feedDisplayTargetX + instance.width + feedBubbleSpacing;
				}
				else
				{
					instance.feedDisplayTargetX = -pos;
					pos += instance.width + feedBubbleSpacing;
				}

				idx ++;
			}
		}
	}

	/// <summary>
	/// Speech bubbles are built directly rather than through a Create helper, and they keep the
	/// requested duration unchanged.
	/// </summary>
	public SpeechBubbleInstance CreateTimedBubble(string author, string text, float duration, Sprite authorImage)
	{
		SpeechBubbleInstance instance = Instantiate(speechBubblePrefab);
		instance.gameObject.SetActive(true);

		RectTransform trans = instance.GetComponent<RectTransform>();
		trans.SetParent(transform,false);

		instance.SetText(author, text, authorImage);
		instance.duration = duration;

		instances.AddFirst(instance);
		return instance;
	}

	public NotificationInstance CreateTimedNotification(string header, string content, float duration, InformationInstance.NotificationType typeImage, Sprite contextImage, bool isPortrait = true)
	{
		// Timed notifications live three times the requested duration; CreateTimedBills doubles
		// its duration, and the other methods pass theirs through.
		InformationInstance instance = InformationInstance.Create(notificationPrefab, header, content, duration * 3f, typeImage, contextImage, isPortrait, false);
		instance.gameObject.SetActive(true);
		instance.GetComponent<RectTransform>().SetParent(transform,false);
		instances.AddFirst(instance);

		return instance;
	}

	public NotificationInstance CreateTutorialNotification(string header, string content, InformationInstance.NotificationType typeImage, Sprite contextImage)
	{
		// Tutorial notifications take no duration.
		InformationInstance instance = InformationInstance.CreateIndefinite(notificationPrefab, header, content, typeImage, contextImage);
		instance.gameObject.SetActive(true);
		instance.GetComponent<RectTransform>().SetParent(transform,false);
		instances.AddFirst(instance);

		return instance;
	}

	public NotificationInstance CreateActionableCancelableTimedNotification(string header, string content, float time, InformationInstance.NotificationType typeImage, Sprite contextImage,UnityEngine.Events.UnityAction onCancel)
	{
		InformationInstance instance = InformationInstance.CreateCancelable(notificationPrefab, header, content, time, typeImage, contextImage, true, onCancel);
		instance.gameObject.SetActive(true);
		instance.GetComponent<RectTransform>().SetParent(transform,false);
		instances.AddFirst(instance);

		return instance;
	}

	public NotificationInstance CreateIndefiniteNotification(string header, string content, InformationInstance.NotificationType typeImage, Sprite contextImage, UnityEngine.Events.UnityAction onCancel)
	{
		InformationInstance instance = InformationInstance.CreateIndefinite(notificationPrefab, header, content, typeImage, contextImage, true, onCancel);
		instance.gameObject.SetActive(true);
		instance.GetComponent<RectTransform>().SetParent(transform,false);
		instances.AddFirst(instance);

		return instance;
	}

	public NotificationInstance CreateCancelableTimedNotification(string header, string content, float duration, InformationInstance.NotificationType typeImage, Sprite contextImage)
	{
		InformationInstance instance = InformationInstance.Create(notificationPrefab, header, content, duration, typeImage, contextImage, true, true);
		instance.gameObject.SetActive(true);
		instance.GetComponent<RectTransform>().SetParent(transform,false);
		instances.AddFirst(instance);

		return instance;
	}

	public BidInstance CreateTimedBid(string header, string content, Sprite portrait, Texture painting, bool isPortrait, float duration, int bid, BidInstance.OnFinish onFinish)
	{
		BidInstance instance = BidInstance.Create(bidPrefab, header, content, portrait, painting, isPortrait, duration, bid,onFinish);
		instance.gameObject.SetActive(true);
		instance.GetComponent<RectTransform>().SetParent(transform,false);
		instances.AddFirst(instance);

		// Only bids get autoExpand, and it is set after the bid is already listed.
		instance.autoExpand = true;

		return instance;
	}

	public BillsInstance CreateTimedBills(string header, string balance, string moneyLeft, float duration, BillsInstance.NotificationType typeImage, Sprite contextImage)
	{
		BillsInstance instance = BillsInstance.Create(billsPrefab, header, balance, moneyLeft, duration * 2, typeImage, contextImage, false);
		instance.gameObject.SetActive(true);
		instance.GetComponent<RectTransform>().SetParent(transform,false);
		instances.AddFirst(instance);

		return instance;
	}

	/// <summary>
	/// For timed instances, Cancel only moves them into their closing animation. They leave the
	/// list later through OnBubbleLifeTimeEnd, so the list is not changed during this loop.
	/// </summary>
	public void CancelAll()
	{
		foreach(NotificationInstance instance in instances)
		{
			instance.Cancel();
		}
	}

	/// <summary>
	/// Receives the SendMessageUpwards call from an instance. LinkedList.Remove returns false and
	/// changes nothing when the bubble is not in the list.
	/// </summary>
	void OnBubbleLifeTimeEnd(NotificationInstance bubble)
	{
		instances.Remove(bubble);
		Destroy(bubble.gameObject);
	}
}
