/*
 * Fills one shop card for a building type. Load stores the config and callback, sets the localized
 * captions, resets the card to its buildable look and classifies the card once through
 * RefreshBuildBoardType. It then picks an icon and calls UpdateStatus. UpdateStatus reads the
 * logged-in user's facilities and the per-headquarters-level count limits from
 * NetworkDataAcquisition. It fills in the costs, build time and built count, and records in
 * GlobalContext.Current.BuildingsLeftCount how many more of this type may be built. OnBuilding
 * only forwards the build button to the callback given to Load.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class BuildingShopCard : MonoBehaviour {

    /// <summary>
    /// 设施的名称，显示在升级面板的设施名称位置
    /// </summary>
    public UILabel NameLabel;
    /// <summary>
    /// 升级面板描述文本框
    /// </summary>
    public UILabel Description;
    /// <summary>
    /// 升级面板秘盒图标
    /// </summary>
    public UISprite Icon;
    public UI2DSprite Icon2D;
    /// <summary>
    /// 升级消耗资源的根物体
    /// </summary>
    public GameObject Cost;
    /// <summary>
    /// 升级消耗木材文本框
    /// </summary>
    public UILabel WoodCost;
    /// <summary>
    /// 升级消耗石头文本框
    /// </summary>
    public UILabel StoneCost;
    /// <summary>
    /// 升级消耗铁矿文本框
    /// </summary>
    public UILabel IronCost;
    /// <summary>
    /// 升级时间文本框
    /// </summary>
    public UILabel BuildTimeLabel;
    /// <summary>
    /// 升级时间数值文本框
    /// </summary>
    public UILabel BuildTime;
    /// <summary>
    /// 已建造数文本框
    /// </summary>
    public UILabel CountLabel;
    /// <summary>
    /// 已建造数数值文本框
    /// </summary>
    public UILabel Count;
    /// <summary>
    /// 解锁文本框
    /// </summary>
    public UILabel UnLock;
    /// <summary>
    /// 秘盒基础信息配置
    /// </summary>
    public BuildingsConfig data = new BuildingsConfig();
    /// <summary>
    /// 表示属性的排序方式，根据属性名称sort排序
    /// </summary>
    public int OrderType;
    /// <summary>
    /// 建筑的类型，资源，兵营，防御等
    /// </summary>
    public int BuildType;
    /// <summary>
    /// Set only by Load from RefreshBuildBoardType; UpdateStatus switches on this cached value
    /// rather than reclassifying, so a change in facilities needs another Load to change the card's
    /// state.
    /// </summary>
    private BuildBoardType type;

    /// <summary>
    /// A cost label takes this colour when its price is above the user's current stock of that
    /// resource, and EnoughColor otherwise.
    /// </summary>
    private Color NotEnoughColor = Color.red;
    private Color EnoughColor = Color.black;
    /// <summary>
    /// 添加新建筑之后的回调，主要用于CityPanel更新建筑类型
    /// </summary>
    public Action callback;

    public BuildBoardType BoardType { 
        get { return type; } 
    }
    
    /// <summary>
    /// 加载配置数据
    /// </summary>
    /// <param name="config">秘盒基础配置</param>
    /// <param name="_callback">添加建筑后的回调</param>
    public void Load(BuildingsConfig config, Action _callback, int orderType, int buildType) {
        data = config;
        callback = _callback;
        OrderType = orderType;
        BuildType = buildType;

        BuildTimeLabel.text = DDayLocalization.GetString("Build time:");
        CountLabel.text = DDayLocalization.GetString("Built:");

        NameLabel.text = DDayLocalization.GetString(data.Name);
        Description.text = DDayLocalization.GetString(data.Summary);
        
        // Reset to the buildable look first, since the card may have been greyed by an earlier
        // Load; RefreshBuildBoardType greys it again for Unlock, Max and Headquarters.
        SetNormal();
        type = RefreshBuildBoardType();
        
        // The icon is the child of BuildImageList named after the type number; any exception, such
        // as a missing child or component, falls back to the child named 1000001.
        try {
            Icon2D.sprite2D = HomeIslands.BuildImageList.transform.FindChild(data.Type.ToString()).gameObject.GetComponent<UnityEngine.UI.Image>().sprite;

        } catch {
            Icon2D.sprite2D = HomeIslands.BuildImageList.transform.FindChild("1000001").gameObject.GetComponent<UnityEngine.UI.Image>().sprite;
        }

        // Must run after type is assigned, because UpdateStatus branches on it.
        UpdateStatus();
    }

    /// <summary>
    /// 建造的按钮调用，然后回调BuildingsPanel的回调
    /// </summary>
    public void OnBuilding() {
        // Nothing happens when Load was given a null callback.
        if (callback != null) {
            callback();
        }
    }

    /// <summary>
    /// 更新界面状态，如当前等级和最大等级等
    /// </summary>
    public void UpdateStatus() {
        UserAllInfo info = NetworkDataAcquisition.LogonUserJson;

        // Number of facilities of this type the user already owns, e.g. two barracks give 2.
        int currentCount = info.Buildings.Facilitys.Count(f => f.Type == data.Type);

        if (GlobalContext.Current.BuildingsLeftCount == null) {
            GlobalContext.Current.BuildingsLeftCount = new Dictionary<int, int>();
        }

        // Facility type 1000000 is treated as the headquarters; First throws if the user has none.
        var ui = info.Buildings.Facilitys.First(p => p.Type == 1000000);

        // BuildingCountLimit is indexed by headquarters level minus one; a type absent at that
        // level counts as a limit of 1.
        int maxCount = NetworkDataAcquisition.BuildingCountLimit[ui.Level - 1].ContainsKey(data.Type) ? NetworkDataAcquisition.BuildingCountLimit[ui.Level - 1][data.Type] : 1;

        UnLock.gameObject.SetActive(false);
        Cost.SetActive(true);

        switch (type) {
        case BuildBoardType.Unlock:
            UnLock.text = String.Format(DDayLocalization.GetString("Upgrade Headquarters to level {0} to unlock!"), data.Levels[0].Headquarters);
            UnLock.gameObject.SetActive(true);
            Cost.SetActive(false);
            break;
        case BuildBoardType.Max:
            Cost.SetActive(false);
            UnLock.text = DDayLocalization.GetString("You've already built the maximum number of these buildings.");
            UnLock.gameObject.SetActive(true);

            // A capped type records 0 builds left so readers of BuildingsLeftCount see it as full.
            if (GlobalContext.Current.BuildingsLeftCount.ContainsKey(data.Type)) {
                GlobalContext.Current.BuildingsLeftCount[data.Type] = 0;
            } else {
                GlobalContext.Current.BuildingsLeftCount.Add(data.Type, 0);
            }
            break;
        case BuildBoardType.Headquarters:
            Cost.SetActive(false);
            int l = 0;
            // Scans headquarters levels from the lowest for the first whose limit exceeds the
            // current count and shows that index plus one. Example: limits 1, 1, 2 with one built
            // stop at index 2, shown as level 3. If no level qualifies, l stays 0.
            for (int i = 0; i < NetworkDataAcquisition.BuildingCountLimit.Length; i++) {
                if (NetworkDataAcquisition.BuildingCountLimit[i][data.Type] > currentCount) {
                    l = i + 1;
                    break;
                }
            }
            UnLock.text = String.Format(DDayLocalization.GetString("Upgrade Headquarters to level {0} to build more!"), l);
            UnLock.gameObject.SetActive(true);
            if (GlobalContext.Current.BuildingsLeftCount.ContainsKey(data.Type)) {
                GlobalContext.Current.BuildingsLeftCount[data.Type] = 0;
            } else {
                GlobalContext.Current.BuildingsLeftCount.Add(data.Type, 0);
            }
            break;
        case BuildBoardType.Resource3:
        case BuildBoardType.Resource2:
        case BuildBoardType.Resource1:
            // Builds left is limit minus owned, e.g. limit 3 with 1 built stores 2 and shows 1/3.
            if (GlobalContext.Current.BuildingsLeftCount.ContainsKey(data.Type)) {
                GlobalContext.Current.BuildingsLeftCount[data.Type] = maxCount - currentCount;
            } else {
                GlobalContext.Current.BuildingsLeftCount.Add(data.Type, maxCount - currentCount);
            }
            BuildTime.text = Formatter.TimeToString(data.Levels[0].UpgradeTime);

            Count.text = string.Format("{0}/{1}", currentCount, maxCount);

            // Each resource label appears only when the first level costs some of that resource.
            if (data.Levels[0].UpgradeCostWood > 0) {
                WoodCost.text = data.Levels[0].UpgradeCostWood.ToString(System.Globalization.CultureInfo.InvariantCulture);
                WoodCost.color = data.Levels[0].UpgradeCostWood > info.UserBase.Wood ? NotEnoughColor : EnoughColor;
                WoodCost.gameObject.SetActive(true);
            } else {
                WoodCost.gameObject.SetActive(false);
            }
            if (data.Levels[0].UpgradeCostStone > 0) {
                StoneCost.text = data.Levels[0].UpgradeCostStone.ToString(System.Globalization.CultureInfo.InvariantCulture);
                StoneCost.color = data.Levels[0].UpgradeCostStone > info.UserBase.Stone ? NotEnoughColor : EnoughColor;
                StoneCost.gameObject.SetActive(true);
            } else {
                StoneCost.gameObject.SetActive(false);
            }
            if (data.Levels[0].UpgradeCostIron > 0) {
                IronCost.text = data.Levels[0].UpgradeCostIron.ToString(System.Globalization.CultureInfo.InvariantCulture);
                IronCost.color = data.Levels[0].UpgradeCostIron > info.UserBase.Iron ? NotEnoughColor : EnoughColor;
                IronCost.gameObject.SetActive(true);
            } else {
                IronCost.gameObject.SetActive(false);
            }
            break;
        case BuildBoardType.Mine:
            if (GlobalContext.Current.BuildingsLeftCount.ContainsKey(data.Type)) {
                GlobalContext.Current.BuildingsLeftCount[data.Type] = maxCount - currentCount;
            } else {
                GlobalContext.Current.BuildingsLeftCount.Add(data.Type, maxCount - currentCount);
            }
            BuildTime.text = Formatter.TimeToString(data.Levels[0].UpgradeTime);

            Count.text = string.Format("{0}/{1}", currentCount, maxCount);

            // Without an armory technology entry for this type, the method returns before any cost
            // label is set and skips the final count line; Count was already filled just above.
            if (!info.ArmoryTechnologies.ContainsKey(data.Type)) return;
            // Technology level is one-based, so level 1 reads Levels[0]; BuildCost is shown in the
            // wood label and compared with the user's wood.
            var level = info.ArmoryTechnologies[data.Type].Level - 1;
            if (data.Levels[level].BuildCost > 0) {
                WoodCost.text = data.Levels[level].BuildCost.ToString(System.Globalization.CultureInfo.InvariantCulture);
                WoodCost.color = data.Levels[level].BuildCost > info.UserBase.Wood ? NotEnoughColor : EnoughColor;
                WoodCost.gameObject.SetActive(true);
                StoneCost.gameObject.SetActive(false);
                IronCost.gameObject.SetActive(false);
            } else {
                WoodCost.gameObject.SetActive(false);
                StoneCost.gameObject.SetActive(false);
                IronCost.gameObject.SetActive(false);
            }
            break;
        }

        // Reached by every branch except the early Mine return; for greyed cards Count is hidden
        // by SetGrey, so the text does not show.
        Count.text = string.Format("{0}/{1}", currentCount, maxCount);
    }

    /// <summary>
    /// 根据当前状态，刷新建筑的状态操作类型
    /// </summary>
    /// <returns>建筑类型的枚举值</returns>
    public BuildBoardType RefreshBuildBoardType() {

        var ui = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.First(p => p.Type == 1000000);

        int HeadquartersLevel = ui.Level;

        // A headquarters below the first level's requirement locks the card regardless of counts.
        if (HeadquartersLevel < data.Levels[0].Headquarters) {
            SetGrey();
            return BuildBoardType.Unlock;
        }
        int currentCount = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Count(f => f.Type == data.Type);
        int maxCount = 1;
        // Count limits only apply to types listed at headquarters level 1; other types skip both
        // limit checks.
        if (NetworkDataAcquisition.BuildingCountLimit[0].ContainsKey(data.Type)) {
            // The limit at the highest headquarters level is the absolute cap. The highest level
            // is taken from the length of the headquarters config's Levels array. Max is checked
            // before the current-level cap, so a fully capped type is not told to upgrade.
            // Example: top cap 4 with 4 built gives Max; top cap 4, current cap 2 and 2 built
            // gives Headquarters.
            int maxCountPerRequire = NetworkDataAcquisition.BuildingCountLimit[NetworkDataAcquisition.BaseConfigs[1000000].Levels.Length - 1][data.Type];
            if (maxCountPerRequire <= currentCount) {
                SetGrey();
                return BuildBoardType.Max;
            }

            maxCount = NetworkDataAcquisition.BuildingCountLimit[HeadquartersLevel - 1][data.Type];
            if (maxCount <= currentCount) {
                SetGrey();
                return BuildBoardType.Headquarters;
            }
        }
        // Buildable cards are classed by which resource the first level costs, checked in the
        // order iron, stone, wood; a card with none of these costs becomes Mine.
        if (data.Levels[0].UpgradeCostIron != 0) {
            return BuildBoardType.Resource3;
        } else if (data.Levels[0].UpgradeCostStone != 0) {
            return BuildBoardType.Resource2;
        } else if (data.Levels[0].UpgradeCostWood != 0) {
            return BuildBoardType.Resource1;
        } else {
            return BuildBoardType.Mine;
        }
    }

    /// <summary>
    /// 设置状态样式为不可建造
    /// </summary>
    private void SetGrey() {
        // A black icon tint marks a card that cannot be built; the cost block is hidden separately
        // by UpdateStatus.
        Icon2D.color = Color.black;

        BuildTimeLabel.gameObject.SetActive(false);
        BuildTime.gameObject.SetActive(false);
        Count.gameObject.SetActive(false);
        CountLabel.gameObject.SetActive(false);

        Description.color = Color.gray;
        UnLock.color = Color.gray;
    }

    /// <summary>
    /// 设置状态文字样式为能建造
    /// </summary>
    private void SetNormal() {
        // Undoes each change SetGrey makes, so the two methods must touch the same objects.
        Icon2D.color = Color.white;

        BuildTimeLabel.gameObject.SetActive(true);
        BuildTime.gameObject.SetActive(true);
        Count.gameObject.SetActive(true);
        CountLabel.gameObject.SetActive(true);

        Description.color = Color.black;
        UnLock.color = Color.black;
    }
}
