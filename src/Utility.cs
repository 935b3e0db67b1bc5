/*
 * Clones a component's object or a GameObject with Object.Instantiate, puts the clone under the
 * given parent, calls ResetLocalRTS on its transform and returns the clone.
 */
using System;


public static class Utility
{
    public static TClass InstantiateAndReset<TClass>(TClass original, UnityEngine.Transform parent) where TClass : UnityEngine.Component
    {
        TClass tmpObj = UnityEngine.Object.Instantiate(original);
        var tr = tmpObj.transform;
        // Setting parent keeps the world pose, so ResetLocalRTS runs only afterwards to act on
        // local values relative to the new parent.
        tr.parent = parent;
        tr.ResetLocalRTS();
        return tmpObj;
    }

    public static UnityEngine.GameObject InstantiateAndReset(UnityEngine.GameObject original, UnityEngine.Transform parent)
    {
        UnityEngine.GameObject tmpObj = UnityEngine.Object.Instantiate(original);
        var tr = tmpObj.transform;
        tr.parent = parent;
        tr.ResetLocalRTS();
        return tmpObj;
    }
}
