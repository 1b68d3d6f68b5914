/*
 * Initialize does nothing for decorations that can be crossed, and bound then stays null. For the
 * others it makes sure a GridTransform and a BuildingBound exist and initializes them. The bound
 * becomes a square TotalSize on a side, taken from the InteractController on the same object, with
 * the build footprint equal to the total size.
 */
using UnityEngine;

/// <summary>
/// 岛上的自然物（树、石头）。不可穿越的在寻路网格上占地
/// </summary>
public class DecorationProperties : MonoBehaviour
{
    public bool CanBeCrossed;

    public BuildingBound bound { get; private set; }

    public void Initialize()
    {
        if (CanBeCrossed)
        {
            return;
        }

        var controller = GetComponent<InteractController>();
        var gridTransform = GetComponent<GridTransform>();
        if (gridTransform == null)
        {
            gridTransform = gameObject.AddComponent<GridTransform>();
        }
        gridTransform.Init();

        bound = GetComponent<BuildingBound>();
        if (bound == null)
        {
            bound = gameObject.AddComponent<BuildingBound>();
        }
        bound.totalSize = new Vector2(controller.Properties.TotalSize, controller.Properties.TotalSize);
        bound.buildSize = bound.totalSize;
        bound.Init();
    }
}
