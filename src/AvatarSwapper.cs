/*
 * A button that cycles the chosen avatar each time it is clicked.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AvatarSwapper : Button {
    protected override void Start() {
        base.Start();
        onClick.AddListener(Swap);
    }

    private void Swap() {
        // MattShea + 1 equals End, which is not an avatar, so the choice wraps back to 0.
        MonoSingleton<AvatarSelection>.Instance.SetAvatar((AvatarSelection.Avatar)
            (MonoSingleton<AvatarSelection>.Instance.CurrentAvatar + 1 < AvatarSelection.Avatar.End ?
                MonoSingleton<AvatarSelection>.Instance.CurrentAvatar + 1 : 0)
        );
    }
}
