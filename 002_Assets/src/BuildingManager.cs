/*
 * Keeps the scene's FacilityBehavior components in one list behind the static Instance.
 * SampleBuildings rebuilds the list from the building root, and AddBuilding skips duplicates.
 * RemoveBuilding also unregisters the building's bound, which refreshes path passability.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BuildingManager : MonoBehaviour
{
    public static BuildingManager Instance;


    public List<FacilityBehavior> buildings = new List<FacilityBehavior>();

    void Awake()
    {
        Instance = this;
    }

    public void SampleBuildings()
    {
        // Clearing first means buildings added by AddBuilding outside the building root are
        // dropped on resampling.
        buildings.Clear();
        // Only active children are collected, because includeInactive defaults to false.
        FacilityBehavior[] buildingArray = SpecialGameObjects.Instance.buildingRoot.GetComponentsInChildren<FacilityBehavior>();
        if (buildingArray == null)
        {
            return;
        }
        foreach (var building in buildingArray)
        {
            buildings.Add(building);
        }
    }

    public void AddBuilding(FacilityBehavior building)
    {
        if (!buildings.Contains(building))
        {
            buildings.Add(building);
        }
    }

    public void RemoveBuilding(FacilityBehavior building)
    {
        if (buildings.Contains(building))
        {
            buildings.Remove(building);
            // The bound is removed only when the building was in the list.
            BoundManager.Instance.RemoveBound(building.bound);
        }
    }


}
