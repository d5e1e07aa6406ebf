/*
 * An InputField that resizes its parent and grandparent vertically to fit its text. Start measures
 * the fixed gap between the grandparent and parent heights, then UpdateBounds runs on every value
 * change. UpdateBounds measures the preferred text height at the text's width and clamps it to
 * 80..800. It sets the parent to twice that height plus 10, and the grandparent to the parent plus
 * the gap.
 */
using UnityEngine;
using UnityEngine.UI;

public class SuperInputField : InputField
{
	float parentPadding;
	TextGenerator gen;

	protected override void Start()
	{
		base.Start();
		// The constructor argument is the generator's initial character capacity.
		gen = new TextGenerator(characterLimit);
		parentPadding = transform.parent.parent.GetComponent<RectTransform>().rect.height - transform.parent.GetComponent<RectTransform>().rect.height;
		onValueChanged.AddListener(UpdateBounds);
		UpdateBounds(m_Text);
	}

	void UpdateBounds(string text)
	{
		// A 10000 height lets the text wrap with no practical vertical limit while its preferred
		// height is measured.
		TextGenerationSettings settings = textComponent.GetGenerationSettings(new Vector2(textComponent.rectTransform.rect.width,10000f));

		RectTransform rectT = transform.parent.GetComponent<RectTransform>();
		// A preferred height of 30 clamps to 80, giving a parent height of 170; a height of 1000
		// clamps to 800, giving 1610.
		float newHeight = Mathf.Clamp(gen.GetPreferredHeight(m_Text, settings), 80, 800);

		rectT.sizeDelta = new Vector2(rectT.sizeDelta.x, newHeight * 2 + 10);

		RectTransform parentT = rectT.parent.GetComponent<RectTransform>();
		parentT.sizeDelta = new Vector2(parentT.sizeDelta.x, rectT.sizeDelta.y + parentPadding);

		Debug.Log((newHeight) + " <<<");
	}
}
