/*
 * Holds one player's profile and resource counters. It also works out, from the logged-on user's
 * buildings and islands and the config tables in NetworkDataAcquisition, each resource's capacity,
 * hourly yield, uncollected amount and protected amount. The Gold, Wood, Stone and Iron setters
 * clamp at zero. Only on the instance that is NetworkDataAcquisition.LogonUserJson.UserBase do
 * they also cap to the matching capacity, raise ResourceUpdateEvent and bump
 * LogonUserJson.Version. The derived getters always read the logged-on user's data, whichever
 * instance they are called on. UpdatePlayerInfo pushes the counters to the server, and
 * SaveBoatTimes/LoadBoatTimes keep the four boat times on the device per user id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer.Requests;

public class UserBase
{
    public int Level
    {
        get { return _level; }
        set { _level = value; }
    }

    /// <summary>
    /// Starts at 1, so a fresh object reports level 1 before any value is assigned.
    /// </summary>
    private int _level = 1;

    public LeaderInfo LeaderInfo { get; set; }

    public float LastInvadeTime { get; set; }

    private string _userName;
    private string _content;
    private int _userExp;
    private int _medal;
    private int _gold;
    public int RefreshDiamondCount;
    public float RefreshDiamondDate;
    public float RefreshDiamondLastTime;
    public TimeInfo timeinfo { get; set; }

    /// <summary>
    /// Collection times for the four resource boats. SaveBoatTimes and LoadBoatTimes store them in
    /// gold, wood, stone, iron order, and BoatStart fills them from island InvadedTime or the
    /// server timestamp.
    /// </summary>
    public int LastCollectGoldBoatTime;

    public int LastCollectWoodBoatTime;

    public int LastCollectStoneBoatTime;

    public int LastCollectIronBoatTime;

    public int LastLoginTime;

    public int LastCheckLogTime;

    public List<ActiveLogMessage> ActiveLogBox;

    public bool RateUs;

    public string LoginUserId;

    public int BossLevel;

    /// <summary>
    /// Raised by the Gold, Wood, Stone and Iron setters only when the value changed and this is the
    /// logged-on user's UserBase. It fires after the cap is applied, so handlers read the stored
    /// amount.
    /// </summary>
    public event Action ResourceUpdateEvent;
    
    public string UserName
    {
        get
        {
            return _userName;
        }
        set
        {
            _userName = value;
        }
    }

    public string Content
    {
        get
        {
            return _content;
        }
        set
        {
            _content = value;
        }
    }

    public int UserExp
    {
        get
        {
            return _userExp;
        }
        set
        {
            _userExp = value;
            // Every assignment bumps the shared version, even one that repeats the current value;
            // Gold and Medal bump it only on a change.
            NetworkDataAcquisition.LogonUserJson.Version++;
        }
    }
    /// <summary>
    /// 玩家当前奖牌
    /// </summary>
    public int Medal
    {
        set
        {
            // The change test and the version bump use the raw value, before the clamp to zero
            // further down.
            if (_medal != value)
            {
                NetworkDataAcquisition.LogonUserJson.Version++;
                _medal = value;
            }
            // TodayMedalMax follows the raw assigned value and only rises. For example, with
            // TodayMedalMax at 50, assigning 60 raises it to 60, while assigning 40 leaves it at
            // 50.
            if (value > this.TodayMedalMax)
            {
                this.TodayMedalMax = value;
            }
            // Negative values end as zero, so assigning -5 stores 0.
            if (_medal < 0)
            {
                _medal = 0;
            }
        }
        get
        {
            return _medal;
        }
    }
    public int Gold
    {
        set
        {
            // Assigning the current value again does nothing: no clamp, no event and no version
            // bump.
            if (_gold != value)
            {
                _gold = value;
                if (_gold < 0)
                {
                    _gold = 0;
                }
                // Other instances stop here, after the zero clamp. They can hold amounts above
                // capacity, and they raise no event and bump no version.
                if (this != NetworkDataAcquisition.LogonUserJson.UserBase)
                {
                    return;
                }
                // A capacity of -1 means buildings or configs are not loaded, and is treated as no
                // cap. For example, capacity 5000 and an assignment of 7200 stores 5000.
                if (_gold > GoldCapacity && GoldCapacity != -1)
                {
                    _gold = GoldCapacity;
                }

                // Fires after clamping and capping, so listeners see the final stored gold.
                OnResourceUpdate();

                NetworkDataAcquisition.LogonUserJson.Version++;
            }
        }
        get { return _gold; }
    }

    private int _wood;
    private int _stone;
    private int _iron;
    private int _diamonds;

    public int VictoryLevel;

    public int VictoryCount;

    public int TodayMedalMax;

    public int YesterdayMedalMax;

    public List<string> BuyGoodsRecords;

    public List<AwardsType> DaliyRewardItems;

    public Dictionary<AwardsType,double> DaliyRewardItemList;

    public VelveNo.DDay.DataModels.ResourceExpress ResourceBoatAmount;

    public bool DailyRewardHasGot;

    /// <summary>
    /// JsonIgnore keeps these derived values out of Newtonsoft.Json output; each read recomputes
    /// them from the logged-on user's data.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public int GoldUnCollectedFromBase
    {
        get
        {
            // Only facilities of type 1000001 that are not upgrading accrue here, so an upgrading
            // one contributes nothing.
            var collectGoldFacilities = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Where(b => b.Type == 1000001 && !b.IsUpgrading).ToArray();

            // Each facility gives its level's GoldPerHour times the seconds since its
            // LastCollectTime, divided by 3600 and truncated per facility. Levels is zero-based,
            // hence Level - 1. For example, 360 per hour over 1800 seconds gives 180.
            return collectGoldFacilities.Sum(b => (int)(NetworkDataAcquisition.BuildingsConfigs[b.Type].Levels[b.Level - 1].GoldPerHour * (GlobalContext.ServerTime.UtcTimestamp - b.LastCollectTime) / 3600f));
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int GoldPerHourFromBase
    {
        get
        {
            // Unlike the uncollected sum, upgrading facilities are included, so the hourly rate
            // stays the same during an upgrade.
            var collectGoldFacilities = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Where(b => b.Type == 1000001).ToArray();

            return collectGoldFacilities.Sum(b => NetworkDataAcquisition.BuildingsConfigs[b.Type].Levels[b.Level - 1].GoldPerHour);
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int GoldPerHourFromFreeIslands
    {
        get
        {
            // Adds the ResourcePerHour of every map island whose OwnerType is Mine and whose
            // BaseType is Gold.
            return NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.Where(zone => zone.OwnerType == OwnerType.Mine && zone.BaseType == BaseType.Gold).Sum(zone => zone.ResourcePerHour);
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int GoldCapacity
    {
        get
        {
            // Returns -1 while buildings or configs are missing; the setters read this as no
            // limit.
            if (NetworkDataAcquisition.LogonUserJson.Buildings == null || NetworkDataAcquisition.BuildingsConfigs == null)
            {
                return -1;
            }

            // The first facility of type 1000000 provides the starting capacity for its level.
            FacilityJson baseFacilityJson = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault(f => f.Type == 1000000);

            var facilities = NetworkDataAcquisition.BuildingsConfigs[baseFacilityJson.Type].Levels[baseFacilityJson.Level - 1].GoldCapacity;

            // Facilities of type 1000009 still being built are skipped; each finished one adds its
            // level's GoldCapacity.
            IEnumerable<FacilityJson> warehouses = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Where(f => f.Type == 1000009 && !f.IsBuilding);

            foreach (FacilityJson warehouse in warehouses)
            {
                // 仓库
                facilities += NetworkDataAcquisition.BuildingsConfigs[warehouse.Type].Levels[warehouse.Level - 1].GoldCapacity;
            }

            // Finished type 1000005 facilities count twice: their capacity goes into the total and
            // also into a separate sum that the technology gain then scales.
            IEnumerable<FacilityJson> trawlerHarbors = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Where(f => f.Type == 1000005 && !f.IsBuilding);

            float trawlerHarborGemAdd = 0;
            foreach (FacilityJson trawlerHarbor in trawlerHarbors)
            {
                facilities += NetworkDataAcquisition.BuildingsConfigs[trawlerHarbor.Type].Levels[trawlerHarbor.Level - 1].GoldCapacity;
                trawlerHarborGemAdd += NetworkDataAcquisition.BuildingsConfigs[trawlerHarbor.Type].Levels[trawlerHarbor.Level - 1].GoldCapacity;
            }
            // The technology level of 5000001 indexes GemTechnologyConfigs directly, not Level -
            // 1. For example, 1000 from type 1000000, 2000 from type 1000005 and a Gain of 0.1
            // give 3000 + 200 = 3200.
            int lvl = NetworkDataAcquisition.LogonUserJson.IdolTechnologyInfos[5000001];
            trawlerHarborGemAdd *= NetworkDataAcquisition.GemTechnologyConfigs[5000001][lvl].Gain;
            // Each part is truncated to int on its own before the two are added, so any fraction
            // of the bonus is dropped.
            return ((int)facilities + (int)trawlerHarborGemAdd);
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int GoldProtected
    {
        get
        {
            // Protection uses only the first finished facility of type 1000009; without one,
            // nothing is protected.
            FacilityJson baseFacilityJson = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault(f => f.Type == 1000009 && !f.IsBuilding);
            if (baseFacilityJson == null)
            {
                return 0;
            }
            var capacity = NetworkDataAcquisition.BuildingsConfigs[baseFacilityJson.Type].Levels[baseFacilityJson.Level - 1].GoldCapacity;
            var prot = NetworkDataAcquisition.BuildingsConfigs[baseFacilityJson.Type].Levels[baseFacilityJson.Level - 1].Protected;

            // Gold up to that facility's GoldCapacity is fully protected; above it, only the
            // Protected fraction of the excess is.
            if (_gold <= capacity)
            {
                return this._gold;
            }
            else
            {
                // For example, capacity 1000, Protected 0.2 and gold 1500 give 1000 + 500 * 0.2 =
                // 1100.
                return (int)(capacity + ((_gold - capacity) * prot));
            }
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int WoodUnCollectedFromBase
    {
        get
        {
            // Same accrual as gold, for facilities of type 1000002 that are not upgrading, using
            // WoodPerHour.
            var collectWoodFacilities = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Where(b => b.Type == 1000002 && !b.IsUpgrading).ToArray();

            return collectWoodFacilities.Sum(b => (int)(NetworkDataAcquisition.BuildingsConfigs[b.Type].Levels[b.Level - 1].WoodPerHour * (GlobalContext.ServerTime.UtcTimestamp - b.LastCollectTime) / 3600f));
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int WoodPerHourFromBase
    {
        get
        {
            // Includes upgrading type 1000002 facilities, matching the gold rate rule.
            var collectWoodFacilities = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Where(b => b.Type == 1000002).ToArray();

            return collectWoodFacilities.Sum(b => NetworkDataAcquisition.BuildingsConfigs[b.Type].Levels[b.Level - 1].WoodPerHour);
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int WoodPerHourFromResourceIslands
    {
        get
        {
            // Adds the ResourcePerHour of every Mine island whose BaseType is Wood.
            return NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.Where(zone => zone.OwnerType == OwnerType.Mine && zone.BaseType == BaseType.Wood).Sum(zone => zone.ResourcePerHour);
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int WoodCapacity
    {
        get
        {
            if (NetworkDataAcquisition.LogonUserJson.Buildings == null || NetworkDataAcquisition.BuildingsConfigs == null)
            {
                return -1;
            }

            FacilityJson baseFacilityJson = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault(f => f.Type == 1000000);
            // Wood capacity starts from the WoodCapacity of the first type 1000000 facility's
            // level, then finished type 1000009 facilities add theirs.
            var facilities = NetworkDataAcquisition.BuildingsConfigs[baseFacilityJson.Type].Levels[baseFacilityJson.Level - 1].WoodCapacity;

            IEnumerable<FacilityJson> warehouses = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Where(f => f.Type == 1000009 && !f.IsBuilding);

            foreach (FacilityJson warehouse in warehouses)
            {
                // 仓库
                facilities += NetworkDataAcquisition.BuildingsConfigs[warehouse.Type].Levels[warehouse.Level - 1].WoodCapacity;
            }

            // Finished type 1000006 facilities add WoodCapacity to the total and to the bonus sum
            // that technology 5000002 scales.
            IEnumerable<FacilityJson> crionHarbors = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Where(f => f.Type == 1000006 && !f.IsBuilding);

            float crionHarborGemAdd = 0;
            foreach (FacilityJson crionHarbor in crionHarbors)
            {
                facilities += NetworkDataAcquisition.BuildingsConfigs[crionHarbor.Type].Levels[crionHarbor.Level - 1].WoodCapacity;
                crionHarborGemAdd += NetworkDataAcquisition.BuildingsConfigs[crionHarbor.Type].Levels[crionHarbor.Level - 1].WoodCapacity;
            }
            // Works as in gold: the level indexes directly, and the two parts are truncated
            // separately.
            int lvl = NetworkDataAcquisition.LogonUserJson.IdolTechnologyInfos[5000002];
            crionHarborGemAdd *= NetworkDataAcquisition.GemTechnologyConfigs[5000002][lvl].Gain;
            return ((int)facilities + (int)crionHarborGemAdd);
        }
    }


    [Newtonsoft.Json.JsonIgnore]
    public int WoodProtected
    {
        get
        {
            // As for gold, only the first finished type 1000009 facility's WoodCapacity and
            // Protected fraction decide how much wood is kept.
            FacilityJson baseFacilityJson = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault(f => f.Type == 1000009 && !f.IsBuilding);
            if (baseFacilityJson == null)
            {
                return 0;
            }
            var capacity = NetworkDataAcquisition.BuildingsConfigs[baseFacilityJson.Type].Levels[baseFacilityJson.Level - 1].WoodCapacity;
            var prot = NetworkDataAcquisition.BuildingsConfigs[baseFacilityJson.Type].Levels[baseFacilityJson.Level - 1].Protected;

            // For example, capacity 800, Protected 0.5 and wood 1000 give 800 + 200 * 0.5 = 900.
            if (_wood <= capacity)
            {
                return this._wood;
            }
            else
            {
                return (int)(capacity + ((_wood - capacity) * prot));
            }
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public bool HaveStoneStorage
    {
        get
        {
            FacilityJson baseFacilityJson = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault(f => f.Type == 1000000);
            if (baseFacilityJson == null)
            {
                return false;
            }
            // Reads BaseConfigs rather than BuildingsConfigs. Stone counts as storable once the
            // type 1000000 level's StoneCapacity is above zero; with no such facility the result
            // is false.
            return NetworkDataAcquisition.BaseConfigs[1000000].Levels[baseFacilityJson.Level - 1].StoneCapacity > 0;
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int StoneUnCollectedFromBase
    {
        get
        {
            // Uncollected stone from type 1000003 facilities that are not upgrading, prorated per
            // second from StonePerHour.
            var collectStoneFacilities = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Where(b => b.Type == 1000003 && !b.IsUpgrading).ToArray();
            return collectStoneFacilities.Sum(b => (int)(NetworkDataAcquisition.BuildingsConfigs[b.Type].Levels[b.Level - 1].StonePerHour * (GlobalContext.ServerTime.UtcTimestamp - b.LastCollectTime) / 3600f));
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int StonePerHourFromBase
    {
        get
        {
            // Includes upgrading type 1000003 facilities.
            var collectStoneFacilities = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Where(b => b.Type == 1000003).ToArray();

            return collectStoneFacilities.Sum(b => NetworkDataAcquisition.BuildingsConfigs[b.Type].Levels[b.Level - 1].StonePerHour);
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int StonePerHourFromResourceIslands
    {
        get
        {
            // Adds the ResourcePerHour of every Mine island whose BaseType is Stone.
            return NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.Where(zone => zone.OwnerType == OwnerType.Mine && zone.BaseType == BaseType.Stone).Sum(zone => zone.ResourcePerHour);
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int StoneCapacity
    {
        get
        {
            if (NetworkDataAcquisition.LogonUserJson.Buildings == null || NetworkDataAcquisition.BuildingsConfigs == null)
            {
                return -1;
            }

            // Starts from the type 1000000 level's StoneCapacity, which HaveStoneStorage also
            // tests above zero.
            FacilityJson baseFacilityJson = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault(f => f.Type == 1000000);
            var baseCapacity = NetworkDataAcquisition.BuildingsConfigs[baseFacilityJson.Type].Levels[baseFacilityJson.Level - 1].StoneCapacity;

            IEnumerable<FacilityJson> warehouses = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Where(f => f.Type == 1000009 && !f.IsBuilding);

            foreach (FacilityJson warehouse in warehouses)
            {
                // 仓库
                baseCapacity += NetworkDataAcquisition.BuildingsConfigs[warehouse.Type].Levels[warehouse.Level - 1].StoneCapacity;
            }

            // Finished type 1000007 facilities add StoneCapacity to the total and to the bonus
            // scaled by technology 5000003.
            IEnumerable<FacilityJson> stoneDepot = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Where(f => f.Type == 1000007 && !f.IsBuilding);

            float stoneDepotGemAdd = 0;
            foreach (FacilityJson stone in stoneDepot)
            {
                baseCapacity += NetworkDataAcquisition.BuildingsConfigs[stone.Type].Levels[stone.Level - 1].StoneCapacity;
                stoneDepotGemAdd += NetworkDataAcquisition.BuildingsConfigs[stone.Type].Levels[stone.Level - 1].StoneCapacity;
            }
            int lvl = NetworkDataAcquisition.LogonUserJson.IdolTechnologyInfos[5000003];
            stoneDepotGemAdd *= NetworkDataAcquisition.GemTechnologyConfigs[5000003][lvl].Gain;
            return ((int)baseCapacity + (int)stoneDepotGemAdd);
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int StoneProtected
    {
        get
        {
            FacilityJson baseFacilityJson = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault(f => f.Type == 1000009 && !f.IsBuilding);
            if (baseFacilityJson == null)
            {
                return 0;
            }
            // Same split as gold: stone up to capacity is fully kept, and only the Protected
            // fraction of the rest.
            var capacity = NetworkDataAcquisition.BuildingsConfigs[baseFacilityJson.Type].Levels[baseFacilityJson.Level - 1].StoneCapacity;
            var prot = NetworkDataAcquisition.BuildingsConfigs[baseFacilityJson.Type].Levels[baseFacilityJson.Level - 1].Protected;

            if (_stone <= capacity)
            {
                return this._stone;
            }
            else
            {
                return (int)(capacity + ((_stone - capacity) * prot));
            }
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public bool HaveIronStorage
    {
        get
        {
            FacilityJson baseFacilityJson = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault(f => f.Type == 1000000);
            if (baseFacilityJson == null)
            {
                return false;
            }
            // Tests IronCapacity of the type 1000000 level in BaseConfigs; with no such facility
            // the result is false.
            return NetworkDataAcquisition.BaseConfigs[1000000].Levels[baseFacilityJson.Level - 1].IronCapacity > 0;
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int IronUnCollectedFromBase
    {
        get
        {
            // Uncollected iron from type 1000004 facilities that are not upgrading, prorated per
            // second from IronPerHour.
            var collectIronFacilities = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Where(b => b.Type == 1000004 && !b.IsUpgrading).ToArray();
            return collectIronFacilities.Sum(b => (int)(NetworkDataAcquisition.BuildingsConfigs[b.Type].Levels[b.Level - 1].IronPerHour * (GlobalContext.ServerTime.UtcTimestamp - b.LastCollectTime) / 3600f));
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int IronPerHourFromBase
    {
        get
        {
            // Includes upgrading type 1000004 facilities.
            var collectIronFacilities = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Where(b => b.Type == 1000004).ToArray();
            return collectIronFacilities.Sum(b => NetworkDataAcquisition.BuildingsConfigs[b.Type].Levels[b.Level - 1].IronPerHour);
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int IronPerHourFromResourceIslands
    {
        get
        {
            // Adds the ResourcePerHour of every Mine island whose BaseType is Iron.
            return NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.Where(zone => zone.OwnerType == OwnerType.Mine && zone.BaseType == BaseType.Iron).Sum(zone => zone.ResourcePerHour);
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int IronCapacity
    {
        get
        {
            if (NetworkDataAcquisition.LogonUserJson.Buildings == null || NetworkDataAcquisition.BuildingsConfigs == null)
            {
                return -1;
            }
            FacilityJson baseFacilityJson = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault(f => f.Type == 1000000);
            // Starts from the type 1000000 level's IronCapacity; finished type 1000009 facilities
            // then add theirs.
            var baseCapacity = NetworkDataAcquisition.BuildingsConfigs[baseFacilityJson.Type].Levels[baseFacilityJson.Level - 1].IronCapacity;

            IEnumerable<FacilityJson> warehouses = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Where(f => f.Type == 1000009 && !f.IsBuilding);
            foreach (FacilityJson warehouse in warehouses)
            {
                // 仓库
                baseCapacity += NetworkDataAcquisition.BuildingsConfigs[warehouse.Type].Levels[warehouse.Level - 1].IronCapacity;
            }

            // Finished type 1000008 facilities add IronCapacity to the total and to the bonus
            // scaled by technology 5000004.
            IEnumerable<FacilityJson> iron = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Where(f => f.Type == 1000008 && !f.IsBuilding);

            float ironGemAdd = 0;
            foreach (FacilityJson it in iron)
            {
                baseCapacity += NetworkDataAcquisition.BuildingsConfigs[it.Type].Levels[it.Level - 1].IronCapacity;
                ironGemAdd += NetworkDataAcquisition.BuildingsConfigs[it.Type].Levels[it.Level - 1].IronCapacity;
            }
            int lvl = NetworkDataAcquisition.LogonUserJson.IdolTechnologyInfos[5000004];
            ironGemAdd *= NetworkDataAcquisition.GemTechnologyConfigs[5000004][lvl].Gain;
            return ((int)baseCapacity + (int)ironGemAdd);
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int IronProtected
    {
        get
        {
            // As for the other resources, the first finished type 1000009 facility decides how
            // much iron is protected.
            FacilityJson baseFacilityJson = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault(f => f.Type == 1000009 && !f.IsBuilding);
            if (baseFacilityJson == null)
            {
                return 0;
            }
            var capacity = NetworkDataAcquisition.BuildingsConfigs[baseFacilityJson.Type].Levels[baseFacilityJson.Level - 1].IronCapacity;
            var prot = NetworkDataAcquisition.BuildingsConfigs[baseFacilityJson.Type].Levels[baseFacilityJson.Level - 1].Protected;

            if (_iron <= capacity)
            {
                return this._iron;
            }
            else
            {
                return (int)(capacity + ((_iron - capacity) * prot));
            }
        }
    }

    public int Wood
    {
        get
        {
            return _wood;
        }
        set
        {
            // Same flow as Gold: ignore a repeated value, clamp at zero, stop unless logged-on,
            // cap to WoodCapacity unless it is -1, then fire the event and bump the version.
            if (_wood != value)
            {
                _wood = value;
                if (_wood < 0)
                {
                    _wood = 0;
                }
                if (this != NetworkDataAcquisition.LogonUserJson.UserBase)
                {
                    return;
                }
                if (_wood > WoodCapacity && WoodCapacity != -1)
                {
                    _wood = WoodCapacity;
                }

                OnResourceUpdate();

                NetworkDataAcquisition.LogonUserJson.Version++;
            }
        }
    }

    public int Stone
    {
        get
        {
            return _stone;
        }
        set
        {
            // Same flow as Gold, capped by StoneCapacity.
            if (_stone != value)
            {
                _stone = value;
                if (_stone < 0)
                {
                    _stone = 0;
                }
                if (this != NetworkDataAcquisition.LogonUserJson.UserBase)
                {
                    return;
                }
                if (_stone > StoneCapacity && StoneCapacity != -1)
                {
                    _stone = StoneCapacity;
                }

                OnResourceUpdate();

                NetworkDataAcquisition.LogonUserJson.Version++;
            }
        }
    }

    public int Iron
    {
        get { return _iron; }
        set
        {
            // Same flow as Gold, capped by IronCapacity.
            if (_iron != value)
            {
                _iron = value;
                if (_iron < 0)
                {
                    _iron = 0;
                }
                if (this != NetworkDataAcquisition.LogonUserJson.UserBase)
                {
                    return;
                }
                if (_iron > IronCapacity && IronCapacity != -1)
                {
                    _iron = IronCapacity;
                }
                
                OnResourceUpdate();

                NetworkDataAcquisition.LogonUserJson.Version++;
            }
        }
    }

    public int Diamonds
    {
        get
        {
            return _diamonds;
        }
        set
        {
            if (_diamonds != value)
            {
                // Diamonds have no clamp, cap or event; only a change bumps the version.
                NetworkDataAcquisition.LogonUserJson.Version++;
                _diamonds = value;
            }
        }
    }

    public int MaxVillagers
    {
        get
        {
            // Reads never go below 1 and writes are capped at 3, so the value seen is between 1
            // and 3. For example, assigning 5 stores 3, and assigning 0 stores 0 but reads as 1.
            return Math.Max(1, _maxVillagers);
        }
        set
        {
            _maxVillagers = Math.Min(3, value);
        }
    }

    public int BusyVillagers
    {
        get
        {
            // Each facility that is building or upgrading occupies one villager.
            return NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Count(f => f.IsBuilding || f.IsUpgrading);
        }
    }

    public bool CanBuildOrUpgrade
    {
        get
        {
            // For example, with MaxVillagers 2 and one upgrade running, another job may start;
            // with two running, none may.
            return BusyVillagers < MaxVillagers;
        }
    }
    internal void UpdatePlayerInfo()
    {
        // The getters are read at send time, so the request carries the values as last stored
        // after clamping and capping.
        GlobalContext.DDayNetClient.SendCommand(GameServer.DDayCommand.CollectResource, new UpdatePlayerInfoRequest()
        {
            Name = this.UserName,
            Country = GlobalContext.Current.Country,
            Gold = Gold,
            Level = Level,
            Medal = Medal,
            Iron = Iron,
            Wood = Wood,
            Stone = Stone,
            Diamonds = Diamonds
        }, null);
    }

    internal void UpdateName(string username)
    {
        this.UserName = username;
        // The UserName setter does not bump the version, so renaming does it here.
        NetworkDataAcquisition.LogonUserJson.Version++;
    }

    /// <summary>
    /// Keeps on the device when each resource boat was last emptied, for the player's next sessions.
    /// </summary>
    internal void SaveBoatTimes(string userId)
    {
        // The user id in the key gives each account on the device its own entry. The array order
        // is the order LoadBoatTimes indexes.
        Persistence.Save("BoatTimes" + userId, new[] { LastCollectGoldBoatTime, LastCollectWoodBoatTime, LastCollectStoneBoatTime, LastCollectIronBoatTime });
    }

    /// <summary>
    /// Reads when each resource boat was last emptied, as the device kept it; a boat whose clock the device does not
    /// hold starts from when the last island of its resource was taken, or from now when that is unknown.
    /// </summary>
    internal void LoadBoatTimes(string userId)
    {
        // When Get yields null, four zeros stand in, so every boat falls back to BoatStart.
        int[] times = Persistence.Get<int[]>("BoatTimes" + userId) ?? new int[4];
        // Only positive stored times are kept; zero or negative values fall back to BoatStart.
        LastCollectGoldBoatTime = times[0] > 0 ? times[0] : BoatStart(BaseType.Gold);
        LastCollectWoodBoatTime = times[1] > 0 ? times[1] : BoatStart(BaseType.Wood);
        LastCollectStoneBoatTime = times[2] > 0 ? times[2] : BoatStart(BaseType.Stone);
        LastCollectIronBoatTime = times[3] > 0 ? times[3] : BoatStart(BaseType.Iron);
    }

    static int BoatStart(BaseType type)
    {
        // Takes the latest InvadedTime among this player's islands of the given type.
        // DefaultIfEmpty(0) makes Max return 0 instead of throwing when there are none; for
        // example, islands taken at 100 and 250 give 250.
        int taken = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.Where(zone => zone.OwnerType == OwnerType.Mine && zone.BaseType == type).Select(zone => zone.InvadedTime).DefaultIfEmpty(0).Max();
        // A result of 0 (no island, or no recorded time) starts the boat clock at the current
        // server time.
        return taken > 0 ? taken : GlobalContext.ServerTime.UtcTimestamp;
    }

    /// <summary>
    /// Starts at 1, the same floor MaxVillagers applies on read.
    /// </summary>
    private int _maxVillagers = 1;


    private void OnResourceUpdate()
    {
        // Skips the call when no handler is subscribed.
        if (this.ResourceUpdateEvent != null)
            this.ResourceUpdateEvent.Invoke();
    }
}
