/*
 * Holds the parts of one budget row; totalHeight adds the name box height, the icon height and
 * padHeight, for example 30 + 20 + 5 = 55.
 */
using UnityEngine;
using UnityEngine.UI;

public class EconomyBudgetEntry : MonoBehaviour
{
	public float totalHeight
	{
		get
		{
			return this.itemNameBoxRect.sizeDelta.y + this.currencyIconRect.sizeDelta.y + this.padHeight;
		}
	}

	public RectTransform itemNameBoxRect;

	public Text itemNameBoxText;

	public RectTransform itemValueBoxRect;

	public Text itemValueText;

	public RectTransform currencyIconRect;

	[SerializeField]
	private float padHeight = 5f;
}
