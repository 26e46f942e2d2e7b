using System;

/// <summary>
/// Names the property that a serialized field stands behind.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class SetAttribute : Attribute
{
    public readonly string name;

    public SetAttribute(string name)
    {
        this.name = name;
    }
}
