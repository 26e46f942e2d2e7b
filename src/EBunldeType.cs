/// <summary>
/// The kind of a bundle in the manifest (read as a number).
/// </summary>
public enum EBunldeType
{
    normal = 0,
    permanent = 1,
    scene = 2,
}
