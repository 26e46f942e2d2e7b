/// <summary>
/// An object that lets go of what it holds when asked.
/// </summary>
public interface IDestroy
{
    void Destroy(bool onlySelf = false);
}
