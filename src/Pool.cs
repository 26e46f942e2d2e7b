/*
 * Keeps one shared pool of T for each type, with no get or release callbacks; the new() constraint
 * lets the pool construct fresh instances.
 */
using UnityEngine.Events;

/// <summary>
/// Generic Object Pool.
/// </summary>
public static class Pool<T> where T : new()
{
    public static T Get()
    {
        return _objectPool.Get();
    }

    public static void Release(T element)
    {
        _objectPool.Release(element);
    }

    private static readonly ObjectPool<T> _objectPool = new ObjectPool<T>(null, null);
}
