using System;

/// <summary>
/// Used to declare a field as translateable<br></br>
/// This is necessary for all members of a translateable
/// behaviour (monobehaviour) with the exception of unity primatives
/// and components.
/// </summary>
[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
public class TranslateableAttribute : Attribute {
    /// <summary>
    /// Optional free text attached to a field. Nothing here reads it.
    /// </summary>
    public string Description { get; set; }
}
