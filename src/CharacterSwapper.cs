/*
 * Shows the model that matches the chosen avatar by switching renderers on and off, hides the
 * others, follows later changes while enabled, and loads a translation set for two of the avatars.
 */
using UnityEngine;

public class CharacterSwapper : MonoBehaviour {
    [SerializeField] GameObject[] models;
    [ShowInInspector] AvatarSelection.Avatar activeAvatar;
    
    void Start() {
        for (AvatarSelection.Avatar a = AvatarSelection.Avatar.Passpartout; a < AvatarSelection.Avatar.End; a++) {
            // Passpartout's model is left as it is because activeAvatar defaults to Passpartout;
            // UpdateModel then hides it if another avatar is chosen.
            if (a == AvatarSelection.Avatar.Passpartout) continue;
            SetRenderersEnabled(models[(int)a], false);
        }

        UpdateModel(MonoSingleton<AvatarSelection>.Instance.CurrentAvatar);
    }

    private void OnEnable() {
        MonoSingleton<AvatarSelection>.Instance.onAvatarChanged.AddListener(UpdateModel);
    }

    private void OnDisable() {
        MonoSingleton<AvatarSelection>.Instance.onAvatarChanged.RemoveListener(UpdateModel);
    }

    void UpdateModel(AvatarSelection.Avatar newModel) {
        // Skipping an unchanged avatar keeps a repeated event from loading the translation again.
        if (newModel == activeAvatar) return;

        // models is indexed by enum value, so it needs one entry per avatar, in enum order.
        SetRenderersEnabled(models[(int) activeAvatar], false);
        SetRenderersEnabled(models[(int) newModel], true);

        activeAvatar = newModel;

        if (newModel == AvatarSelection.Avatar.Garvivik) {
            MonoSingleton<TranslationStore>.Instance.LoadTranslation("garvivik");
        }
        if (newModel == AvatarSelection.Avatar.MattShea) {
            MonoSingleton<TranslationStore>.Instance.LoadTranslation("matt");
        }
    }

    void SetRenderersEnabled(GameObject o, bool enabled) {
        foreach (Renderer r in o.GetComponentsInChildren<Renderer>(true)) {
            r.enabled = enabled;
        }
    }
}
