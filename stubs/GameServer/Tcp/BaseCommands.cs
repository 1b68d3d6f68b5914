// Stand-in for the game server, the commands on the player's own base: buildings, researches, troops, workers, gems,
// idols, rewards, the guide. The client is authoritative for costs: what it reports as Cost is taken, what it reports
// as Resource is added.
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using VelveNo.DDay.DataModels;

namespace DDay.Server
{
    public partial class CommandProcessor
    {
        // ---- time passing ----

        /// <summary>
        /// Applies what finished by now: constructions, upgrades and researches (level +1, experience), trained troops,
        /// produced gems; then the level ups the experience gives (VariableConfig.ExpLevels, as UserInfoPanel does).
        /// </summary>
        void Settle(PlayerStaticInfo info, double now)
        {
            foreach (var pair in PlayerObjects.Buildings(info).ToList())
            {
                var building = pair.Key;
                if (building.CreateCompleteTime != null && building.CreateCompleteTime.Value <= now)
                {
                    PlayerObjects.SetGatherTime(building, building.CreateCompleteTime.Value);
                    building.CreateCompleteTime = null;
                    info.Exp += Configs.BuildingXp(pair.Value, 0);
                }
                int level;
                double? upgradeEnd;
                if (PlayerObjects.GetUpgrade(building, out level, out upgradeEnd) && upgradeEnd != null && upgradeEnd.Value <= now)
                {
                    PlayerObjects.SetGatherTime(building, upgradeEnd.Value);
                    FinishUpgrade(info, building, pair.Value, false);
                }
                var craft = building as LandingCraft;
                if (craft != null && craft.CreatingQueue != null)
                {
                    var done = craft.CreatingQueue.Count(t => t <= now);
                    craft.ReadyCount += done;
                    craft.CreatingQueue.RemoveAll(t => t <= now);
                }
            }
            foreach (var pair in PlayerObjects.ResearchesOf(info).ToList())
            {
                if (pair.Key.UpgradeCompleteTime != null && pair.Key.UpgradeCompleteTime.Value <= now)
                    FinishUpgrade(info, pair.Key, pair.Value, true);
            }
            while (info.ProductGemstoneLine != null && info.ProductGemstoneLine.Count > 0 && info.ProductGemstoneLine[0].EndTime <= now)
            {
                AddGems(info, info.ProductGemstoneLine[0].Id, 1);
                info.ProductGemstoneLine.RemoveAt(0);
            }
            for (var need = Configs.ExpToLeave(info.Level); need > 0 && info.Exp >= need; need = Configs.ExpToLeave(info.Level))
            {
                info.Exp -= need;
                info.Level++;
            }
        }

        /// <summary>Level +1 of a building or research, with the experience of the level reached; a producer starts anew.</summary>
        void FinishUpgrade(PlayerStaticInfo info, DDayObject item, int type, bool research)
        {
            int level;
            double? upgradeEnd;
            PlayerObjects.GetUpgrade(item, out level, out upgradeEnd);
            level = Math.Max(1, level);
            info.Exp += research ? Configs.ResearchXp(type, level) : Configs.BuildingXp(type, level);
            PlayerObjects.SetUpgrade(item, level + 1, null);
        }

        // ---- buildings ----

