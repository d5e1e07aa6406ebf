/*
 * Replaces the Image's sprite with the entry of sprites indexed by the current avatar, re-applying
 * it on each language change and each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReplaceIfGarvivik : MonoBehaviour
{
    private Sprite src;

    [SerializeField] private Sprite[] sprites;

    private Image img;

    void Awake()
    {
        src = (img = GetComponent<Image>()).sprite;
        TranslationStore.Instance.onLanguageChanged.AddListener(UpdateSwap);
    }

    private void OnEnable()
    {
        // src holds the sprite the Image had at Awake; if that was null, enabling does not swap.
        if (src != null)
        {
            UpdateSwap();
        }
    }
    

    private void UpdateSwap()
    {
        var i = (int) AvatarSelection.Instance.CurrentAvatar;
        // An avatar index outside the array leaves the sprite unchanged and logs an error.
        if (i >= 0 && i < sprites.Length)
        {
            img.sprite = sprites[i];
        }
        else
        {
            Debug.LogError($"Index in avatar selection: {i} is out of range");
        }
    }

}
