using UnityEngine;

public static class Utility
{
    public static void ClearChildTransform(this Transform parent)
    {
        var count = parent.childCount;

        // Counts down from the last child because DestroyImmediate removes each child at once,
        // which shifts the indices of the children after it.
        for (int i = count - 1; i >= 0; --i)
        {
            UnityEngine.Object.DestroyImmediate(parent.GetChild(i).gameObject);
        }
    }
}