        /// <summary>{"ObjectId":"Class#n","Cost","Position","ClientTime"}: a new building of that class, under construction.</summary>
        Reply Create(PlayerStaticInfo info, JObject request, double now)
        {
            var objectId = Str(request, "ObjectId");
            if (string.IsNullOrEmpty(objectId))
                return Error((int)DDayError.Unknown, "no ObjectId");
            int existingType;
            if (PlayerObjects.FindBuilding(info, objectId, out existingType) != null)
                return Error((int)DDayError.Unknown, objectId + " exists");
            var hash = objectId.IndexOf('#');
            var listName = PlayerObjects.ListOfClass(hash < 0 ? objectId : objectId.Substring(0, hash));
            if (listName == null)
                return Error((int)DDayError.Unknown, "no building class for " + objectId);
            var type = PlayerObjects.BuildingLists[listName];
            var cost = Resources(request, "Cost");
            var clientTime = Double(request, "ClientTime", now);
            var list = PlayerObjects.List(info, listName);
            var building = (DDayObject)Activator.CreateInstance(list.GetType().GetGenericArguments()[0]);
            building.Id = objectId;
            PlayerObjects.SetUpgrade(building, 1, null);
            var position = request["Position"] as JObject;
            PlayerObjects.SetPosition(building, position == null ? 0 : Double(position, "x"), position == null ? 0 : Double(position, "y"), position == null ? 0 : Double(position, "z"));
            PlayerObjects.SetGatherTime(building, clientTime);
            var buildTime = Configs.UpgradeTime(type, 0);
            building.CreateCompleteTime = clientTime + buildTime;
            list.Add(building);
            Spend(info, cost);
            return Ok(null, string.Format("{0} (type {1}) ready in {2} s, cost {3}", objectId, type, buildTime, Describe(cost)));
        }

        /// <summary>{"ResourceId","Cost"}: the tree or stone is removed.</summary>
        Reply RemoveNaturalResource(PlayerStaticInfo info, JObject request)
        {
            var resourceId = Int(request, "ResourceId", -1);
            var resource = PlayerObjects.FindNaturalResource(info, resourceId);
            if (resource == null || resource.Removed)
                return Error((int)DDayError.Unknown, "no natural resource " + resourceId);
            var cost = Resources(request, "Cost");
            resource.Removed = true;
            Spend(info, cost);
            AddAchievement(info, "RemoveStuff", 1);
            return Ok(null, string.Format("{0}#{1} removed, cost {2}", resource.ClassName, resourceId, Describe(cost)));
        }

        /// <summary>
        /// {"ObjectId","ClientTime"}: a construction is undone (the building goes), an upgrade or research stops, a landing
        /// craft's troops in training are dismissed. As the client does, half the wood, stone and iron of a construction or
        /// upgrade comes back, half the gold of a research, all the gold of the troops.
        /// </summary>
        Reply Cancel(PlayerStaticInfo info, JObject request)
        {
            var objectId = Str(request, "ObjectId");
            var research = objectId == null ? null : PlayerObjects.Researches.ContainsKey(objectId) ? PlayerObjects.Research(info, objectId) : null;
            ResourceExpress refund;
            if (research != null)
            {
                if (research.UpgradeCompleteTime == null)
                    return Error((int)DDayError.Unknown, objectId + " is not being researched");
                research.UpgradeCompleteTime = null;
                refund = ResourceExpress.From(Math.Floor(Configs.ResearchCost(PlayerObjects.Researches[objectId], Math.Max(1, research.Level)) * 0.5), 0, 0, 0, 0);
                Gain(info, refund);
                return Ok(null, objectId + " research cancelled, refund " + Describe(refund));
            }
            int type;
            var building = PlayerObjects.FindBuilding(info, objectId, out type);
            if (building == null)
                return Error((int)DDayError.Unknown, "no building " + objectId);
            int level;
            double? upgradeEnd;
            PlayerObjects.GetUpgrade(building, out level, out upgradeEnd);
            level = Math.Max(1, level);
            if (building.CreateCompleteTime != null)
            {
                PlayerObjects.RemoveBuilding(info, building);
                refund = Half(Configs.UpgradeCost(type, 0));
                Gain(info, refund);
                return Ok(null, objectId + " construction cancelled, refund " + Describe(refund));
            }
            if (upgradeEnd != null)
            {
                PlayerObjects.SetUpgrade(building, level, null);
                refund = Half(Configs.UpgradeCost(type, level));
                Gain(info, refund);
                return Ok(null, objectId + " upgrade cancelled, refund " + Describe(refund));
            }
            var craft = building as LandingCraft;
            int troopType;
            if (craft == null || craft.CreatingQueue == null || craft.CreatingQueue.Count == 0 || craft.ForceId == null || !PlayerObjects.Researches.TryGetValue(craft.ForceId, out troopType))
                return Error((int)DDayError.Unknown, objectId + " is not being built, upgraded or loaded");
            var troopLevel = Math.Max(1, PlayerObjects.Research(info, craft.ForceId).Level);
            refund = ResourceExpress.From(Configs.TrainingCost(troopType, troopLevel - 1) * craft.CreatingQueue.Count, 0, 0, 0, 0);
            var dismissed = craft.CreatingQueue.Count;
            craft.CreatingQueue.Clear();
            Gain(info, refund);
            return Ok(null, string.Format("{0} {1} {2} in training dismissed, refund {3}", objectId, dismissed, craft.ForceId, Describe(refund)));
        }

