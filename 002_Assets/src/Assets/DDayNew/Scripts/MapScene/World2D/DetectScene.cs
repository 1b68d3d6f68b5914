/*
 * Builds the scouting screen shown before an attack on a selected island, and starts the combat
 * when the player confirms. AddLabel fills the loot preview and the troop cards, unless the player
 * is only visiting another user's island. AddButtons sets the attack price from the player's
 * level. BtnAttack_Clicked charges gold, or offers a diamond exchange when gold is short, then
 * asks the server to begin combat. BeginIslandCombatAction stores the returned plunder in
 * GlobalContext and routes to the attack scene through the LoadingCloud scene. The canAttack flag
 * blocks repeated clicks until the confirmation dialog or the server has answered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelveNo.DDay.DataModels;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Override of AttackScene that keeps the base flow but replaces the label, button and army hooks
/// with the scouting UI.
/// </summary>
internal class DetectScene : AttackScene
{
    // Canvas内のアタッチポイント
    public GameObject Icons;
    public GameObject ArmyInfo;
    public Image IconGold;
    public Image IconWood;
    public Image IconStone;
    public Image IconSteel;
    public Image IconMedal;
    public List<Image> ArmyCards;
    public RectTransform TextBonusLayer;
    public UnityEngine.UI.Text TextNoArmy;
    public UnityEngine.UI.Button ButtonHighScore;

    // ローカルフィールド
    private int _attackCost;
    private DiamondCanvas _diamondCanvas;


    public List<GameObject> GemStoneObjects;

    public GameObject BonusObjects;

    /// <summary>
    /// Gate against double clicks: it is cleared when an attack starts and set again on a rejected
    /// dialog, an empty army or any server reply.
    /// </summary>
    private bool canAttack = true;

    /// <summary>
    /// Stays false after ModifyIslandInformation resets it, so ModifyIconText hides the second text
    /// child of each resource icon.
    /// </summary>
    private bool _isShowBonus;

    public Button BtnAttack;

    /// <summary>
    /// Left empty so the base class adds no army objects on this screen.
    /// </summary>
    protected override void AddArmy()
    {
    }

    protected override void AddLabel()
    {
        base.AddLabel();

        // Visitors see no loot icons, no army panel and no attack button.
        if (IsVisitOtherUser)
        {
            Icons.SetActive(false);
            ArmyInfo.SetActive(false);
            BtnAttack.gameObject.SetActive(false);
            return;
        }

        ModifyIslandInformation();
        // A total of zero means no troop of any type, so all cards are hidden and the no-army text
        // is shown.
        var availableArmyCount = NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops.Sum(x => x.Value.Amount);
        if (availableArmyCount == 0)
        {
            TextNoArmy.gameObject.SetActive(true);
            foreach (var armyCard in ArmyCards)
            {
                armyCard.gameObject.SetActive(false);
            }
            return;
        }
        TextNoArmy.gameObject.SetActive(false);
        var remainTypes = new List<int>();
        var remainCounts = new List<int>();
        var keys = NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops.Keys.ToList();
        // Keys are sorted so cards fill in ascending key order; types with zero amount are
        // skipped, which keeps the lists dense.
        keys.Sort();
        foreach (var key in keys)
        {
            if (NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops[key].Amount > 0)
            {
                remainTypes.Add(
                    NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops[key].Type);
                remainCounts.Add(
                    NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops[key].Amount);
            }
        }
        // Cards past the number of remaining types are hidden; types past the number of cards get
        // no card.
        for (int i = 0; i < ArmyCards.Count; i++)
        {
            if (i < remainCounts.Count)
            {
                ModifyArmyCard(ArmyCards[i], remainTypes[i], remainCounts[i]);
            }
            else
            {
                ArmyCards[i].gameObject.SetActive(false);
            }
        }
    }

    protected override void AddButtons()
    {
        if (IsVisitOtherUser)
        {
            // The high score button is shown only to visitors, and hidden again for the
            // VisitPlayer landing type.
            ButtonHighScore.gameObject.SetActive(true);
        }
        else
        {
            ButtonHighScore.gameObject.SetActive(false);
        }

        if (Islands.CurrentLanding == LandingType.VisitPlayer)
        {
            ButtonHighScore.gameObject.SetActive(false);
        }

        // 确认攻击按钮
        _attackCost =
            NetworkDataAcquisition.VariableConfigs.ExpLevels[
                NetworkDataAcquisition.LogonUserJson.UserBase.Level - 1].AttackCost;

        var text = BtnAttack.transform.GetChild(1).GetComponent<UnityEngine.UI.Text>();
        // Child 1 of the attack button holds the price label; e.g. at level 1 the price comes from
        // ExpLevels[0].
        text.text = _attackCost.ToString();
        BtnAttack.onClick.AddListener(BtnAttack_Clicked);

        // 在钱不够的时候变颜色
        if (NetworkDataAcquisition.LogonUserJson.UserBase.Gold < _attackCost)
        {
            text.color = Color.red;
        }
    }

    /// <summary>
    /// Fills the resource icons from _rewards plus the plunder gain, hides the icons that the level
    /// of the facility with Type 1000000 does not unlock, and builds the gem bonus list.
    /// </summary>
    private void ModifyIslandInformation()
    {
        _isShowBonus = false;

        if (GlobalContext.Current.Plunder == null)
        {
            GlobalContext.Current.Plunder = new Plunder();
        }

        var maxMedalLevel = 0;
        var bunkerData =
            NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault(
                json => json.Type == 1000000);

        // Without that facility the level counts as 1, which shows only gold and wood.
        maxMedalLevel = bunkerData == null ? 1  : bunkerData.Level;


        int iconStatus; // 小港哪些mines能显示. 

        // Level under 6 gives 2 icons (gold, wood), 6 to 8 adds stone, 9 and up adds steel; e.g.
        // level 7 gives iconStatus 3.
        if (maxMedalLevel < 6)
            iconStatus = 2;
        else if (maxMedalLevel < 9)
            iconStatus = 3;
        else
            iconStatus = 4;

        ModifyIconText(IconGold, _rewards.Gold,
            (int)GlobalContext.Current.Plunder.GainResource.Gold);
        ModifyIconText(IconWood, _rewards.Wood,
            (int)GlobalContext.Current.Plunder.GainResource.Wood);

        if (iconStatus == 2)
        {
            IconStone.gameObject.SetActive(false);
            IconSteel.gameObject.SetActive(false);
            // The medal icon moves into the first hidden slot so no gap is left.
            IconMedal.rectTransform.anchoredPosition = IconStone.rectTransform.anchoredPosition;
        }
        else if (iconStatus == 3)
        {
            ModifyIconText(IconStone, _rewards.Stone,
                (int)GlobalContext.Current.Plunder.GainResource.Stone);
            IconSteel.gameObject.SetActive(false);
            IconMedal.rectTransform.anchoredPosition = IconSteel.rectTransform.anchoredPosition;
        }
        else
        {
            ModifyIconText(IconStone, _rewards.Stone,
                (int)GlobalContext.Current.Plunder.GainResource.Stone);
            ModifyIconText(IconSteel, _rewards.Iron,
                (int)GlobalContext.Current.Plunder.GainResource.Steel);
        }

        // A medal reward of zero hides the medal icon.
        if (_rewards.Medal == 0)
        {
            IconMedal.gameObject.SetActive(false);
        }
        else
        {
            IconMedal.gameObject.SetActive(true);
            ModifyIconText(IconMedal, _rewards.Medal, 0);
        }

        // With headquarters below level 3, neither the bonus text nor the gem bonuses are shown.
        if (NetworkDataAcquisition.LogonUserJson.Headquarters < 3)
        {
            // 主基地不够3级 就不显示 文字显示与宝石掉落
            TextBonusLayer.gameObject.SetActive(false);
            BonusObjects.SetActive(false);
            return;
        }
        else
        {
            BonusObjects.SetActive(true);
        }

        // This is the plunder's own dictionary, so gems added below are also stored in
        // GlobalContext.Current.Plunder.
        var gems = GlobalContext.Current.Plunder.Gems;

        if (gems != null && gems.Count > 0)
        {
            var gemCount = gems.Count(c => c.Value > 0);
            // Tops up to three positive gems with random ids not already present; e.g. one
            // positive gem adds two more, each worth 1 to 3 because Random.Range with ints
            // excludes its upper bound.
            if (gemCount < 3) // 三个框如果不满 补充几个粉
            {
                var gemCache = new List<int>         { 4000001, 4000002, 4000011, 4000021, 4000031, 4000041, 4000012, 4000022, 4000032, 4000042 };
                foreach (var gem in gems)
                {
                    // Every existing key is removed, even one with value zero, so a top-up never
                    // overwrites an existing entry.
                    gemCache.Remove(gem.Key);
                }
                for (var i = 0; i < 3 - gemCount; i++)
                {
                    var index = Random.Range(0, gemCache.Count);
                    gems[gemCache[index]] = Random.Range(1, 4);
                    gemCache.RemoveAt(index);
                }
            }
        }
        else
        {
            gems = new Dictionary<int, int>();
            // Range(0, 100) yields 0 to 99, so values 76 to 99 pass: 24 chances in 100 to roll 1
            // to 3 gems worth 1 or 2 each.
            if (Random.Range(0 , 100) > 75)
            {
                var gemCache = new List<int>() { 4000001, 4000002, 4000011, 4000021, 4000031, 4000041, 4000012, 4000022, 4000032, 4000042 };
                var gemRandom = Random.Range(1, 4);
                for (int i = 0; i < gemRandom; i++)
                {
                    var index = Random.Range(0, gemCache.Count);
                    gems[gemCache[index]] = Random.Range(1, 3);
                    gemCache.RemoveAt(index);
                }
            }
        }

        // Key 1000000 is set to 0 for other players and both AI owner types, and to 1 for any
        // other owner.
        if (GlobalContext.Current.CurrentSelectedBaseUser.OwnerType == OwnerType.OtherPlayer ||
            GlobalContext.Current.CurrentSelectedBaseUser.OwnerType == OwnerType.BossAI
            || GlobalContext.Current.CurrentSelectedBaseUser.OwnerType ==
            OwnerType.DrAI)
        {
            gems[1000000] = 0;
        }
        else
        {
            gems[1000000] = 1;
        }
        
        // A game object is shown only for a positive gem whose name matches its key; if no gem is
        // positive, the whole bonus group is hidden.
        if (gems.Count(c => c.Value > 0) > 0)
        {
            foreach (var gem in gems)
            {
                if (gem.Value <= 0)
                    continue;
                var obj = GemStoneObjects.Find(c => c.name == gem.Key.ToString());
                if (obj == null)
                {
                    continue;
                }
                obj.SetActive(true);
                var text = obj.transform.GetChild(0).GetChild(0).GetComponent<Text>();
                text.text = "+" + gem.Value;
            }

        }
        else
        {
            BonusObjects.SetActive(false);
        }
    }

    /// <summary>
    /// 给物资增添数量
    /// </summary>
    /// <param name="icon"></param>
    /// <param name="count"></param>
    private void ModifyIconText(Image icon, int count, int bonus)
    {
        var index = 0;
        foreach (Transform child in icon.transform)
        {
            Text text = child.GetComponent<UnityEngine.UI.Text>();
            switch (index)
            {
                case 0:
                    text.text = count + (bonus > 0 ? " +<color=#0000ff>" + bonus + "</color>" : string.Empty);
                    break;
                case 1:
                    if (_isShowBonus)
                        child.GetComponent<UnityEngine.UI.Text>().text = "+" + bonus;
                    else
                        child.gameObject.SetActive(false);
                    break;
            }
            index++;
        }
    }

    /// <summary>
    /// Child 0 gets the sprite ArmyIcons[armyType - 2000001], e.g. type 2000003 uses ArmyIcons[2];
    /// child 1 gets the count. index only advances in those two cases, so any later child is
    /// skipped.
    /// </summary>
    private void ModifyArmyCard(Image armyCard, int armyType, int armyCount)
    {
        var index = 0;
        foreach (Transform child in armyCard.transform)
        {
            switch (index)
            {
                case 1:
                    child.gameObject.GetComponent<UnityEngine.UI.Text>().text = armyCount.ToString();
                    index++;
                    break;
                case 0:
                    child.gameObject.GetComponent<UnityEngine.UI.Image>().sprite =
                        ArmyIcons[armyType - 2000001];
                    index++;
                    break;
            }
        }
    }

    /// <summary>
    /// 批量隐藏GameObject
    /// </summary>
    /// <param name="obj"></param>
    private void HideGameObject(params Component[] obj)
    {
        // Deactivates the game object of each component passed in.
        foreach (var o in obj)
        {
            o.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 点击攻击按钮监听
    /// </summary>
    private void BtnAttack_Clicked()
    {
        // Returns without effect while a previous attack request is still pending.
        if (!canAttack)
            return;
        canAttack = false;

        // An active card means at least one troop type, since AddLabel hides the cards of an empty
        // army.
        if (ArmyCards.Count(card => card.gameObject.activeSelf) == 0)
        {
            _warningMessage.NewMessage(DDayLocalization.GetString("You need to train some troops first."), false);
            canAttack = true;
            return;
        }

        // Recomputed here so a level change since AddButtons gives the current price.
        _attackCost =
            NetworkDataAcquisition.VariableConfigs.ExpLevels[
                NetworkDataAcquisition.LogonUserJson.UserBase.Level - 1].AttackCost;

        // Snapshot taken before the dialog; after a confirmed purchase, old minus current is what
        // the exchange spent, and that is sent as the cost.
        ResourceExpress oldResourceExpress = ResourceExpress.CurrentResourceExpress;
        // 攻击别人
        if (GlobalContext.Current.CurrentSelectedBaseUser.OwnerType == OwnerType.OtherPlayer)
        {
            // Attacks on other players pass isnpc false; all other owners take the else branch
            // with isnpc true and reset CombatID to "0" first.
            if (NetworkDataAcquisition.LogonUserJson.UserBase.Gold < _attackCost)
            {
                var caption = DDayLocalization.GetString("Spend Diamonds");
                var goldLack = DDayLocalization.GetString("Buy the missing resources:");
                var lack = _attackCost - NetworkDataAcquisition.LogonUserJson.UserBase.Gold;
                // The gold shortfall is converted to a diamond price for the dialog; e.g. cost 300
                // with 200 gold gives lack 100.
                var diaCount = Expression.GoldExchangeDiamonds(lack);
                ConfirmCanvasController.Confirm(ConfirmAction.GoldLack, caption, goldLack, lack, diaCount,
                    result =>
                    {
                        // Only result "1" keeps the button locked, until the server reply unlocks
                        // it; any other answer unlocks it at once.
                        canAttack = result != "1";
                        if (result == "1")
                        {
                            BeginIslandCombatAction(GlobalContext.Current.CurrentSelectedBaseUser,
                                oldResourceExpress - ResourceExpress.CurrentResourceExpress, false);
                        }
                    });
            }
            else
            {
                // Gold is deducted locally before the request; BeginIslandCombatAction refunds it
                // only for error codes -100006 and -100007.
                NetworkDataAcquisition.LogonUserJson.UserBase.Gold = NetworkDataAcquisition.LogonUserJson.UserBase.Gold - _attackCost;
                BeginIslandCombatAction(GlobalContext.Current.CurrentSelectedBaseUser, new ResourceExpress { Gold = _attackCost },
                    false);
            }
        }
        else
        {
            AttackScene.CombatID = "0";
            if (NetworkDataAcquisition.LogonUserJson.UserBase.Gold < _attackCost)
            {

                var caption = DDayLocalization.GetString("Spend Diamonds");
                var goldLack = DDayLocalization.GetString("Buy the missing resources:");
                var lack = _attackCost - NetworkDataAcquisition.LogonUserJson.UserBase.Gold;
                var diaCount = Expression.GoldExchangeDiamonds(lack);
                ConfirmCanvasController.Confirm(ConfirmAction.GoldLack, caption, goldLack, lack, diaCount,
                       result =>
                       {
                           canAttack = result != "1";
                           if (result == "1")
                           {
                               BeginIslandCombatAction(GlobalContext.Current.CurrentSelectedBaseUser,
                                   oldResourceExpress - ResourceExpress.CurrentResourceExpress, true);
                           }
                       });
            }
            else
            {
                NetworkDataAcquisition.LogonUserJson.UserBase.Gold = NetworkDataAcquisition.LogonUserJson.UserBase.Gold - _attackCost;
                BeginIslandCombatAction(GlobalContext.Current.CurrentSelectedBaseUser, new ResourceExpress { Gold = _attackCost },
                    true);
            }
        }
    }

    /// <summary>
    /// 点击高分榜 .
    /// </summary>
    public void OnButtonHighScoreBoard()
    {
        // Island gestures are disabled while the rank panel is open; the panel is created on first
        // use and then loaded.
        Islands.IslandsGestureDisabled = true;
        if (RankPanel.Instance == null)
            DynamicPanelController.Instance.CreatePanel("RankPanel", CommonRoot.Instance.transform);
        RankPanel.Instance.Load();
    }

    /// <summary>
    /// Sends the island id, the cost and the troop list to the server, then handles the reply on
    /// the main thread so Unity objects can be touched.
    /// </summary>
    private void BeginIslandCombatAction(MapIslandsInfo islandInfo, ResourceExpress cost,  bool isnpc)
    {
        OnlineActionHelper.BeginIslandCombat(islandInfo.IslandId, cost, GetTroopInfo(),
            content => Loom.QueueOnMainThread(() =>
            {
                // Every reply unlocks the attack button, whether it is a success or an error.
                canAttack = true;
                var obj = JsonHelper.ToObjects<BeginIslandCombatResult>(content);
                if (obj.ErrorCode == 0)
                {
                    CombatID = obj.Result.CurrentCombat.Id;
                    // The loot array has ten slots: gold, wood, stone, steel and medal, then five
                    // zeros.
                    islandInfo.CurrentLoot = new[]
                    {
    (int) obj.Result.CurrentCombat.Plunder.Resource.Gold,
    (int) obj.Result.CurrentCombat.Plunder.Resource.Wood,
    (int) obj.Result.CurrentCombat.Plunder.Resource.Stone,
    (int) obj.Result.CurrentCombat.Plunder.Resource.Steel,
    obj.Result.CurrentCombat.Plunder.Medal, 0, 0, 0, 0, 0
};

                    GlobalContext.Current.Plunder = obj.Result.CurrentCombat.Plunder;
                    GlobalContext.Current.IdolTechnologyInfos = obj.Result.TargetTechnology;

                    // Non-player targets skip recording and go straight to the attack scene
                    // through the LoadingCloud scene.
                    if (isnpc)
                    {
                        NeedRecord = false;
                        LoadingCloud.NextScene = WorldSceneController.LoadSceneCheck("AttackScene");
                        Application.LoadLevelAsync("LoadingCloud");
                    }
                    else
                    {
                        NeedRecord = true;
                        var tileId = -1;
                        // Resource island ids are split on '_' and their second part parsed;
                        // int.TryParse leaves 0 on failure, so only non-resource islands keep -1.
                        if (GlobalContext.IslandIsResource(GlobalContext.Current.CurrentSelectedBaseUser.BaseType))
                        {
                            var ids = GlobalContext.Current.CurrentSelectedBaseUser.IslandId.Split('_');
                            int.TryParse(ids[1], out tileId);
                        }
                        LoadingCloud.canCloseCloud = true;
                        Application.LoadLevelAsync("LoadingCloud");
                        if (tileId == -1)
                            AttackOtherPlayer(GlobalContext.Current.CurrentSelectedBaseUser.InvadeId);
                        else
                        {
                            LoadingCloud.NextScene = WorldSceneController.LoadSceneCheck("AttackScene");
                            Application.LoadLevelAsync("LoadingCloud");
                        }
                    }
                }
                else if (obj.ErrorCode == -100006)
                {
                    GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Can't attack! Base owner is online."), false);
                    // Refunds whatever the cost recorded, both gold and diamonds, then refreshes
                    // the user panel.
                    NetworkDataAcquisition.LogonUserJson.UserBase.Gold += (int)cost.Gold;
                    NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds += (int)cost.Diamond;
                    UserInfoPanel.Instance.Refresh();
                }
                else if (obj.ErrorCode == -100007)
                {
                    GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Being Attacked!"), false);
                    NetworkDataAcquisition.LogonUserJson.UserBase.Gold += (int)cost.Gold;
                    NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds += (int)cost.Diamond;
                    UserInfoPanel.Instance.Refresh();
                }
                else
                {
                    // Any other error code shows a retry message and refunds nothing.
                    GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("No response from server,please try again"), false);
                }

            }));
    }

    private void AttackOtherPlayer(int userId)
    {
        // On success the next scene is the attack scene; on failure it is WorldMap2D. Either way
        // the cloud may open.
        NetworkDataAcquisition.GetOtherUserInfo(userId, result1 =>
        {
            LoadingCloud.canOpenCloud = true;
            if (result1)
            {
                LoadingCloud.NextScene = WorldSceneController.LoadSceneCheck("AttackScene");
            }
            else
            {
                LoadingCloud.NextScene = "WorldMap2D";
            }
        });
    }

    /// <summary>
    /// 获取部队数据.
    /// </summary>
    /// <returns></returns>
    private Dictionary<string, int> GetTroopInfo()
    {
        // Returns null when there is no logged-on user data or no troop data.
        if (NetworkDataAcquisition.LogonUserJson == null || NetworkDataAcquisition.LogonUserJson.Troops == null)
        {
            return null;
        }
        var troops = new Dictionary<string, int>();
        foreach (var troop in NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops)
        {
            // Each entry is sent under the key "LandingCraft#" plus key+1, zero amounts included;
            // e.g. key 0 becomes "LandingCraft#1".
            troops.Add("LandingCraft#" + (troop.Key + 1), troop.Value.Amount);
        }
        return troops;
    }
}
