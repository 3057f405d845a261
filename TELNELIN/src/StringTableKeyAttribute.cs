using System;

/// <summary>
/// Marks a string field that holds a key of the string table (see Localizer).
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class StringTableKeyAttribute : Attribute
{
}
