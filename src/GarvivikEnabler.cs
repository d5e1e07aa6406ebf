/*
 * Watches typed characters for the configured code sequence. On a full match it loads the
 * translation named by translationName and disables itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class GarvivikEnabler : MonoBehaviour
{
    [ShowInInspector] private int codeIter;
    private IEnumerator<char> codeEnum;
    [SerializeField] private string code = "sexymarcel";
    [SerializeField] private string translationName = "garvivik";

    private void Start()
    {
        codeIter = 0;
    }

    private void Update()
    {
        var s = Input.inputString;
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (!CheckEntry(c))
            {
                // On a mismatch the count resets and the same character is checked again, so it
                // can begin a new match.
                codeIter = 0;
                CheckEntry(c);
            }

            // Checked after each character, so the switch happens as soon as the last code
            // character arrives, even mid-string.
            if (codeIter >= code.Length)
            {
                SwitchToGarvivik();
                codeIter = 0;
                this.enabled = false;
                return;
            }
        }
    }

    private bool CheckEntry(char c)
    {
        if (code[codeIter] == c)
        {
            codeIter++;
            return true;
        }
        return false;
    }

    private void SwitchToGarvivik()
    {
        MonoSingleton<TranslationStore>.Instance.LoadTranslation(this.translationName);
    }
}
