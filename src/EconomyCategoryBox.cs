/*
 * Holds the rect and title text of one category box.
 */
using UnityEngine;
using UnityEngine.UI;

public class EconomyCategoryBox : MonoBehaviour
{
	public RectTransform box;

	public Text title;
}
