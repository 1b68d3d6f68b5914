/*
 * Marks building footprints on the pathfinding grid. GenerateBounds marks each rectangle in
 * BoundManager's list as unpassable, and GenerateTerrain does that and then rebuilds the links of
 * the whole grid. The Instance getter finds an existing component or creates one on a new
 * GameObject, and Awake makes each awakening component the instance.
 */
using UnityEngine;

/// <summary>
/// 根据岛上建筑的占地生成寻路网格的不可通行区域
/// </summary>
public class TerrainGenerator : MonoBehaviour
{
    private static TerrainGenerator instance;
    public static TerrainGenerator Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(TerrainGenerator)) as TerrainGenerator;
            }
            if (instance == null)
            {
                GameObject obj = new GameObject(typeof(TerrainGenerator).Name);
                instance = obj.AddComponent<TerrainGenerator>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 战斗开始前：所有建筑占地设为不可通行，并重建整张网格的相邻关系
    /// </summary>
    public void GenerateTerrain()
    {
        GenerateBounds();
        // Links are rebuilt only after every footprint is marked, so they reflect the final
        // passability.
        PathMatrixGenerator.Instance.RefreshAll();
    }

    /// <summary>
    /// 建筑被摧毁后：其占地已恢复可通行，重新标记仍在的建筑（占地可能相互重叠）
    /// </summary>
    public void GenerateBounds()
    {
        var bounds = BoundManager.Instance.boundList;
        for (int i = 0; i < bounds.Count; i++)
        {
            PathMatrixGenerator.Instance.RefreshNodeUnitUnPassable(bounds[i].BuildRect);
        }
    }
}
