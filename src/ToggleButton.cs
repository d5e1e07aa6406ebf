/*
 * Makes a Button act as an on/off switch that swaps targetGraphic between onSprite and offSprite.
 * Each click flips state. With SpriteSwap transitions, the pressed sprite is set to the opposite
 * state's sprite, so pressing previews the new look. ExecuteInEditMode and the check in Update
 * keep the graphic matching the serialized state while editing.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
[ExecuteInEditMode]
public class ToggleButton : MonoBehaviour
{
	[SerializeField]Image targetGraphic;
	[SerializeField]Sprite onSprite;
	[SerializeField]Sprite offSprite;
	[SerializeField]bool state;
	/// <summary>
	/// Start fills this in and StateChange reads it, so StateChange needs Start to have run first.
	/// </summary>
	[SerializeField][HideInInspector]Button button;

	void Start ()
	{
		button = GetComponent<Button>();
		button.onClick.AddListener(OnClick);
		// Only the pressed sprite changes; the highlighted and disabled sprites are copied over
		// unchanged.
		if(button.transition == Selectable.Transition.SpriteSwap) button.spriteState = new SpriteState() { highlightedSprite = button.spriteState.highlightedSprite, pressedSprite = state ? offSprite : onSprite, disabledSprite = button.spriteState.disabledSprite };
	}
	
	void Update ()
	{
		if(Application.isEditor && !Application.isPlaying)
		{
			StateChange(state);
		}
	}

	void OnClick()
	{
		StateChange(!state);
	}

	void StateChange(bool newState)
	{
		state = newState;
		targetGraphic.sprite = state ? onSprite : offSprite;
		if(button.transition == Selectable.Transition.SpriteSwap) button.spriteState = new SpriteState() { highlightedSprite = button.spriteState.highlightedSprite, pressedSprite = state ? offSprite : onSprite, disabledSprite = button.spriteState.disabledSprite };
	}
}
