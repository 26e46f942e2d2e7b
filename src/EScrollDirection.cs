/// <summary>
/// A scroll direction, numbered 0 for Horizontal and 1 for Vertical.
/// </summary>
public enum EScrollDirection
{
    Horizontal = 0,
    Vertical = 1,
}
