using System.Xml;

/// <summary>
/// An item that translates itself: Translate reads its texts from the keys under the given xml key,
/// Write writes those same keys as field elements of a translation file.
/// </summary>
public interface ITranslateable
{
    void Translate(string xml);
    void Write(string xml, XmlWriter writer);
}
