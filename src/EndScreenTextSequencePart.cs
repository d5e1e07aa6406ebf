/*
 * One timed line of end-screen text that can be translated. Translate looks its text up under the
 * key xml + ".text", and Write emits a field element with that same id.
 */
using System;
using UnityEngine;
using System.Xml;

[Serializable]
public class EndScreenTextSequencePart : ITranslateable
{
	public const float FadeTime = .5f;

	[Translateable]
	public string text;

	[Range(1, 11)]
	public float duration;

	public void Translate(string xml)
	{
		Debug.LogWarning("TRANSLTATED title subtitle");
		text = MonoSingleton<TranslationStore>.Instance[xml + ".text"];
	}

	public void Write(string xml, XmlWriter writer)
	{
		writer.WriteWhitespace(System.Environment.NewLine + "\t");
		writer.WriteComment("End screen text");


		writer.WriteWhitespace(System.Environment.NewLine + "\t");
		writer.WriteStartElement("field");
		writer.WriteAttributeString("id", xml + ".text");
		// Angle brackets become square brackets so that the text is written without tag
		// characters.
		writer.WriteString(text.Replace('<', '[').Replace('>', ']'));
		writer.WriteEndElement();
	}
}
