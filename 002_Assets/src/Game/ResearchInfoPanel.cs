/*
 * Shows a detail panel for one armory technology. Load reads the technology's config, the user's
 * current state and the matching level data for one type key from NetworkDataAcquisition, then
 * fills the name, level and description labels. SetInfo builds one stat row per value and
 * instantiates an InfoPrefab card for each row at a position taken from pointList. Which rows
 * appear depends on the group TypeManager returns and, for tools and defenses, on the type number.
 * OnClose destroys the spawned cards, and OnBtnComeBack reshows the panel that was given to Load,
 * so Load must run first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ResearchInfoPanel : PanelCommon
{
    /// <summary>
    /// Set in Awake and cleared in Delete, so it is null once the panel has been deleted.
    /// </summary>
    public static ResearchInfoPanel Instance;
    public UILabel NameLabel;
    public UILabel Level;
    public UI2DSprite Icon;
    public UILabel DescriptionTitle;
    public UILabel DescriptionContent;
    public GameObject InfoLayer;
    public GameObject InfoPrefab;
    /// <summary>
    /// Anchor objects whose local positions place the cards; SetInfo reads entries pointIndex
    /// through pointIndex plus the row count minus one.
    /// </summary>
    public List<GameObject> pointList;
    public UILabel InfoTitle;
    /// <summary>
    /// Searched by sprite name in SetInfo; when no name matches, the first sprite is used.
    /// </summary>
    public List<Sprite> ResearchSprites;

    private ArmoryTechnology data;
    private ArmoryTechnologyConfig baseData;
    private ArmoryTechnologyLevel levelData;
    private UserFaneConfig faneBaseData;
    private int level;

    /// <summary>
    /// Panel that opened this one; set in Load and shown again by OnBtnComeBack.
    /// </summary>
    private GameObject upParent;

    /// <summary>
    /// Maps a stat kind to the icon key passed to a card; the indexer throws for any kind not
    /// listed here.
    /// </summary>
    private Dictionary<InfoType, string> iconTable = new Dictionary<InfoType, string>
    {
        {InfoType.Hp, "Icon_Hp"},
        {InfoType.Space, "Icon_Space"},
        {InfoType.TrainningCost, "Icon_Gold_1"},
        {InfoType.Time, "Icon_Trainning_Time"},
        {InfoType.Speed, "Icon_Speed"},
        {InfoType.AttackRange, "Icon_AttackRange"},
        {InfoType.DamagePerSecond, "Icon_Damage"},
        {InfoType.Damage, "Icon_Damage"},
        {InfoType.Cure, "Icon_Cure"},
    };

    /// <summary>
    /// Maps a stat kind to the description key handed to a card.
    /// </summary>
    private Dictionary<InfoType, string> desTable = new Dictionary<InfoType, string>
    {
        {InfoType.Hp, "Button_HP"},
        {InfoType.Cure, "Button_Cure"},
        {InfoType.Damage, "Button_Damage"},
        {InfoType.Exp, "Button_Exp"},
        {InfoType.Time, "Button_ValidTime"},
        {InfoType.TrainningTime, "Button_TrainningTime"},
        {InfoType.TrainningCost, "Button_TrainningCost"},
        {InfoType.DamagePerSecond, "Button_DamagePerSecond"},
        {InfoType.Space, "Button_Space"},
        {InfoType.Speed, "Button_Speed"},
        {InfoType.AttackRange, "Button_Range"},
        {InfoType.Duration, "Button_Duration"},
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
    /// Walks the children from last to first and destroys every one whose name lacks "Point", so
    /// the anchor objects stay and the cards built by SetInfo are removed before the next Load.
    /// </summary>
    public override void OnClose()
    {
        for (int i = InfoLayer.transform.childCount - 1; i >= 0; i--)
        {
            if (!InfoLayer.transform.GetChild(i).name.Contains("Point"))
            {
                Destroy(InfoLayer.transform.GetChild(i).gameObject);
            }
        }
        Islands.IslandsGestureDisabled = false;
        Hide();
    }

    /// <summary>
    /// Depends on Load having set upParent.
    /// </summary>
    public void OnBtnComeBack()
    {
        OnClose();
        upParent.GetComponent<PanelCommon>().Show();
    }

    /// <summary>
    /// Hides the description tag on every card; children without a BuildingInfoCard, such as the
    /// anchors, are skipped.
    /// </summary>
    public void OnBtnBackGround()
    {
        for (int i = 0; i < InfoLayer.transform.childCount; i++)
        {
            BuildingInfoCard script = InfoLayer.transform.GetChild(i).GetComponent<BuildingInfoCard>();

            if (script != null)
            { 
                script.SetDescriptionTag(false); 
            }
        }
    }

    /// <summary>
    /// 加载数据
    /// </summary>
    public void Load(int _type, GameObject parent)
    {
        // _type is the key into both the config table and the user's technology table.
        upParent = parent;
        baseData = NetworkDataAcquisition.ArmoryTechnologyConfigs[_type];
        data = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_type];
        // Levels is zero-based while Level starts at 1, so level 1 reads Levels[0].
        levelData = baseData.Levels[data.Level - 1];
        faneBaseData = NetworkDataAcquisition.LogonUserJson.UserFaneConfig;
        level = data.Level;
        InfoTitle.text = DDayLocalization.GetString("TroopProperties");
        NameLabel.text = DDayLocalization.GetString(baseData.Name);
        Level.text = string.Format(DDayLocalization.GetString("Level {0}"), level);

        // The summary title is hidden when the config has no summary text.
        if (!string.IsNullOrEmpty(baseData.Summary))
        {
            DescriptionTitle.text = DDayLocalization.GetString(baseData.Summary);
            DescriptionTitle.gameObject.SetActive(true);
        }
        else
        {
            DescriptionTitle.gameObject.SetActive(false);
        }
        
        // Newlines become "&" before the lookup, and every "&" in the translated text becomes a
        // CRLF line break, including any "&" that was already in the text.
        DescriptionContent.text = DDayLocalization.GetString(baseData.Description.Replace("\n", "&")).Replace("&", "\r\n");

        SetInfo();
        Show();
    }

    private void SetInfo()
    {
        // The group decides which branch below fills the rows.
        var groupType = TypeManager.GetGroup(baseData.Type);
        // The five lists are parallel: each row adds one entry to every list, and the card loop
        // reads them all by the same index.
        List<string> titleList = new List<string>();
        List<string> iconList = new List<string>();
        List<string> infoList = new List<string>();
        List<string> buffList = new List<string>();
        List<string> desList = new List<string>();

        switch (groupType)
        {
            case TypeManager.ItemGroup.Troops:

                // Troops use the sprite named after the type plus "_3", shown at 0.7 scale after
                // it is made pixel perfect.
                int targetIndex1 = 0;
                for (int i = 0; i < ResearchSprites.Count; i++)
                {
                    if (ResearchSprites[i].name == (baseData.Type.ToString() + "_3"))
                    {
                        targetIndex1 = i;
                        break;
                    }
                }
                Icon.sprite2D = ResearchSprites[targetIndex1];
                Icon.MakePixelPerfect();
                Icon.transform.localScale = new Vector3(0.7f, 0.7f, 1);

                titleList.Add(GetString("Health"));
                //信仰与军队效果
                float hpIdolGain = NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(5000007);
                int hpIdol = (int)(levelData.HitPoints * hpIdolGain);

                infoList.Add(Helper.IdolString(levelData.HitPoints.ToString(CultureInfo.InvariantCulture), hpIdol));
                iconList.Add(iconTable[InfoType.Hp]);
                desList.Add(desTable[InfoType.Hp]);
                buffList.Add(string.Empty);

                titleList.Add(GetString("Unit Size"));
                infoList.Add(baseData.UnitSize.ToString());
                iconList.Add(iconTable[InfoType.Space]);
                desList.Add(desTable[InfoType.Space]);
                buffList.Add(string.Empty);

                titleList.Add(GetString("Training Cost"));
                infoList.Add(levelData.TrainingCost.ToString());
                iconList.Add(iconTable[InfoType.TrainningCost]);
                desList.Add(desTable[InfoType.TrainningCost]);
                buffList.Add(string.Empty);

                titleList.Add(GetString("Training Time"));
                infoList.Add(Formatter.TimeToString(baseData.TrainingTime));
                iconList.Add(iconTable[InfoType.Time]);
                desList.Add(desTable[InfoType.TrainningTime]);
                buffList.Add(string.Empty);

                titleList.Add(GetString("Movement Speed"));
                infoList.Add(Formatter.MovementSpeedToString(baseData.MovementSpeed));
                iconList.Add(iconTable[InfoType.Speed]);
                desList.Add(desTable[InfoType.Speed]);
                buffList.Add(string.Empty);

                titleList.Add(GetString("Range"));
                infoList.Add(Formatter.AttackRangeToString(baseData.AttackRange));
                iconList.Add(iconTable[InfoType.AttackRange]);
                desList.Add(desTable[InfoType.AttackRange]);
                buffList.Add(string.Empty);

                // Type 2000006 gets a healing row that shows DamagePerSecond floored with no idol
                // gain. Every other troop shows damage per second with the gain for key 5000008:
                // 37.9 floors to 37, and with a gain of 0.1 the bonus is 3.7.
                if (data.Type == 2000006) //helper
                {
                    titleList.Add(GetString("Healing per second"));
                    desList.Add(desTable[InfoType.Cure]);
                    iconList.Add(iconTable[InfoType.Cure]);
                    infoList.Add(Mathf.FloorToInt(levelData.DamagePerSecond).ToString());
                }
                else
                {
                    titleList.Add(GetString("Damage per second"));
                    desList.Add(desTable[InfoType.DamagePerSecond]);
                    iconList.Add(iconTable[InfoType.DamagePerSecond]);

                    int val = Mathf.FloorToInt(levelData.DamagePerSecond);
                    float dpsPlus = val * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(5000008);
                    infoList.Add(Helper.IdolString(val.ToString(), dpsPlus));
                }

                // This buff belongs to the seventh troop row, whichever label that row has. The
                // fane AtkDPS buff is multiplied by DamagePerSecond and shown with two decimals:
                // 40 times 0.05 gives "+2.00". A zero or negative product leaves the buff text
                // empty.
                float fPro1 = levelData.DamagePerSecond * faneBaseData.Buff(StatueType.AtkDPS);
                if (fPro1 > 0)
                {
                    buffList.Add(string.Format("+{0}", fPro1.ToString("F", CultureInfo.InvariantCulture)));
                }
                else
                {
                    buffList.Add(string.Empty);
                }

                break;
            case TypeManager.ItemGroup.AttackTools:
            case TypeManager.ItemGroup.DefensiveBuilding:
                // Tools and defenses use the sprite named exactly after the type.
                int targetIndex2 = 0;
                for (int i = 0; i < ResearchSprites.Count; i++)
                {
                    if (ResearchSprites[i].name == baseData.Type.ToString())
                    {
                        targetIndex2 = i;
                        break;
                    }
                }
                Icon.sprite2D = ResearchSprites[targetIndex2];
                Icon.MakePixelPerfect();

                // Type numbers not listed here add no rows, so no cards are created.
                switch (data.Type)
                {
                    // Damage is DamagePerShoot times Shoots, with a Shoots of 0 treated as 1, then
                    // floored: 12.5 times 3 gives 37.
                    case 3000001:
                    case 3000005:
                    case 12000000:
                    case 12000001:

                        titleList.Add(GetString("Damage"));
                        infoList.Add(Mathf.FloorToInt(levelData.DamagePerShoot *
                            (baseData.Shoots == 0 ? 1 : baseData.Shoots)).ToString());
                        iconList.Add(iconTable[InfoType.Damage]);
                        buffList.Add(string.Empty);
                        desList.Add(desTable[InfoType.Damage]);

                        break;

                    case 3000002:
                    case 3000004:
                    case 3000006:
                        // Duration is shown with one decimal and a localized "s" suffix, so 4
                        // shows as "4.0s".
                        titleList.Add(GetString("Duration"));
                        infoList.Add(string.Format("{0}{1}",
                            levelData.Duration.ToString("F1", CultureInfo.InvariantCulture),
                            DDayLocalization.GetString("s")));
                        iconList.Add(iconTable[InfoType.Time]);
                        desList.Add("Button_ValidTime");
                        buffList.Add(string.Empty);

                        break;

                    // This type gets two rows, a heal total computed like the damage above and its
                    // duration.
                    case 3000003:
                        titleList.Add(GetString("Heal"));
                        infoList.Add(Mathf.FloorToInt((baseData.Shoots == 0 ? 1 : baseData.Shoots) *
                            levelData.DamagePerShoot).ToString());
                        iconList.Add(iconTable[InfoType.Cure]);
                        desList.Add(desTable[InfoType.Cure]);
                        buffList.Add(string.Empty);

                        titleList.Add(GetString("Duration"));
                        infoList.Add(string.Format("{0}{1}",
                            levelData.Duration.ToString("F1", CultureInfo.InvariantCulture),
                            DDayLocalization.GetString("s")));
                        iconList.Add(iconTable[InfoType.Time]);
                        desList.Add(desTable[InfoType.Duration]);
                        buffList.Add(string.Empty);
                        break;
                }
                break;
            default:
                break;
        }

        // With one or two rows the cards start at pointList[1] instead of [0]. Two rows use points
        // 1 and 2, and the seven troop rows use points 0 to 6.
        var pointIndex = 0;
        if (titleList.Count == 2 || titleList.Count == 1)
        {
            pointIndex = 1;
        }

        for (int i = 0; i < titleList.Count; ++i)
        {
            GameObject go = (GameObject)Instantiate(InfoPrefab);
            // Cards are named after the technology, so OnClose's "Point" filter removes them.
            go.transform.name = baseData.Name;
            go.transform.parent = InfoLayer.transform;
            go.transform.localPosition = pointList[pointIndex + i].transform.localPosition;
            go.transform.localScale = new Vector3(1, 1, 1);
            // Passed to each card so that any card can hide the descriptions of all cards, as
            // OnBtnBackGround does.
            System.Action callBack = () =>
            {
                for (int xx = 0; xx < InfoLayer.transform.childCount; xx++)
                {
                    BuildingInfoCard script = InfoLayer.transform.GetChild(xx).GetComponent<BuildingInfoCard>();

                    if (script != null)
                    {
                        script.SetDescriptionTag(false);
                    }
                }
            };
            go.GetComponent<BuildingInfoCard>().LoadUpgrade(titleList[i], iconList[i], infoList[i],
                buffList[i], desList[i], data, callBack);
        }
    }

    private string GetString(string str)
    {
        return DDayLocalization.GetString(str);
    }
}