        /// <summary>Half of each resource, rounded down.</summary>
        static ResourceExpress Half(ResourceExpress r)
        {
            return ResourceExpress.From(Math.Floor(r.Gold * 0.5), Math.Floor(r.Wood * 0.5), Math.Floor(r.Stone * 0.5), Math.Floor(r.Steel * 0.5), 0);
        }

        /// <summary>
        /// {"ObjectId","Cost","CollectTime","ResourceTime","CompleteImmediately","Resource","ClientTime"}: a building or
        /// research (ObjectId MissileSkill, InfantryForce, ...) starts its next level, or reaches it at once.
        /// </summary>
        Reply Upgrade(PlayerStaticInfo info, JObject request, double now)
        {
            var objectId = Str(request, "ObjectId");
            var cost = Resources(request, "Cost");
            var collected = Resources(request, "Resource");
            var immediately = Bool(request, "CompleteImmediately");
            var clientTime = Double(request, "ClientTime", now);
            DDayObject item;
            int type;
            bool research = objectId != null && PlayerObjects.Researches.TryGetValue(objectId, out type);
            if (research)
            {
                item = PlayerObjects.Research(info, objectId);
                type = PlayerObjects.Researches[objectId];
            }
            else
            {
                item = PlayerObjects.FindBuilding(info, objectId, out type);
                if (item == null)
                    return Error((int)DDayError.Unknown, "no building " + objectId);
            }
            int level;
            double? upgradeEnd;
            if (!PlayerObjects.GetUpgrade(item, out level, out upgradeEnd))
                return Error((int)DDayError.Unknown, objectId + " has no levels");
            if (upgradeEnd != null || item.CreateCompleteTime != null)
                return Error((int)DDayError.Unknown, objectId + " is busy");
            level = Math.Max(1, level);
            if (!(research ? Configs.ResearchLevelExists(type, level) : Configs.BuildingLevelExists(type, level)))
                return Error((int)DDayError.Unknown, string.Format("{0} has no level {1} in the configs", objectId, level + 1));
            Spend(info, cost);
            collected.Diamond = 0;
            Gain(info, collected);
            var collectTime = Double(request, "CollectTime");
            if (collectTime > 0)
                PlayerObjects.SetGatherTime(item, collectTime);
            var seconds = research ? Configs.ResearchTime(type, level) : Configs.UpgradeTime(type, level);
            if (immediately || seconds <= 0)
            {
                PlayerObjects.SetGatherTime(item, clientTime);
                FinishUpgrade(info, item, type, research);
                return Ok(null, string.Format("{0} level {1} -> {2} at once, cost {3}", objectId, level, level + 1, Describe(cost)));
            }
            PlayerObjects.SetUpgrade(item, level, clientTime + seconds);
            return Ok(null, string.Format("{0} level {1} -> {2} in {3} s, cost {4}", objectId, level, level + 1, seconds, Describe(cost)));
        }

