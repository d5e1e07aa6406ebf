/*
 * Lays out the licence text as a chain of Text boxes and keeps this RectTransform tall enough to
 * hold them all. Start nests each page's box inside the previous one, and each box sizes its own
 * height to its text. LateUpdate then walks down the chain every frame and sets this object's
 * height to the sum of the box heights plus 20.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class LotsOfText : MonoBehaviour {
	[SerializeField]
	private Font font;

	[SerializeField]
	private int fontSize;

	[SerializeField]
	private Color color;

	void Start() {
	// Splits the licence text into pages of 16 lines; each captured page comes back as an array
	// entry, with an empty entry between two pages.
	string[] pages = Regex.Split(Resources.Load<TextAsset>("eula").text, "((?:[^\n]+\n){16})");

		Transform parent = transform;


		// Each page, empty ones included, gets a box that becomes the parent of the next.
		foreach(string page in pages)
		{
			GameObject textObject = new GameObject("Box", typeof(RectTransform));
			RectTransform rt = textObject.GetComponent<RectTransform>();
			rt.SetParent(parent, false);
			rt.pivot = new Vector2(0.5f, 1);
			rt.anchorMin = Vector2.up;
			// Only the first box stretches across this object's width.
			rt.anchorMax = parent == transform ? Vector2.one : Vector2.right;

			if(parent == transform)
			{
				// The first box is 20 units narrower than this object.
				rt.sizeDelta = new Vector2(-20, 0);			
			}else
			{
				rt.sizeDelta = new Vector2(0, 0);
			}

			rt.anchoredPosition = Vector2.zero;
			Text t = textObject.AddComponent<Text>();
			t.font = font;
			t.fontSize = fontSize;
			t.text = page;
			t.color = color;
			ContentSizeFitter csf = textObject.AddComponent<ContentSizeFitter>();
			csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
			parent = rt;
		}
	}

	void LateUpdate()
	{
		float sum = 0;
		Transform parent = transform;

		// Follows only the first child at each level; pages of 300, 300 and 120 give a height of
		// 740.
		while(parent.childCount > 0)
		{
			parent = parent.GetChild(0);
			sum += parent.GetComponent<RectTransform>().rect.height;
		}		
		
		var sr = GetComponent<RectTransform>();
		sr.sizeDelta = new Vector2(sr.sizeDelta.x, sum + 20);
	}
}
