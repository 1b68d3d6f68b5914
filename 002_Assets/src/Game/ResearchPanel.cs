/*
 * Lists the armory technologies that can be upgraded. Load sets the title from the state of the
 * building's InteractController. SetInfo then walks the Grid children in order, and for each child
 * that has a ResearchCard it maps the child's index through researchTypeTable to a type key. It
 * fetches the user's technology state and config for that key, picks the sprite named after the
 * type and hands all of these to the card's Load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResearchPanel : PanelCommon
{
    public static ResearchPanel Instance;
    public UILabel Title;
    public GameObject ScrollView;
    public GameObject Grid;

    public List<Sprite> ResearchSprites;

    /// <summary>
    /// Building interaction data, passed on to every card.
    /// </summary>
    private InteractController data;

    Dictionary<InfoType, string> desTable = new Dictionary<InfoType, string>
    {
        {InfoType.Hp, "Button_HP"},
        {InfoType.Cure, "Button_Cure"},
        {InfoType.Damage, "Button_Damage"},
        {InfoType.Exp, "Button_Exp"},
        {InfoType.Time, "Button_ValidTime"},
        {InfoType.TrainningCost, "Button_TrainningCost"},
        {InfoType.DamagePerSecond, "Button_DamagePerSecond"},
    };

    /// <summary>
    /// Maps a Grid child index to a technology type key, so the order of the Grid children decides
    /// which technology each card shows. Only indices 0 to 13 exist, and the indexer throws for any
    /// other.
    /// </summary>
    private Dictionary<int, int> researchTypeTable = new Dictionary<int, int>
    { 
        {0 , 2000001},
        {1 , 2000002},
        {2 , 2000003},
        {3 , 2000004},
        {4 , 2000005},
        {5 , 2000006},
        {6 , 3000001},
        {7 , 3000002},
        {8 , 3000003},
        {9 , 3000004},
        {10 , 3000005},
        {11 , 3000006},
        {12, 12000000},    
        {13, 12000001},
    };

    void Awake()
    {
        Instance = this;
    }

    public override void Delete()
    {
        base.Delete();
        Instance = null;
    }

    public override void Hide()
    {
        base.Hide();
    }
    public override void Show()
    {
        base.Show();
    }
    /// <summary>
    /// Only hides the panel; the Grid cards stay and are reloaded on the next Load.
    /// </summary>
    public override void OnClose()
    {
        Islands.IslandsGestureDisabled = false;
        Hide();
    }

    /// <summary>
    /// 加载数据
    /// </summary>
    /// <param name="_data">建筑的交互数据</param>
    public void Load(InteractController _data)
    {
        data = _data;
        // An ongoing upgrade of the building takes priority over the research state when choosing
        // the title.
        if (data.Properties.CoreJson.IsUpgrading)
        {
            Title.text = GetString("Cannot start upgrade while Armory is under construction");
        }
        else
        {
            Title.text = data._isResearching ? GetString("Upgrade in progress") : GetString("Choose what to upgrade");
        }
        SetInfo();
        Show();
    }

    /// <summary>
    /// 设置内容
    /// </summary>
    private void SetInfo()
    {

        for (int i = 0; i < Grid.transform.childCount; i++)
        {
            ResearchCard script = Grid.transform.GetChild(i).GetComponent<ResearchCard>();

            if (script != null)
            {
                // The key comes from the child's position, so a child without a card still uses up
                // an index.
                int key = researchTypeTable[i];

                ArmoryTechnology armoryTechnology = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[key];
                ArmoryTechnologyConfig armoryTechnologyConfig = NetworkDataAcquisition.ArmoryTechnologyConfigs[key];
                // When no sprite name matches, the first sprite is used.
                int targetIndex = 0;
                for (int j = 0; j < ResearchSprites.Count; j++)
                {
                    if (ResearchSprites[j].name == armoryTechnology.Type.ToString())
                    {
                        targetIndex = j;
                        break;
                    }
                }
                script.Load(armoryTechnology, armoryTechnologyConfig, data, ResearchSprites[targetIndex]);
            }
        }
    }

    private string GetString(string str)
    {
        return DDayLocalization.GetString(str);
    }
}