        /// <summary>
        /// {"ObjectIds","Cost","ClientTime"}: constructions, upgrades, researches and troop trainings finish now; the
        /// producers among the buildings start producing anew, as the client has it.
        /// </summary>
        Reply CompleteIt(PlayerStaticInfo info, JObject request, double now)
        {
            var clientTime = Double(request, "ClientTime", now);
            var ids = request["ObjectIds"] as JArray;
            if (ids == null || ids.Count == 0)
                return Error((int)DDayError.Unknown, "no ObjectIds");
            var cost = Resources(request, "Cost");
            var done = new List<string>();
            foreach (var token in ids)
            {
                var objectId = token.ToString();
                int type;
                DDayObject item;
                bool research = PlayerObjects.Researches.TryGetValue(objectId, out type);
                item = research ? PlayerObjects.Research(info, objectId) : PlayerObjects.FindBuilding(info, objectId, out type);
                if (item == null)
                    return Error((int)DDayError.Unknown, "no object " + objectId);
                if (item.CreateCompleteTime != null)
                {
                    PlayerObjects.SetGatherTime(item, clientTime);
                    item.CreateCompleteTime = null;
                    info.Exp += Configs.BuildingXp(type, 0);
                    done.Add(objectId + " built");
                    continue;
                }
                int level;
                double? upgradeEnd;
                if (PlayerObjects.GetUpgrade(item, out level, out upgradeEnd) && upgradeEnd != null)
                {
                    PlayerObjects.SetGatherTime(item, clientTime);
                    FinishUpgrade(info, item, type, research);
                    done.Add(objectId + " level " + (Math.Max(1, level) + 1));
                }
                var craft = item as LandingCraft;
                if (craft != null && craft.CreatingQueue != null && craft.CreatingQueue.Count > 0)
                {
                    done.Add(objectId + " +" + craft.CreatingQueue.Count + " troops");
                    craft.ReadyCount += craft.CreatingQueue.Count;
                    craft.CreatingQueue.Clear();
                }
            }
            Spend(info, cost);
            return Ok(null, string.Join(", ", done) + ", cost " + Describe(cost));
        }

        /// <summary>{"ObjectId","CollectTime","ResourceTime","Resource","ClientTime"}: what a producer made is added.</summary>
        Reply Gather(PlayerStaticInfo info, JObject request)
        {
            var objectId = Str(request, "ObjectId");
            int type;
            var building = PlayerObjects.FindBuilding(info, objectId, out type);
            if (building == null)
                return Error((int)DDayError.Unknown, "no building " + objectId);
            var resource = Resources(request, "Resource");
            resource.Diamond = 0;
            Gain(info, resource);
            PlayerObjects.SetGatherTime(building, Double(request, "CollectTime", GameWorld.Now()));
            return Ok(null, objectId + " gathered " + Describe(resource));
        }

        /// <summary>{"ObjectId","Position"}</summary>
        Reply Move(PlayerStaticInfo info, JObject request)
        {
            var objectId = Str(request, "ObjectId");
            int type;
            var building = PlayerObjects.FindBuilding(info, objectId, out type);
            var position = request["Position"] as JObject;
            if (building == null || position == null)
                return Error((int)DDayError.Unknown, "no building " + objectId);
            PlayerObjects.SetPosition(building, Double(position, "x"), Double(position, "y"), Double(position, "z"));
            return Ok(null, string.Format("{0} to {1},{2}", objectId, position["x"], position["y"]));
        }

