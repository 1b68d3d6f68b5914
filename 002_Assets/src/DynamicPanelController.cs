/*
 * Loads a panel prefab from Resources by name, instantiates it under a parent or the UI camera,
 * and records it in a shared list so it can later be destroyed alone or with all the others.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicPanelController : MonoBehaviour
{
    public static DynamicPanelController Instance;

    public List<GameObject> panels;

    void Awake()
    {
        // Only the first instance to wake becomes Instance.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public GameObject CreatePanel(string name, Transform parent)
    {
        GameObject prefab = Resources.Load("Prefabs/Panel/" + name) as GameObject;
        if (prefab == null)
        {
            Debug.LogError(" Panel " + name + " Not Exist! ");
        }
        GameObject obj = Instantiate(prefab) as GameObject;
        obj.transform.name = name;
        // A null parent attaches the panel to the UI camera's transform; position and scale are
        // then reset so the prefab sits at the parent's origin at unit scale.
        obj.transform.parent = (parent == null) ? UICamera.mainCamera.transform : parent;
        obj.transform.localPosition = new Vector3(0, 0, 0);
        obj.transform.localScale = new Vector3(1, 1, 1);

        panels.Add(obj);
        return obj;
    }

    public void DestroyPanel(GameObject panel)
    {
        if (panels != null && panels.Count >= 1)
        {
            for (int i = 0; i < panels.Count; i++)
            {
                if (panels[i] == panel)
                {
                    Destroy(panels[i]);
                    // Only the first match is destroyed, and its list entry is kept.
                    break;
                }
            }
        }
    }

    public void DestroyAllPanel()
    {
        if (panels != null && panels.Count >= 1)
        {
            for (int i = 0; i < panels.Count; i++)
            {
                if (panels[i] != null && panels[i].GetComponent<PanelCommon>() != null)
                {
                    panels[i].GetComponent<PanelCommon>().Delete();
                }
            }
            // The list is emptied even for entries that had no PanelCommon.
            panels.Clear();
        }
    }
}
