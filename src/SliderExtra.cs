/*
 * Lets a click anywhere in the slider's rectangle jump the slider straight to that point. On each
 * Fire1 press, the screen point is converted into the slider's local space using a null camera, as
 * for a screen-space overlay canvas. The position along the slider's direction is then mapped
 * linearly from minValue to maxValue.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UnityEngine.UI.Slider))]
public class SliderExtra : MonoBehaviour
{
	UnityEngine.UI.Slider slider;

	void Start()
	{
		slider = GetComponent<UnityEngine.UI.Slider>();
	}

	void Update()
	{
		if(Input.GetButtonDown("Fire1"))
		{
			RectTransform rect = GetComponent<RectTransform>();

			Vector2 pos;

			// This returns false when the point cannot be mapped onto the rect's plane, and the
			// slider is left unchanged.
			if(RectTransformUtility.ScreenPointToLocalPointInRectangle(rect,Input.mousePosition,null, out pos))
            {
                if (rect.rect.Contains(pos))
				{
					Debug.Log(pos.y);
					Canvas canvas = GetComponentInParent<Canvas>();
					Debug.Log(pos.y * rect.sizeDelta.y/canvas.scaleFactor);
					// The local point is relative to the pivot; measured from the lower-left
					// corner it runs from 0 across the rect.
					pos -= rect.rect.min;
					// With height 200, a click 50 above the bottom, min 0 and max 10, BottomToTop
					// gives 50/200 = 0.25, so 2.5, while TopToBottom gives 7.5.
					switch (slider.direction)
					{
						case Slider.Direction.BottomToTop:
							slider.value = Mathf.Lerp(slider.minValue, slider.maxValue, pos.y/rect.rect.height);
							break;

						case Slider.Direction.TopToBottom:
							slider.value = Mathf.Lerp(slider.minValue, slider.maxValue, 1f - pos.y/rect.rect.height);
							break;

						case Slider.Direction.LeftToRight:
							slider.value = Mathf.Lerp(slider.minValue, slider.maxValue, pos.x/rect.rect.width);
							break;

						case Slider.Direction.RightToLeft:
							slider.value = Mathf.Lerp(slider.minValue, slider.maxValue, 1f - pos.x/rect.rect.width);
							break;
					}
				}
			}
		}
	}
}