        /// <summary>
        /// {"LandingCraftIds","ForceIds","Counts","Cost","CompleteImmediately"}: troops are trained on each landing craft
        /// (queued one after the other by TroopsConfig.TrainingTime, or ready at once); a craft given another troop
        /// type loses the troops it had.
        /// </summary>
        Reply CreateForce(PlayerStaticInfo info, JObject request, double now)
        {
            var crafts = request["LandingCraftIds"] as JArray;
            var forces = request["ForceIds"] as JArray;
            var counts = request["Counts"] as JArray;
            if (crafts == null || forces == null || counts == null || crafts.Count != forces.Count || crafts.Count != counts.Count)
                return Error((int)DDayError.Unknown, "LandingCraftIds, ForceIds and Counts do not match");
            var immediately = Bool(request, "CompleteImmediately");
            var notes = new List<string>();
            for (var i = 0; i < crafts.Count; i++)
            {
                int type;
                var craft = PlayerObjects.FindBuilding(info, crafts[i].ToString(), out type) as LandingCraft;
                var forceId = forces[i].ToString();
                int troopType;
                if (craft == null || !forceId.EndsWith("Force", StringComparison.Ordinal) || !PlayerObjects.Researches.TryGetValue(forceId, out troopType))
                    return Error((int)DDayError.Unknown, "cannot train " + forceId + " on " + crafts[i]);
                if (craft.CreatingQueue == null)
                    craft.CreatingQueue = new List<double>();
                if (craft.ForceId != forceId)
                {
                    craft.ForceId = forceId;
                    craft.ReadyCount = 0;
                    craft.CreatingQueue.Clear();
                }
                var count = (int)counts[i];
                var trainingTime = Configs.TrainingTime(troopType);
                if (immediately || trainingTime <= 0)
                {
                    craft.ReadyCount += count;
                }
                else
                {
                    var end = craft.CreatingQueue.Count > 0 ? Math.Max(now, craft.CreatingQueue.Max()) : now;
                    for (var k = 0; k < count; k++)
                    {
                        end += trainingTime;
                        craft.CreatingQueue.Add(end);
                    }
                }
                notes.Add(string.Format("{0} +{1} {2}", craft.Id, count, forceId));
            }
            var cost = Resources(request, "Cost");
            Spend(info, cost);
            return Ok(null, string.Join(", ", notes) + (immediately ? " at once" : string.Empty) + ", cost " + Describe(cost));
        }

        /// <summary>{"Resource"}: resources the client collected (resource boats, a resource island's trees) are added.</summary>
        Reply AddResource(PlayerStaticInfo info, JObject request, string name)
        {
            var resource = Resources(request, name);
            resource.Diamond = 0;
            Gain(info, resource);
            return Ok(null, "+" + Describe(resource));
        }

        // ---- workers, name, guide, rating ----

        /// <summary>{"Worker":new total}: the workers bought, each for its UnityConfig.WorkerPrice in diamonds.</summary>
        Reply BuyWorker(PlayerStaticInfo info, JObject request)
        {
            var total = Math.Min(Int(request, "Worker"), UnityConfig.MaxWorkers);
            var had = Math.Max(1, info.ThreadCount);
            if (total <= had)
                return Error((int)DDayError.Unknown, "already " + had + " workers");
            var price = 0;
            for (var workers = had; workers < total; workers++)
                price += UnityConfig.WorkerPrice[Math.Min(workers - 1, UnityConfig.WorkerPrice.Length - 1)];
            if (info.Resource.Diamond < price)
                return Error((int)DDayError.Unknown, "not enough diamonds for " + price);
            GainDiamonds(info, -price);
            info.ThreadCount = total;
            return Ok(null, string.Format("workers {0} -> {1} for {2} diamonds", had, total, price));
        }

        /// <summary>{"PlayerName"}</summary>
        Reply EditPlayerName(PlayerStaticInfo info, JObject request)
        {
            var name = Str(request, "PlayerName");
            if (string.IsNullOrWhiteSpace(name))
                return Error((int)DDayError.Unknown, "empty name");
            info.NickName = name.Trim();
            return Ok(null, "name " + info.NickName);
        }

        /// <summary>{"LeaderStep":"FirtLogin"|"BuildTower"|...}: that step of the guide is done.</summary>
        Reply Leader(PlayerStaticInfo info, JObject request)
        {
            var step = Str(request, "LeaderStep");
            var property = step == null ? null : typeof(LeaderInfo).GetProperty(step);
            if (property == null || property.PropertyType != typeof(bool))
                return Error((int)DDayError.Unknown, "no guide step " + step);
            if (info.LeaderInfo == null)
                info.LeaderInfo = new LeaderInfo();
            property.SetValue(info.LeaderInfo, true);
            return Ok(null, "guide step " + step + " done");
        }

        /// <summary>The game was rated: 15 diamonds, once.</summary>
        Reply RateUs(PlayerStaticInfo info)
        {
            if (info.RateUs)
                return Ok(null, "already rated");
            info.RateUs = true;
            GainDiamonds(info, 15);
            return Ok(null, "rated, +15 diamonds");
        }

