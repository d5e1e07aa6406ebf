/*
 * Keeps this object's width at the width of the first child that has a ContentSizeFitter, plus a
 * margin, and never below minSize; the height is left as it is. If no fitter is found, an error is
 * logged and child stays unset, so Update does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContentChildSizeFitter : MonoBehaviour
{
	ContentSizeFitter fitter;
	RectTransform child;

	[SerializeField] float minSize;
	[SerializeField] float margin = 35;

	RectTransform rectTransform;
	void Start()
	{
		rectTransform = GetComponent<RectTransform>();
		fitter = GetComponentInChildren<ContentSizeFitter>();
		Debug.Log("Rect transform: " + rectTransform);
		Debug.Log("Contentsizefitter: " + fitter);
		if(fitter == null)
		{
			Debug.LogError("Contentsizechildfitter: " + name + " has no contentsizefitter in children!");
			return;
		}
		child = fitter.GetComponent<RectTransform>();

		if(child == null)
		{
			enabled = false;
			return;
		}
	}

	void Update()
	{
		if(child)
			rectTransform.sizeDelta = new Vector2(Mathf.Max(minSize, child.sizeDelta.x + margin), rectTransform.sizeDelta.y);
	}

	void OnValidate()
	{
	}
}
