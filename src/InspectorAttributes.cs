using System;

/// <summary>
/// Shows a member in the inspector even when it is not serialized. It only marks the member.
/// </summary>
[AttributeUsage (AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class ShowInInspectorAttribute : Attribute
{

}

/// <summary>
/// Shows a field in the inspector without letting it be edited. It only marks the field.
/// </summary>
[AttributeUsage (AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class ReadOnlyAttribute : Attribute
{

}
