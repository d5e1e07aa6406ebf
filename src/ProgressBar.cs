/*
 * Resizes the first child's RectTransform to a fraction of this object's size along one axis, for
 * use as a progress bar.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class ProgressBar : MonoBehaviour
{
	RectTransform inner;
	RectTransform outer;

	[SerializeField]bool horizontal = true;
	float _delta;

	// Use this for initialization
	void Start ()
	{
		inner = transform.GetChild(0).GetComponent<RectTransform>();
		outer = GetComponent<RectTransform>();
		delta = _delta;
	}
	
	/// <summary>
	/// Scales the outer size on the chosen axis by value and keeps the other axis; outer 200x20 at
	/// 0.25 horizontal gives an inner 50x20. A value set before Start is stored and applied there.
	/// </summary>
	public float delta
	{
		get { return _delta; }
		set {
			_delta = value;
			if(outer != null && inner != null)
			{
				Vector2 sizeD = outer.sizeDelta;
				if(horizontal)
					sizeD.x *= value;
				else
					sizeD.y *= value;
					
				inner.sizeDelta = sizeD;
			}
		}
	}
}