        /// <summary>
        /// {"ProductId","Payment","Resource"}: refused. Diamonds are paid goods; the purchase check of this server never
        /// accepts a receipt, so there is no paid purchase to credit.
        /// </summary>
        Reply BuyGoods(PlayerStaticInfo info, JObject request)
        {
            return Error((int)DDayError.Unknown, "purchase of " + Str(request, "ProductId") + " refused: no verified payment");
        }

        // ---- gems and idols ----

        Dictionary<int, int> Gems(PlayerStaticInfo info)
        {
            if (info.GemstoneInfos == null)
                info.GemstoneInfos = Configs.GemIds().ToDictionary(id => id, id => 0);
            return info.GemstoneInfos;
        }

        void AddGems(PlayerStaticInfo info, int gemId, int count)
        {
            var gems = Gems(info);
            int had;
            gems.TryGetValue(gemId, out had);
            gems[gemId] = Math.Max(0, had + count);
        }

        /// <summary>{"Id","EndTime"}: a gem is queued on the workshop's line.</summary>
        Reply ProductGem(PlayerStaticInfo info, JObject request)
        {
            if (info.ProductGemstoneLine == null)
                info.ProductGemstoneLine = new List<GemProductLine>();
            var open = Math.Max(3, info.GemstoneOpenCount);
            if (info.ProductGemstoneLine.Count >= open)
                return Error((int)DDayError.Unknown, "the line is full");
            var line = new GemProductLine { Id = Int(request, "Id"), EndTime = Int(request, "EndTime") };
            info.ProductGemstoneLine.Add(line);
            return Ok(null, string.Format("gem {0} until {1}", line.Id, line.EndTime));
        }

        /// <summary>Removes a line entry; the later ones move up by the time it would have taken.</summary>
        static void RemoveGemLine(PlayerStaticInfo info, int index, int shift)
        {
            info.ProductGemstoneLine.RemoveAt(index);
            for (var i = index; i < info.ProductGemstoneLine.Count; i++)
                info.ProductGemstoneLine[i].EndTime -= shift;
        }

        int GemLineIndex(PlayerStaticInfo info, JObject request)
        {
            var endTime = Int(request, "EndTime");
            return info.ProductGemstoneLine == null ? -1 : info.ProductGemstoneLine.FindIndex(l => l.EndTime == endTime);
        }

        /// <summary>{"EndTime","ClientTime"}: ClientTime -1 for a queued gem (its whole ProductTime is given back).</summary>
        Reply CancelProductGem(PlayerStaticInfo info, JObject request)
        {
            var index = GemLineIndex(info, request);
            if (index < 0)
                return Error((int)DDayError.Unknown, "no gem ends at " + Int(request, "EndTime"));
            var line = info.ProductGemstoneLine[index];
            var clientTime = Int(request, "ClientTime", -1);
            var shift = clientTime == -1 ? Configs.GemProductTime(line.Id) : line.EndTime - clientTime;
            RemoveGemLine(info, index, shift);
            return Ok(null, "gem " + line.Id + " cancelled");
        }

        /// <summary>{"EndTime","ClientTime","Diamonds"}: the gem being made is finished with diamonds.</summary>
        Reply CompleteGem(PlayerStaticInfo info, JObject request)
        {
            var index = GemLineIndex(info, request);
            if (index < 0)
                return Error((int)DDayError.Unknown, "no gem ends at " + Int(request, "EndTime"));
            var line = info.ProductGemstoneLine[index];
            var diamonds = Int(request, "Diamonds");
            GainDiamonds(info, -diamonds);
            AddGems(info, line.Id, 1);
            RemoveGemLine(info, index, line.EndTime - Int(request, "ClientTime", line.EndTime));
            return Ok(null, string.Format("gem {0} done for {1} diamonds", line.Id, diamonds));
        }

        /// <summary>{"Diamonds"}: one more place on the gem line.</summary>
        Reply OpenGemstone(PlayerStaticInfo info, JObject request)
        {
            var diamonds = Int(request, "Diamonds");
            GainDiamonds(info, -diamonds);
            info.GemstoneOpenCount = Math.Max(3, info.GemstoneOpenCount) + 1;
            return Ok(null, string.Format("gem line {0} places for {1} diamonds", info.GemstoneOpenCount, diamonds));
        }

