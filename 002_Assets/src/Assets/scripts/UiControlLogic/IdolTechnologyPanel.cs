/*
 * Gem research panel: Init binds each GemTechnologyConfigs key to the item at the same position in
 * the list, then refreshes every item and shows the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class IdolTechnologyPanel : PanelCommon
{
    public static IdolTechnologyPanel Instance;

    public UILabel TitleLb;

    public List<IdolTechnologyItem> idolTechnologyItems;

    void Awake()
    {
        Instance = this;
    }

    public override void Init()
    {
        TitleLb.text = DDayLocalization.GetString("GemResearch");
        // Configs and items are paired by enumeration order, so the list needs at least as many
        // items as there are configs.
        int i = 0;
        foreach (var item in NetworkDataAcquisition.GemTechnologyConfigs)
        {
            idolTechnologyItems[i].Init(item.Key);
            i++;
        }

        Refresh();

        Show();
    }

    public void Refresh()
    {
        // Nothing is refreshed when no items are assigned.
        if (idolTechnologyItems == null || idolTechnologyItems.Count <= 0)
        {
            return;
        }

        for (int i = 0; i < idolTechnologyItems.Count; i++)
        {
            idolTechnologyItems[i].Refresh();
        }
    }
}
