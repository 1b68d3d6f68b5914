using System.Collections.Generic;
using UnityEngine;

public static class GameObjectHelper
{
    /// <summary>
    /// The object and every object below it, active or not.
    /// </summary>
    public static GameObject[] getChildAll(GameObject root)
    {
        var all = new List<GameObject>();
        Collect(root.transform, all);
        return all.ToArray();
    }

    private static void Collect(Transform node, List<GameObject> all)
    {
        all.Add(node.gameObject);
        for (int i = 0; i < node.childCount; i++)
        {
            Collect(node.GetChild(i), all);
        }
    }
}
