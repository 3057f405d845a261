/// <summary>
/// An axis choice with two values: horizontal or vertical.
/// </summary>
public enum Direction
{
    Horizontal,
    Vertical,
}
