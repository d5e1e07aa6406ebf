using UnityEngine;
using System;
using System.Xml.Serialization;

/// <summary>
/// This is a class that handles the serialized values from the xml files
/// </summary>
[Serializable]
[XmlTypeAttribute("translations")]
public class XmlTranslation
{
    /// <summary>
    /// Each &lt;field id="..."&gt;text&lt;/field&gt; under &lt;translations&gt; becomes one item.
    /// </summary>
    [XmlElement("field")]
    public XmlTranslationItem[] fields { get; set; }
}

[System.Serializable]
public class XmlTranslationItem
{
    [XmlAttribute("id")]
    public string id { get; set; }

    /// <summary>
    /// Element text is the translated string; an empty element may come through as null.
    /// </summary>
    [XmlText]
    public string value { get; set; }
}
