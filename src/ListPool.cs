/*
 * Keeps one shared pool of List<T> for each element type. Clear is given to the pool as its
 * release callback, so lists come back empty.
 */
using System.Collections.Generic;
using UnityEngine.Events;
public static class ListPool<T>
{
    private static void Clear(List<T> l)
    {
        l.Clear();
    }

    public static List<T> Get()
    {
        return _listPool.Get();
    }

    public static void Release(List<T> toRelease)
    {
        _listPool.Release(toRelease);
    }

    private static readonly ObjectPool<List<T>> _listPool = new ObjectPool<List<T>>(null, Clear);
}
