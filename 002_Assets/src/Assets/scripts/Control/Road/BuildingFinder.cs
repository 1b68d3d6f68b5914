/*
 * Finds the facility whose bound centre (CenterXZ) lies nearest a 2D position by straight-line
 * distance.
 */
using System.Linq;
using UnityEngine;

public class BuildingFinder : MonoBehaviour
{
    public static float MaxUnReach = 999999f;

    public static FacilityBehavior GetClosestBuilding(FacilityBehavior[] candidates, Vector2 pos)
    {
        float minDis = MaxUnReach;
        FacilityBehavior furthestBuilding = null;
        for (int i = 0; i < candidates.Count(); i++)
        {
            var candidate = candidates[i];
            float dis = GetDistance(candidate, pos);
            // Strict less-than keeps the first of equally near candidates; an empty array, or no
            // candidate nearer than MaxUnReach, returns null.
            if (dis < minDis)
            {
                minDis = dis;
                furthestBuilding = candidate;
            }
        }
        return furthestBuilding;
    }

    public static float GetDistance(FacilityBehavior building, Vector2 pos)
    {
        return Vector2.Distance(pos, building.bound.CenterXZ);
    }
}
