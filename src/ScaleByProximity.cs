/*
 * Each frame, scales this element in X and Y by a curve of the mouse's distance from it, with Z
 * scale fixed at 1.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class ScaleByProximity : MonoBehaviour
{
	[SerializeField]AnimationCurve scaleCurve;
	RectTransform rectTransform;
	[SerializeField]float scaleFromPixelDist = 10f;

	void Start()
	{
		rectTransform = GetComponent<RectTransform>();
	}

	void Update()
	{
		// The pixel distance is divided by scaleFromPixelDist; with the default 10, a pointer 50
		// pixels away evaluates the curve at 5.
		float value = Vector3.Distance(Input.mousePosition,rectTransform.position) / scaleFromPixelDist;

		rectTransform.localScale = new Vector3(1,1,0) * scaleCurve.Evaluate(value) + Vector3.forward;
	}
}
