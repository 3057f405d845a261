using System;

/// <summary>
/// Marks a string field that holds the name of an asset of the given type.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class DBValueAttribute : Attribute
{
    public readonly Type assetType;
    public readonly string label;
    public readonly bool allowEmpty;

    public DBValueAttribute(Type assetType, string label = "", bool allowEmpty = false)
    {
        this.assetType = assetType;
        this.label = label;
        this.allowEmpty = allowEmpty;
    }
}
