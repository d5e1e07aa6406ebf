/*
 * Reads its default value from the attached Text and, on Translate, replaces that text with the
 * store entry under xmlName.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TranslateableUIText : TranslateableComponent
{
    public override string GetDefaultValue()
    {
        return GetComponent<Text>().text;
    }

    public override void Translate()
    {
        var text = GetComponent<Text>();
        for (var root = transform; root.parent != null; root = root.parent)
        {
        }

        text.text = TranslationStore.Instance[this.xmlName];
    }
}
