/*
 * Keeps a static reference to the awake upgrade bar panel and creates it by name under CommonRoot.
 */
using UnityEngine;

public class BuildingUpgradeBarPanel : MonoBehaviour
{
    public static BuildingUpgradeBarPanel Instance;

    void Awake()
    {
        Instance = this;
    }

    public static void Create()
    {
        DynamicPanelController.Instance.CreatePanel("BuildingUpgradeBarPanel", CommonRoot.Instance.transform);
    }
}
