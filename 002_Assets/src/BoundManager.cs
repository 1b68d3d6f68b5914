using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Registry of building bounds reachable through the static Instance set in Awake.
/// </summary>
public class BoundManager : MonoBehaviour
{
    public static BoundManager Instance;

    public List<BuildingBound> boundList = new List<BuildingBound>();

    void Awake()
    {
        Instance = this;
        // Awake replaces the list, dropping any entries assigned before it runs.
        boundList = new List<BuildingBound>();
    }

    public void AddBound(BuildingBound bound)
    {
        if (boundList.Contains(bound))
        {
            return;
        }
        boundList.Add(bound);
    }

    public void RemoveBound(BuildingBound bound)
    {
        if (boundList.Contains(bound))
        {
            // Passability is refreshed from BuildRect before the bound leaves the list; a bound
            // that is not registered triggers neither step.
            PathMatrixGenerator.Instance.RefreshNodeUnitPassable(bound.BuildRect);
            boundList.Remove(bound);
        }
    }

    /// <summary>
    /// Finds every bound whose TotalRect contains the point's x and z; the world y is ignored.
    /// </summary>
    public List<BuildingBound> TestPoint(Vector3 pos)
    {
        List<BuildingBound> list = new List<BuildingBound>();
        foreach (var bound in boundList)
        {
            if (bound.TotalRect.Contains(new Vector2(pos.x, pos.z)))
            {
                list.Add(bound);
            }
        }
        if (list.Count == 1)
        {
            return list;
        }
        else if (list.Count > 1)
        {
            // With several hits, the list is sorted by ascending Center.z. When nothing is hit the
            // method returns null, not an empty list.
            return list.OrderBy(x => x.Center.z).ToList() ;
        }
        return null;
    }
}
