/// <summary>
/// How a conditional compares its value with its requirement.
/// </summary>
public enum Comparison
{
    Equal,
    Less,
    Greater
}
