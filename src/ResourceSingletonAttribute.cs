using System;

/// <summary>
/// Marks a MonoSingleton that is instantiated from a Resources prefab. Without a Path the prefab is
/// looked up at "Singleton/" plus the type name.
/// </summary>
[AttributeUsage (AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class ResourceSingletonAttribute : Attribute
{
    public string Path { get; set; }
}
