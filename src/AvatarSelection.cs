/*
 * Holds the chosen avatar, restores it from PlayerPrefs when the component wakes, and on each
 * change writes it back and notifies listeners through onAvatarChanged.
 */
using UnityEngine;
using UnityEngine.Events;

public class AvatarSelection : MonoSingleton<AvatarSelection> {
    public enum Avatar {
        Passpartout,
        Garvivik,
        MattShea,
        End
    }

    public class AvatarChangedEvent : UnityEvent<Avatar> { }

    public Avatar CurrentAvatar { get; private set; }

    private const string PrefsKey = "CurrentAvatar";

    public readonly UnityEvent<Avatar> onAvatarChanged = new AvatarChangedEvent();

    private void Awake() {
        // A missing key reads as 0, the first avatar; a stored number is cast to Avatar without
        // any range check.
        CurrentAvatar = (Avatar) PlayerPrefs.GetInt(PrefsKey, 0);
    }

    public void SetAvatar(Avatar avatar) {
        CurrentAvatar = avatar;

        PlayerPrefs.SetInt(PrefsKey, (int) CurrentAvatar);
        PlayerPrefs.Save();

        onAvatarChanged.Invoke(avatar);
    }

    [RuntimeInitializeOnLoadMethod]
    static void Init() {
        MonoSingleton<AvatarSelection>.Load();
    }
}
