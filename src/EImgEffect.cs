/// <summary>
/// An image effect stored as an int: Normal, Gray, HalfGray, Light.
/// </summary>
public enum EImgEffect : int
{
    Normal = 0,
    Gray = 1,
    HalfGray = 2,
    Light = 3,
}
