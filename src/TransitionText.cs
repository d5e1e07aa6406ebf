/*
 * A serializable act transition holding a title and subtitle. Translate reads both strings from
 * TranslationStore under the given id prefix. Write emits them as XML field elements with matching
 * ids, under a comment naming the act, with angle brackets turned into square brackets.
 */
using System;
using UnityEngine;

[Serializable]
public class TransitionText : ITranslateable
{
    public string actName;
    [Translateable(Description = "A title for a transition text")]
    public string title;
    [Translateable(Description = "A subtitle for a transition text")]
    public string subTitle;

    #region Translateable implementation
    public void Translate(string xml)
    {
        title = TranslationStore.Instance[xml + ".title"];
        subTitle = TranslationStore.Instance[xml + ".subTitle"];
    }

    public void Write(string xml, System.Xml.XmlWriter writer)
    {
        writer.WriteWhitespace(Environment.NewLine + "\t");
        writer.WriteComment("Transition text for " + actName);
        writer.WriteWhitespace(Environment.NewLine + "\t");
        writer.WriteStartElement("field");
        writer.WriteAttributeString("id", xml + ".title");
        writer.WriteString(title.Replace('<', '[').Replace('>', ']'));
        writer.WriteEndElement();
        writer.WriteWhitespace(Environment.NewLine + "\t");
        writer.WriteStartElement("field");
        writer.WriteAttributeString("id", xml + ".subTitle");
        writer.WriteString(subTitle.Replace('<', '[').Replace('>', ']'));
        writer.WriteEndElement();
    }
    #endregion

}
