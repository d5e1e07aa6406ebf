/*
 * Shows either this object's Image or the serialized alternate image, choosing the alternate only
 * while the current language key is "garvivik". It re-checks on every language change.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


[RequireComponent(typeof(Image))]
public class TitleJazzer : MonoBehaviour
{

    private Image image;
    [SerializeField] private Image garvivikImage;

    void Awake()
    {
        image = GetComponent<Image>();
        UpdateImage();
        TranslationStore.Instance.onLanguageChanged.AddListener(UpdateImage);
    }


    void UpdateImage()
    {
        var useGarvivik = TranslationStore.Instance.currentKey.Equals("garvivik");
        // Exactly one of the two images is enabled at a time.
        image.enabled = !useGarvivik;
        garvivikImage.enabled = useGarvivik;
    }

}
