/*
 * Replaces a RectTransform's layout with an alternative stored on a sibling object when the screen
 * is wide. In the editor, Reset and OnValidate find or create a sibling named after this object
 * plus "_WideValues" and copy the current layout into it as a starting point. At Awake, the stored
 * layout is copied back onto this object if the aspect ratio exceeds 1.5.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class ReTransformIfWide : MonoBehaviour
{
	[SerializeField][ReadOnly]RectTransform targetValues;

	void Awake()
	{
		Debug.Log(Screen.width / (float)Screen.height * 10);
		// The aspect ratio times 10 is compared with 15: 1920x1080 gives 17.8 and switches, while
		// 1024x768 gives 13.3 and keeps the normal layout.
		if(Screen.width / (float)Screen.height * 10 > 15)
		{
			Debug.Log("WIDE");
			RectTransform rectT = GetComponent<RectTransform>();
			rectT.pivot = targetValues.pivot;
			rectT.anchorMin = targetValues.anchorMin;
			rectT.anchorMax = targetValues.anchorMax;
			rectT.anchoredPosition = targetValues.anchoredPosition;
			rectT.sizeDelta = targetValues.sizeDelta;
			rectT.localScale = targetValues.localScale;
			rectT.localRotation = targetValues.localRotation;
		}
	}

	void Reset()
	{
		// An existing sibling is reused but overwritten with this layout; otherwise a new one is
		// spawned. Both paths need a parent transform.
		Transform wideTarget = transform.parent.Find(name + "_WideValues");
		if(wideTarget != null && (targetValues = wideTarget.GetComponent<RectTransform>()) != null)
		{
			ApplyTransform();
		}
		else
		{
			SpawnSample();
		}
	}

	void OnValidate()
	{
		// Recreates the sibling whenever the reference is missing, for example after it was
		// deleted.
		if(!targetValues)
		{
			SpawnSample();
		}
	}	

	void SpawnSample()
	{
		targetValues = new GameObject(name + "_WideValues", typeof(RectTransform)).GetComponent<RectTransform>();
		targetValues.SetParent(transform.parent,false);
		ApplyTransform();
	}

	/// <summary>
	/// Copies from this object into targetValues, the reverse direction of Awake.
	/// </summary>
	void ApplyTransform()
	{
		RectTransform rectT = GetComponent<RectTransform>();
		targetValues.pivot = rectT.pivot;
		targetValues.anchorMin = rectT.anchorMin;
		targetValues.anchorMax = rectT.anchorMax;
		targetValues.anchoredPosition = rectT.anchoredPosition;
		targetValues.sizeDelta = rectT.sizeDelta;
		targetValues.localScale = rectT.localScale;
		targetValues.localRotation = rectT.localRotation;
	}
}