        /// <summary>{"TargetId","TargetCount"}: gems made from GemConfig RequireCount of its RequireId each.</summary>
        Reply CompoundGem(PlayerStaticInfo info, JObject request)
        {
            var targetId = Int(request, "TargetId");
            var count = Int(request, "TargetCount");
            var config = Configs.Gem(targetId);
            if (config == null || count <= 0 || config["RequireId"] == null)
                return Error((int)DDayError.Unknown, "gem " + targetId + " cannot be compounded");
            var requireId = (int)config["RequireId"];
            var requireCount = config["RequireCount"] == null ? 1 : (int)config["RequireCount"];
            int have;
            Gems(info).TryGetValue(requireId, out have);
            if (have < requireCount * count)
                return Error((int)DDayError.Unknown, string.Format("{0} of gem {1} needed, {2} held", requireCount * count, requireId, have));
            AddGems(info, requireId, -requireCount * count);
            AddGems(info, targetId, count);
            return Ok(null, string.Format("{0} gem {1} from {2} gem {3}", count, targetId, requireCount * count, requireId));
        }

        /// <summary>{"TargetIdolId","UseDiamonds","CostDiamonds","CostGems","TargetIdolLevel"}</summary>
        Reply UpgradeIdol(PlayerStaticInfo info, JObject request)
        {
            var idolId = Int(request, "TargetIdolId");
            var level = Int(request, "TargetIdolLevel");
            if (info.IdolTechnologyInfos == null)
                info.IdolTechnologyInfos = Configs.GemTechnologyIds().ToDictionary(id => id, id => 0);
            var diamonds = Int(request, "CostDiamonds");
            GainDiamonds(info, -diamonds);
            var gems = request["CostGems"] as JObject;
            if (gems != null)
            {
                foreach (var gem in gems.Properties())
                    AddGems(info, int.Parse(gem.Name), -(int)gem.Value);
            }
            info.IdolTechnologyInfos[idolId] = level;
            return Ok(null, string.Format("idol {0} level {1}, {2} diamonds", idolId, level, diamonds));
        }

        // ---- rewards ----

        /// <summary>
        /// The VP reward of the day to choose one from (AwardsType number -> amount): gold and wood of 100 + 10 per
        /// victory point each, or one level 1 ruby.
        /// </summary>
        static Dictionary<int, int> DailyRewardOffer(PlayerStaticInfo info)
        {
            return new Dictionary<int, int>
            {
                { (int)AwardsType.Gold, 100 + 10 * info.Medal },
                { (int)AwardsType.Wood, 100 + 10 * info.Medal },
                { (int)AwardsType.RubyGem1, 1 }
            };
        }

        /// <summary>
        /// What the player's storages hold of gold or wood, as UserBase.GoldCapacity and WoodCapacity reckon it: the
        /// headquarters, the built vaults and storages (1000005 gold, 1000006 wood), the storages raised by the idol
        /// technology (5000001 gold, 5000002 wood).
        /// </summary>
        int Capacity(PlayerStaticInfo info, bool gold)
        {
            var storage = gold ? 1000005 : 1000006;
            var idolId = gold ? 5000001 : 5000002;
            double total = 0, storages = 0;
            foreach (var pair in PlayerObjects.Buildings(info))
            {
                var stores = pair.Value == 1000000 || (pair.Key.CreateCompleteTime == null && (pair.Value == 1000009 || pair.Value == storage));
                int level;
                double? end;
                if (!stores || !PlayerObjects.GetUpgrade(pair.Key, out level, out end))
                    continue;
                var capacity = Configs.Capacity(pair.Value, level - 1, gold ? "GoldCapacity" : "WoodCapacity");
                total += capacity;
                storages += pair.Value == storage ? capacity : 0;
            }
            int idol = 0;
            if (info.IdolTechnologyInfos != null)
                info.IdolTechnologyInfos.TryGetValue(idolId, out idol);
            return (int)total + (int)(storages * Configs.IdolGain(idolId, idol));
        }

