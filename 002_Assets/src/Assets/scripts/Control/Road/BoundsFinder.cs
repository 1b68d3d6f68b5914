/*
 * Gathers the bounds of every building in BuildingManager that is not dead, in list order:
 * GetRoomBounds filters the live facilities, then the generic helper copies each one's bound into
 * an array of the same length.
 */
using System.Linq;
  

public class BoundsFinder
{
    private static BuildingBound[] ConvertToBoundArray<T>(T[] array) where T : FacilityBehavior
    {
        // Null input gives null; an empty list gives an empty array, so GetRoomBounds with no live
        // building returns an empty array.
        if (array == null)
        {
            return null;
        }

        BuildingBound[] boundArr = new BuildingBound[array.Length];
        for (int i = 0; i < array.Length; i++)
        {
            boundArr[i] = array[i].bound;
        }

        return boundArr;
    }

    public static BuildingBound[] GetRoomBounds()
    {
        var facilityBehaviorList = new System.Collections.Generic.List<FacilityBehavior>();
        for (int i = 0; i < BuildingManager.Instance.buildings.Count; i++)
        {
            var facilityBehavior =  BuildingManager.Instance.buildings[i];
            if (!facilityBehavior.IsDead)
            {
                facilityBehaviorList.Add(BuildingManager.Instance.buildings[i]);
            }
        }

        return BoundsFinder.ConvertToBoundArray(facilityBehaviorList.ToArray());
    }
}
