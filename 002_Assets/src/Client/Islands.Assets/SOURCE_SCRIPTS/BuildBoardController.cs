/*
 * Fills one building card in a build menu from a BuildingsConfig and the logged-in player's data
 * held in NetworkDataAcquisition. SetInfo stores the config, sets the icon, name and description,
 * classifies the card with RefreshBuildBoardType, and then calls UpdateStatus, which switches on
 * that classification to fill the matching layer. A card is classed as locked by headquarters
 * level, at the absolute count cap, needing a higher headquarters, or by which level-one costs are
 * nonzero. UpdateStatus also writes how many more of the building type may be built into the
 * shared GlobalContext.Current.BuildingsLeftCount dictionary, keyed by building type.
 */
using System;
using System.Linq;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class BuildBoardController : MonoBehaviour
{
    public static int EconomyBuildingsLeftCount = 0;
    public static int DefensiveBuildingsLeftCount = 0;
    public static int SupportBuildingsLeftCount = 0;

    #region Private Variables

    /// <summary>
    /// Building Configure.
    /// </summary>
    public BuildingsConfig _config;

    #endregion Private Variables

    #region Public Variables

    /// <summary>
    /// This Prefabs Type.
    /// </summary>
    public BuildBoardType BoardType = BuildBoardType.Mine;

    /// <summary>
    /// Building Icon.
    /// </summary>
    public Image Icon;

    /// <summary>
    /// Building Name.
    /// </summary>
    public Text Name;

    /// <summary>
    /// Building Description.
    /// </summary>
    public Text Description;

    /// <summary>
    /// The Time Cost Layer
    /// </summary>
    public GameObject TimeLayer;

    /// <summary>
    /// The Built Times Layer.
    /// </summary>
    public GameObject BuildedLayer;

    /// <summary>
    /// Wood/Time Cost Layer.
    /// </summary>
    public GameObject MaterialLayer1;

    /// <summary>
    /// Wood/Stone/Time Cost Layer.
    /// </summary>
    public GameObject MaterialLayer2;

    /// <summary>
    /// Wood/Stone/Iron/Time Cost Layer.
    /// </summary>
    public GameObject MaterialLayer3;

    /// <summary>
    /// Description Label While Player of level is too low.
    /// </summary>
    public GameObject DisabledLayer;

    /// <summary>
    /// Not Enough Material Color
    /// </summary>
    private static readonly Color NotEnoughColor = new Color(0.8f, 0.45f, 0, 1);

    /// <summary>
    /// Building Type.
    /// </summary>
    public int BuildType;

    /// <summary>
    /// Order Index.
    /// 用于排序的字段
    /// </summary>
    public int OrderType;

    #endregion Public Variables

    #region Public Methods

    /// <summary>
    /// Set Information.
    /// </summary>
    /// <param name="buildingConfig"></param>
    public void SetInfo(BuildingsConfig buildingConfig, GameObject buildImageList)
    {
        // Returning here leaves _config and every label untouched, so the card keeps whatever an
        // earlier call put there.
        if (buildImageList == null) return;
        _config = buildingConfig;
        // The icon is looked up as a child of buildImageList named after the building type number;
        // a failure of any kind, such as a missing child, falls through to the catch.
        try
        {
            Icon.sprite = buildImageList.transform.FindChild(buildingConfig.Type.ToString()).gameObject.GetComponent<Image>().sprite;
        }
        catch
        {
            // Fallback icon taken from a fixed child name, so every building type still gets some
            // sprite.
            Icon.sprite = buildImageList.transform.FindChild("1000001").gameObject.GetComponent<Image>().sprite;
        }
        Name.text = DDayLocalization.GetString(buildingConfig.Name);
        Description.text = DDayLocalization.GetString(buildingConfig.Summary);
        // Scale is reset to one before the card is shown.
        transform.localScale = Vector3.one;
        // BoardType has to be worked out before UpdateStatus, because UpdateStatus chooses its
        // layer by switching on it.
        BoardType = RefreshBuildBoardType();
        UpdateStatus();
    }

    /// <summary>
    /// Classifies the card in order of priority, and the first check that matches decides the
    /// result: headquarters too low to unlock, absolute cap reached, current headquarters cap
    /// reached, and then the highest level-one cost that is nonzero.
    /// </summary>
    public BuildBoardType RefreshBuildBoardType()
    {
        // The player's headquarters level comes from the first facility whose type is the
        // headquarters type; First throws if there is no such facility.
        int headquartersLevel = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.First(p => p.Type == (int)TypeManager.MineType.headquarters).Level;
        // Levels[0].Headquarters is the headquarters level needed to unlock level one of this
        // building.
        if (headquartersLevel < _config.Levels[0].Headquarters)
        {
            //未解锁状态
            return BuildBoardType.Unlock;
        }

        // 判断是否已达到上限
        int sameTypeCount = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Count(f => f.Type == _config.Type);
        // BuildingCountLimit is indexed by headquarters level minus one, and each row maps a
        // building type to the number allowed at that level. A type with no entry in row 0 skips
        // both cap checks.
        int needLevel = 1;
        if (NetworkDataAcquisition.BuildingCountLimit[0].ContainsKey(_config.Type))
        {
            //如果Limit里面有这个Type的存在，那么下面就会判断HQ的等级是否满足他
            int maxLevelBuildNum = NetworkDataAcquisition.BuildingCountLimit[NetworkDataAcquisition.BaseConfigs[(int)TypeManager.MineType.headquarters].Levels.Length - 1][_config.Type];
            if (sameTypeCount >= maxLevelBuildNum)
            {
                //已达上限状态
                return BuildBoardType.Max;
            }
            // The cap at the current headquarters level. For example, at level 3 with row 2
            // allowing 2 and 2 already built, the result is Headquarters, meaning a headquarters
            // upgrade would allow more.
            needLevel = NetworkDataAcquisition.BuildingCountLimit[headquartersLevel - 1][_config.Type];
            if (sameTypeCount >= needLevel)
            {
                // HQ 等级达不到
                return BuildBoardType.Headquarters;
            }
        }

        #region 未解锁，还未被建造状态下的与资源相关的类型

        //包含了Wood，Stone，Iron
        if (_config.Levels[0].UpgradeCostIron != 0)
        {
            return BuildBoardType.Resource3;
        }

        //包含了Wood，Stone
        if (_config.Levels[0].UpgradeCostStone != 0)
        {
            return BuildBoardType.Resource2;
        }

        //包含了Wood
        if (_config.Levels[0].UpgradeCostWood != 0)
        {
            return BuildBoardType.Resource1;
        }

        //没有资源要求的，第一等级的建筑会到Mine
        return BuildBoardType.Mine;

        #endregion
    }

    /// <summary>
    /// 根据建筑的实际情况校正状态机；
    /// </summary>
    public void UpdateStatus()
    {
        // Counts the player's facilities of this building type, for the built/allowed label and
        // the remaining count.
        int sameTypeCount = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Count(f => f.Type == _config.Type);
        if (GlobalContext.Current.BuildingsLeftCount == null)
        {
            GlobalContext.Current.BuildingsLeftCount = new System.Collections.Generic.Dictionary<int, int>();
        }

        // Row of limits for the current headquarters level; a type missing from that row is
        // treated as allowing one.
        var currentLevelLimit = NetworkDataAcquisition.BuildingCountLimit[NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.First(p => p.Type == (int)TypeManager.MineType.headquarters).Level - 1];
        int nextLeftBuildingCount = currentLevelLimit.ContainsKey(_config.Type) ? currentLevelLimit[_config.Type] : 1;

        switch (BoardType)
        {
            case BuildBoardType.Unlock:
                // Child 1 of DisabledLayer is taken to be the message Text.
                DisabledLayer.transform.GetChild(1).GetComponent<Text>().text = string.Format(DDayLocalization.GetString("Upgrade Headquarters to level {0} to unlock!"), _config.Levels[0].Headquarters);
                break;
            case BuildBoardType.Max:
                DisabledLayer.transform.GetChild(1).GetComponent<Text>().text = DDayLocalization.GetString("You've already built the maximum number of these buildings.");
                // Locked-out states record zero remaining builds for this type.
                GlobalContext.Current.BuildingsLeftCount[_config.Type] = 0;
                break;
            case BuildBoardType.Headquarters:
                int headquartersLevel = 0;
                // Finds the first headquarters level whose limit for this type is above the
                // current count. For example, with limits [1,1,2,3] and 2 built, index 3 matches
                // and the message asks for level 4. If no level matches, the value stays 0.
                for (int i = 0; i < NetworkDataAcquisition.BuildingCountLimit.Length; ++i)
                {
                    if (NetworkDataAcquisition.BuildingCountLimit[i][_config.Type] > sameTypeCount)
                    {
                        headquartersLevel = i + 1;
                        break;
                    }
                }
                DisabledLayer.transform.GetChild(1).GetComponent<Text>().text = string.Format(DDayLocalization.GetString("Upgrade Headquarters to level {0} to build more!"), headquartersLevel);
                GlobalContext.Current.BuildingsLeftCount[_config.Type] = 0;
                break;
            case BuildBoardType.Resource3:
                // Remaining builds equal the allowed count minus the built count. For example, a
                // limit of 3 with 1 built stores 2 and shows "1/3".
                GlobalContext.Current.BuildingsLeftCount[_config.Type] = nextLeftBuildingCount - sameTypeCount;
                TimeLayer.transform.GetChild(1).GetComponent<Text>().text = Formatter.TimeToString(_config.Levels[0].UpgradeTime);
                BuildedLayer.transform.GetChild(1).GetComponent<Text>().text = string.Format("{0}/{1}", sameTypeCount, nextLeftBuildingCount);
                MaterialLayer3.SetActive(true);
                // In each material layer, child i holds one cost, and child 1 of that holds its
                // amount Text, in the order wood, stone, iron.
                MaterialLayer3.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = _config.Levels[0].UpgradeCostWood.ToString(CultureInfo.InvariantCulture);
                MaterialLayer3.transform.GetChild(1).GetChild(1).GetComponent<Text>().text = _config.Levels[0].UpgradeCostStone.ToString(CultureInfo.InvariantCulture);
                MaterialLayer3.transform.GetChild(2).GetChild(1).GetComponent<Text>().text = _config.Levels[0].UpgradeCostIron.ToString(CultureInfo.InvariantCulture);
                MaterialLayer3.transform.GetChild(0).GetChild(1).GetComponent<Text>().color = _config.Levels[0].UpgradeCostWood > NetworkDataAcquisition.LogonUserJson.UserBase.Wood ? NotEnoughColor : Color.white;
                MaterialLayer3.transform.GetChild(1).GetChild(1).GetComponent<Text>().color = _config.Levels[0].UpgradeCostStone > NetworkDataAcquisition.LogonUserJson.UserBase.Stone ? NotEnoughColor : Color.white;
                MaterialLayer3.transform.GetChild(2).GetChild(1).GetComponent<Text>().color = _config.Levels[0].UpgradeCostIron > NetworkDataAcquisition.LogonUserJson.UserBase.Iron ? NotEnoughColor : Color.white;
                break;
            case BuildBoardType.Resource2:
                GlobalContext.Current.BuildingsLeftCount[_config.Type] = nextLeftBuildingCount - sameTypeCount;
                TimeLayer.transform.GetChild(1).GetComponent<Text>().text = Formatter.TimeToString(_config.Levels[0].UpgradeTime);
                BuildedLayer.transform.GetChild(1).GetComponent<Text>().text = string.Format("{0}/{1}", sameTypeCount, nextLeftBuildingCount);
                MaterialLayer2.SetActive(true);
                MaterialLayer2.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = _config.Levels[0].UpgradeCostWood.ToString(CultureInfo.InvariantCulture);
                MaterialLayer2.transform.GetChild(1).GetChild(1).GetComponent<Text>().text = _config.Levels[0].UpgradeCostStone.ToString(CultureInfo.InvariantCulture);
                MaterialLayer2.transform.GetChild(0).GetChild(1).GetComponent<Text>().color = _config.Levels[0].UpgradeCostWood > NetworkDataAcquisition.LogonUserJson.UserBase.Wood ? NotEnoughColor : Color.white;
                MaterialLayer2.transform.GetChild(1).GetChild(1).GetComponent<Text>().color = _config.Levels[0].UpgradeCostStone > NetworkDataAcquisition.LogonUserJson.UserBase.Stone ? NotEnoughColor : Color.white;
                break;
            case BuildBoardType.Resource1:
                GlobalContext.Current.BuildingsLeftCount[_config.Type] = nextLeftBuildingCount - sameTypeCount;
                TimeLayer.transform.GetChild(1).GetComponent<Text>().text = Formatter.TimeToString(_config.Levels[0].UpgradeTime);
                BuildedLayer.transform.GetChild(1).GetComponent<Text>().text = string.Format("{0}/{1}", sameTypeCount, nextLeftBuildingCount);
                MaterialLayer1.SetActive(true);
                // BoardType is set to Resource1 here, which is the value the switch already
                // matched.
                BoardType = BuildBoardType.Resource1;
                MaterialLayer1.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = _config.Levels[0].UpgradeCostWood.ToString(CultureInfo.InvariantCulture);
                MaterialLayer1.transform.GetChild(0).GetChild(1).GetComponent<Text>().color = _config.Levels[0].UpgradeCostWood > NetworkDataAcquisition.LogonUserJson.UserBase.Wood ? NotEnoughColor : Color.white;
                break;
            case BuildBoardType.Mine:
                GlobalContext.Current.BuildingsLeftCount[_config.Type] = nextLeftBuildingCount - sameTypeCount;
                TimeLayer.transform.GetChild(1).GetComponent<Text>().text = Formatter.TimeToString(_config.Levels[0].UpgradeTime);
                BuildedLayer.transform.GetChild(1).GetComponent<Text>().text = string.Format("{0}/{1}", sameTypeCount, nextLeftBuildingCount);
                // Without an ArmoryTechnologies entry for this type, the card shows only time and
                // count, and the material layer is left in its current state.
                if (!NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies.ContainsKey(_config.Type))
                {
                    return;
                }
                // The technology level is one-based, so subtracting one gives the index into
                // _config.Levels.
                int level = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_config.Type].Level - 1;
                // A BuildCost of zero means there is nothing to show, so the material layer is not
                // turned on.
                if (_config.Levels[level].BuildCost == 0)
                {
                    return;
                }
                if (MaterialLayer1 == null)
                {
                    return;
                }
                MaterialLayer1.SetActive(true);
                MaterialLayer1.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = _config.Levels[level].BuildCost.ToString(CultureInfo.InvariantCulture);
                // BuildCost is compared against the player's wood.
                MaterialLayer1.transform.GetChild(0).GetChild(1).GetComponent<Text>().color = _config.Levels[level].BuildCost > NetworkDataAcquisition.LogonUserJson.UserBase.Wood ? NotEnoughColor : Color.white;
                break;
        }
    }
    /// <summary>
    /// Render The Layer Showing.
    /// </summary>
    /// <param name="disableLayer"></param>
    /// <param name="materialLayer1"></param>
    /// <param name="materialLayer2"></param>
    /// <param name="materialLayer3"></param>
    private void LayerActive(bool disableLayer, bool materialLayer1, bool materialLayer2, bool materialLayer3)
    {
        if (DisabledLayer != null)
        {
            DisabledLayer.SetActive(disableLayer);
        }
        if (MaterialLayer1 != null)
        {
            MaterialLayer1.SetActive(materialLayer1);
        }

        if (MaterialLayer2 != null)
        {
            MaterialLayer2.SetActive(materialLayer2);
        }

        if (MaterialLayer3 != null)
        {
            MaterialLayer3.SetActive(materialLayer3);
        }
    }
    #endregion Public Methods
}
