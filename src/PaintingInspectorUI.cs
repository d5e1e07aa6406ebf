/*
 * Drives an inspector panel for one painting held in a container. BeginSession stores the
 * painting, its container, the agent context and a completion callback, then fills the name field
 * from the painting's score. The button handlers rename, upgrade the frame, flip orientation,
 * save, export a screenshot or destroy the painting, each reading through the stored session.
 * Ending a session clears the field before invoking onFinished, so a callback that opens a new
 * session keeps it. Disabling the component lowers the panel and ends any open session.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using UI;

public class PaintingInspectorUI : MonoBehaviour
{
	/// <summary>
	/// Per-inspection state; the handlers dereference it without checks, so they need an open
	/// session.
	/// </summary>
	private class Session
	{
		public InteractablePainting painting;
		public PaintingContainer container;
		public AgentInteractionContext agentContext;
		public Action onFinished;
	}
	Session session = null;

	[SerializeField]InputField nameText;

	bool firstClickOutsideArea = false;
	/// <summary>
	/// Rects in which the pointer keeps the panel raised; Shrink returns early while the mouse is
	/// over any of them.
	/// </summary>
	[SerializeField]RectTransform[] activeAreas;

	void Start ()
	{
	}

	/// <summary>
	/// Adds an EventTrigger to every child InputField, inactive ones included. Selecting a field
	/// raises the panel to y 300.7, while deselecting it or ending an edit calls Shrink.
	/// </summary>
	void Initialize()
	{
		InputField[] fields = GetComponentsInChildren<InputField>(true);

		foreach(InputField field in fields)
		{
			field.gameObject.AddComponent<EventTrigger>();
			EventTrigger.TriggerEvent select = new EventTrigger.TriggerEvent();
			select.AddListener(( BaseEventData d ) => GetComponent<RectTransform>().anchoredPosition = Vector3.up * 300.7f);

			EventTrigger.TriggerEvent deselect = new EventTrigger.TriggerEvent();
			deselect.AddListener(( BaseEventData d ) => Shrink());
			field.GetComponent<EventTrigger>().triggers.Add( new EventTrigger.Entry() { eventID = EventTriggerType.Select, callback = select });
			field.GetComponent<EventTrigger>().triggers.Add( new EventTrigger.Entry() { eventID = EventTriggerType.Deselect, callback = deselect });
			
			field.onEndEdit.AddListener(( string s ) => Shrink());
		}
	}

	/// <summary>
	/// Lowers the panel to its resting offset of -370.7 and, if a session is still open, ends it so
	/// onFinished still runs.
	/// </summary>
	void OnDisable()
	{
		RectTransform rect = GetComponent<RectTransform>();
		rect.anchoredPosition = Vector2.up * -370.7f;
		
		if(session != null)
		{
			OnCloseButtonPressed();
		}
	}

	/// <summary>
	/// The screen-space mouse position is converted into each rect's local space before the
	/// containment test.
	/// </summary>
	void Shrink()
	{
		foreach(RectTransform trans in activeAreas)
		if(trans.rect.Contains(trans.InverseTransformPoint( Input.mousePosition)))
		{
			return;
		}

		RectTransform rect = GetComponent<RectTransform>();
		rect.anchoredPosition = Vector2.up * -370.7f;
	}

	/// <summary>
	/// Takes the painting out of the container and destroys both its source and its GameObject,
	/// then ends the session the same way OnCloseButtonPressed does.
	/// </summary>
	public void TrashPainting()
	{
		MonoSingleton<Player>.Instance.steam.SetUserAchievement(SteamIntegration.Achivement.PaintingTrashed);

		Painting paintingComponent = session.container.TakePainting();
		GameObject.Destroy(paintingComponent.source);
		GameObject.Destroy(paintingComponent.gameObject);

		Session localSession = session;
		session = null;
		localSession.onFinished();
	}

	/// <summary>
	/// OnDisable, OnOkButtonPressed and a failed BeginSession also end sessions here.
	/// </summary>
	void OnCloseButtonPressed()
	{
		Session localSession = session;
		session = null;
		localSession.onFinished();
	}

	void OnTweetButtonPressed()
	{
		
	}

	/// <summary>
	/// Writes the field text to both the painting and its score. Any exception is only logged, and
	/// the session closes either way.
	/// </summary>
	void OnOkButtonPressed()
	{
		try
		{
			PaintingScore score = session.container.GetPainting().score;

			string name = nameText.text;
	
			session.container.GetPainting().name = name;
			score.name = name;
		}
		catch(Exception e)
		{
			Debug.LogWarning(e);
		}
		
		OnCloseButtonPressed();
	}

	/// <summary>
	/// Records a 30 debit under "Upgrades"/"frame" before the container upgrades the frame.
	/// </summary>
	void OnUpgradeButtonPressed()
	{
		MonoSingleton<Player>.Instance.economy.AddTransaction(-30,"Upgrades","frame");
		session.container.UpgradePaintingFrame();
	}

	void OnSaveButtonPressed()
	{
		session.container.GetPainting().SaveToFile();
	}

	/// <summary>
	/// Hands the painting to the Steam screenshot writer, then saves a PNG under "Passpartout". The
	/// file is named by the current file time, prefixed with the name text and an underscore when
	/// that text is not empty.
	/// </summary>
	void OnSaveScreenshotButtonPressed()
	{
		MonoSingleton<Player>.Instance.steam.WriteScreenshot(session.painting.container.GetPainting().source,!session.painting.container.GetPainting().isPortrait);
		Painting painting = session.painting.container.GetPainting();

		if (painting.isPortrait)
		{
				ScreenshotManager.SaveImage(painting.source,nameText.text == string.Empty || nameText.text == null ? DateTime.Now.ToFileTime().ToString() : nameText.text + "_" +  DateTime.Now.ToFileTime().ToString(), "Passpartout", "png");
		}
		else
		{
			// A landscape painting is turned a quarter turn into a new texture of height by width
			// before saving.
			Color[] source = painting.source.GetPixels();
			Color[] output = new Color[source.Length];

			int width = painting.source.width;
			int height = painting.source.height;
			
			for(int y = 0; y < painting.source.height; y ++)
			for(int x = 0; x < painting.source.width; x ++)
			{
				// The output is height pixels wide, so source (x, y) lands at column height-1-y,
				// row x. With width 4 and height 2, source (3,0) at index 3 goes to index 1 + 3*2
				// = 7.
				output[(height - 1 - y) + x * height] = source[x + y * width];
			}

			Texture2D tex = new Texture2D(height, width);
			tex.SetPixels(output);
			tex.Apply();

			ScreenshotManager.SaveImage(tex, nameText.text == string.Empty || nameText.text == null ? DateTime.Now.ToFileTime().ToString() : nameText.text + "_" +  DateTime.Now.ToFileTime().ToString(), "Passpartout", "png");
		}
	}

	void OnNameTextChange()
	{
		
	}

	/// <summary>
	/// If reading the score name throws, the warning is logged and the session is closed at once,
	/// calling onFinished before BeginSession returns.
	/// </summary>
	public void BeginSession(AgentInteractionContext context, InteractablePainting caller, Action onFinished)
	{
		Debug.Log("Session begun!");
		session = new Session();
		session.agentContext = context;
		session.painting = caller;
		session.container = caller.container;
		session.onFinished = onFinished;

		try
		{	
			nameText.text = session.container.GetPainting().score.name;
		}
		catch(Exception e)
		{
			Debug.LogWarning(e);
			OnCloseButtonPressed();
		}
	}

	/// <summary>
	/// Flips isPortrait, then has the container re-orient the painting and the interactable rebuild
	/// its frame from it.
	/// </summary>
	void OnCanvasFlipButtonPressed()
	{
		Painting painting = session.container.GetPainting();
		painting.isPortrait = !painting.isPortrait;

		session.container.UpdatePaintingOrientation();
		session.painting.UpdateFrame(session.container.GetPainting());
	}
}