        /// <summary>
        /// {"DailyRewardId"}: the chosen reward of the day's offer (an AwardsType number) is given, one a day: gold or
        /// wood as far as the storages hold it, as the game credits it; when none fits, the day's reward stays untaken.
        /// </summary>
        Reply CollectDailyReward(PlayerStaticInfo info, JObject request, double now)
        {
            var id = Int(request, "DailyRewardId");
            var meta = _world.Meta(info.DataId);
            int amount;
            if (!DailyRewardOffer(info).TryGetValue(id, out amount))
                return Error((int)DDayError.Unknown, "no daily reward " + id);
            if (meta.DailyRewards.Values.Any(day => day == Day(now)))
                return Error((int)DDayError.Unknown, "daily reward already collected today");
            var gold = id == (int)AwardsType.Gold;
            var stored = gold || id == (int)AwardsType.Wood;
            if (stored)
                amount = Math.Min(amount, Capacity(info, gold) - (int)(gold ? info.Resource.Gold : info.Resource.Wood));
            if (amount <= 0)
                return Ok(null, string.Format("daily reward {0}: storage full, nothing paid", (AwardsType)id));
            meta.DailyRewards[id] = Day(now);
            if (stored)
                Gain(info, ResourceExpress.From(gold ? amount : 0, gold ? 0 : amount, 0, 0, 0));
            else
                AddGems(info, id, amount);
            return Ok(null, string.Format("daily reward {0}: +{1}", (AwardsType)id, amount));
        }

        /// <summary>{"AchievementId","StepIndex"}: the step's diamonds (AchievementsConfig RewardN) are given, once.</summary>
        Reply CollectAchievementReward(PlayerStaticInfo info, JObject request)
        {
            var id = Int(request, "AchievementId");
            var step = Int(request, "StepIndex");
            var achievement = Achievement(info, id);
            if (step != achievement.Collected)
                return Error((int)DDayError.Unknown, string.Format("achievement {0} step {1} not collectable (collected {2})", id, step, achievement.Collected));
            var name = Enum.IsDefined(typeof(AchieveType), id) ? ((AchieveType)id).ToString() : id.ToString();
            var reward = Configs.AchievementReward(id, step);
            achievement.Collected = step + 1;
            GainDiamonds(info, reward);
            return Ok(null, string.Format("achievement {0} step {1}: +{2} diamonds", name, step, reward));
        }

        /// <summary>{"IslandId","Diamond"}: diamonds picked up on a diamond point of the map.</summary>
        Reply CollectIslandDiamond(PlayerStaticInfo info, JObject request)
        {
            var islandId = Str(request, "IslandId");
            var diamonds = Int(request, "Diamond");
            if (IslandTable.BaseTypeOf(IslandTable.IslandConfig(Configs, islandId)) != BaseType.DiamondPoint || diamonds < 0)
                return Error((int)DDayError.Unknown, islandId + " is not a diamond point");
            GainDiamonds(info, diamonds);
            return Ok(null, string.Format("{0}: +{1} diamonds", islandId, diamonds));
        }

        // ---- achievements ----

        Achievement Achievement(PlayerStaticInfo info, int id)
        {
            if (info.Achievements == null)
                info.Achievements = new Dictionary<int, Achievement>();
            Achievement achievement;
            if (!info.Achievements.TryGetValue(id, out achievement))
            {
                achievement = new Achievement();
                info.Achievements[id] = achievement;
            }
            return achievement;
        }

        /// <summary>Progress of an achievement the server sees happen (by its AchieveType name).</summary>
        void AddAchievement(PlayerStaticInfo info, string typeName, int amount)
        {
            AchieveType type;
            if (Enum.TryParse(typeName, out type))
                Achievement(info, (int)type).Progress += amount;
        }

        void SetAchievement(PlayerStaticInfo info, string typeName, int value)
        {
            AchieveType type;
            if (Enum.TryParse(typeName, out type))
                Achievement(info, (int)type).Progress = value;
        }
    }
}
