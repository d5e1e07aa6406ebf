using UnityEngine;

public class TranslateableBehaviour : TranslateableObject
{
    /// <summary>
    /// An empty string is returned as the default value.
    /// </summary>
    public override string GetDefaultValue()
    {
        return "";
    }

    /// <summary>
    /// Translating does nothing for this type.
    /// </summary>
    public override void Translate()
    {
        
    }
}

/// <summary>
/// Indicates that the derived class should be parsed as a translateable object
/// </summary>
public abstract class TranslateableComponent : TranslateableObject {
    /// <summary>
    /// Shown in the inspector as a box 1 to 6 lines tall.
    /// </summary>
    [TextArea(1, 6)]
    public string description;
}

/// <summary>
/// Runs in edit mode as well as play mode.
/// </summary>
[ExecuteInEditMode]
public abstract class TranslateableObject : MonoBehaviour
{

    /// <summary>
    /// The name of the xml field to read from.
    /// </summary>
    [ReadOnly]
    public string xmlName;
    /// <summary>
    /// Subclasses apply their translated text here.
    /// </summary>
    public abstract void Translate();
    public abstract string GetDefaultValue();

}
