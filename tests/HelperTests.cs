/*
 * Registers two destroy callbacks on an ObjectHelper, removes one and checks that Get gives the
 * same helper; after Destroy nothing runs at once, and two frames later the kept callback has run
 * exactly once with the destroyed object while the removed one never has.
 */
using UnityEngine;
using Xunit;

public class HelperTests : Scene
{
    [Fact]
    public void ObjectHelperCallsARegisteredCallbackOnceWhenTheObjectIsDestroyed()
    {
        GameObject go = new GameObject("panel");
        GameObject seen = null;
        int calls = 0, removedCalls = 0;
        System.Action<GameObject> removed = _ => removedCalls++;
        ObjectHelper helper = ObjectHelper.Get(go);
        helper.RegisterCallback(g => { seen = g; calls++; });
        helper.RegisterCallback(removed);
        helper.RemoveCallback(removed);
        Assert.Same(helper, ObjectHelper.Get(go));

        Object.Destroy(go);
        Assert.Equal(0, calls);
        Frames(1);
        Frames(1);

        Assert.Equal(1, calls);
        Assert.Same(go, seen);
        Assert.Equal(0, removedCalls);
    }
}
