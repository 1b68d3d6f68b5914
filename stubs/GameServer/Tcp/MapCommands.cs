// Stand-in for the game server, the commands of the world map: enemies put on islands, scouting, combats, Dr. Terror,
// rank lists and logs.
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using GameServer.DataObjects;
using Newtonsoft.Json.Linq;
using VelveNo.DDay.DataModels;

namespace DDay.Server
{
    public partial class CommandProcessor
    {
        static string NameOf(PlayerStaticInfo info)
        {
            return info.NickName ?? string.Empty;
        }

        /// <summary>Another player to put on one of this player's islands: not this player, not already on their map.</summary>
        PlayerStaticInfo PickEnemy(PlayerStaticInfo info, ICollection<int> excluded)
        {
            var onMap = new HashSet<int>(info.Islands == null ? Enumerable.Empty<int>() : info.Islands.Values.Select(i => i.Owner));
            var candidates = _world.Players.Where(p => p.Id != info.Id && !onMap.Contains(p.Id) && (excluded == null || !excluded.Contains(p.Id))).ToList();
            return candidates.Count == 0 ? null : candidates[_random.Next(candidates.Count)];
        }

        JObject IslandResult(string islandId, Island island)
        {
            return new JObject
            {
                ["Item1"] = islandId,
                ["Item2"] = new JObject
                {
                    ["Owner"] = island.Owner,
                    ["OwnerName"] = island.OwnerName ?? string.Empty,
                    ["InvadeTime"] = island.InvadeTime,
                    ["InvadeLevel"] = island.InvadeLevel,
                    ["ResourceStep"] = island.ResourceStep,
                    ["ConfigId"] = island.ConfigId,
                    ["plunder"] = island.Plunder == null ? null : JToken.FromObject(island.Plunder)
                }
            };
        }

        /// <summary>
        /// {"IslandId","Cost"}: a new enemy on the island. A resource island goes to its NPC (one step higher when it was
        /// the player's); another island gets another player when there is one, else its NPC.
        /// </summary>
        Reply RefreshEnemyPlayer(PlayerStaticInfo info, JObject request, double now)
        {
            var islandId = Str(request, "IslandId");
            var island = IslandTable.Entry(Configs, info, islandId, now);
            if (island == null)
                return Error((int)DDayError.Unknown, "no island " + islandId);
            var cost = Resources(request, "Cost");
            var islandConfig = IslandTable.IslandConfig(Configs, islandId);
            var baseType = IslandTable.BaseTypeOf(islandConfig);
            string note;
            if (IslandTable.IsResource(baseType))
            {
                if (island.Owner == IslandTable.OwnOwner || island.Owner == info.Id)
                    island.ResourceStep = Math.Min(island.ResourceStep + 1, IslandTable.LastStep(Configs, baseType));
                island.Owner = IslandTable.NpcOwner;
                island.OwnerName = string.Empty;
                island.InvadeTime = now;
                island.Plunder = null;
                note = string.Format("{0}: resource NPC step {1}", islandId, island.ResourceStep);
            }
            else
            {
                var enemy = PickEnemy(info, null);
                var seed = IslandTable.Seed(Configs, islandConfig, info.Level, now, true);
                if (enemy != null)
                {
                    island.Owner = enemy.Id;
                    island.OwnerName = NameOf(enemy);
                    island.InvadeLevel = enemy.Level;
                    island.ConfigId = null;
                    _world.Meta(info.DataId).RefreshPlayerRecords.Add(new InvadeIslandInfo { Id = Guid.NewGuid(), RefreshTime = now, IslandId = islandId });
                    note = string.Format("{0}: player {1} (Id {2})", islandId, enemy.DataId, enemy.Id);
                }
                else
                {
                    island.Owner = IslandTable.NpcOwner;
                    island.OwnerName = string.Empty;
                    island.InvadeLevel = 0;
                    island.ConfigId = seed != null && seed.Owner < 0 ? seed.ConfigId : island.ConfigId;
                    note = string.Format("{0}: no other player, NPC {1}", islandId, island.ConfigId);
                }
                island.InvadeTime = now;
                island.Plunder = null;
            }
            Spend(info, cost);
            return Ok(IslandResult(islandId, island), note);
        }

        /// <summary>
        /// What a combat on the island may bring: the resources of another player's base, Dr. Terror's reward, else the
        /// island's plunder as scouted or, the first time, as the game's configuration gives it: 5 to 12 hours of a
        /// resource island's production (BaseOnIsland.ResourcePerHour, as LootGen reckons it), the Loot (gold, wood,
        /// stone, iron at 1-4) of an NPC's or the boss's entry in Data/MapZoneIndex.
        /// </summary>
        Plunder PlunderOf(PlayerStaticInfo attacker, string islandId, Island island, PlayerStaticInfo target, JToken doctor)
        {
            var islandConfig = IslandTable.IslandConfig(Configs, islandId);
            var baseType = IslandTable.BaseTypeOf(islandConfig);
            if (target != null && !IslandTable.IsResource(baseType))
            {
                var medalDifference = attacker.Medal - target.Medal;
                return new Plunder
                {
                    Medal = medalDifference < 100 ? 2 : medalDifference < 200 ? 1 : 0,
                    Resource = ResourceExpress.From(target.Resource.Gold, target.Resource.Wood, target.Resource.Stone, target.Resource.Steel, 0)
                };
            }
            if (doctor != null)
            {
                return new Plunder
                {
                    Resource = ResourceExpress.From((int)doctor["RewardGold"], (int)doctor["RewardWood"], (int)doctor["RewardStone"], (int)doctor["RewardIron"], 0)
                };
            }
            if (island.Plunder != null)
                return island.Plunder;
            if (IslandTable.IsResource(baseType))
            {
                var amount = ((int?)islandConfig["BaseOnIsland"]["ResourcePerHour"] ?? 0) * _random.Next(300, 720) / 60;
                return new Plunder { Resource = ResourceExpress.From(baseType == BaseType.Gold ? amount : 0, baseType == BaseType.Wood ? amount : 0,
                    baseType == BaseType.Stone ? amount : 0, baseType == BaseType.Iron ? amount : 0, 0) };
            }
            var npc = (Configs.Resource("Data/MapZoneIndex") as JArray ?? new JArray()).FirstOrDefault(n => (string)n["Name"] == island.ConfigId);
            var loot = npc == null ? null : npc["Loot"] as JArray;
            return new Plunder { Resource = loot == null || loot.Count < 5 ? ResourceExpress.Zero : ResourceExpress.From((int)loot[1], (int)loot[2], (int)loot[3], (int)loot[4], 0) };
        }

        /// <summary>
        /// The resources a won combat brings, as AttackScene.GameOver adds them up and its result shows them: the plunder's
        /// resources and gains, without stone below headquarters level 6 and without iron below level 9.
        /// </summary>
        static ResourceExpress Loot(PlayerStaticInfo attacker, Plunder plunder)
        {
            var loot = (plunder.Resource ?? ResourceExpress.Zero) + (plunder.GainResource ?? ResourceExpress.Zero);
            var headquarters = attacker.BaseStations == null || attacker.BaseStations.Count == 0 ? 1 : attacker.BaseStations[0].Level;
            return ResourceExpress.From(loot.Gold, loot.Wood, headquarters < 6 ? 0 : loot.Stone, headquarters < 9 ? 0 : loot.Steel, 0);
        }

        /// <summary>The player who holds an island of this player's map, or null for an NPC, the boss or the player.</summary>
        PlayerStaticInfo Holder(PlayerStaticInfo info, Island island)
        {
            return island.Owner > 0 && island.Owner != info.Id ? _world.PlayerById(island.Owner) : null;
        }

        /// <summary>
        /// Another player scouted, attacked or raided the player (what: that field of DailyReportData): today's report
        /// counts one time more and the players who did it, as WorldLogPanel reads it ("Attacked {0} times by {1} players").
        /// </summary>
        void Report(string dataId, string what, string by, double now)
        {
            var meta = _world.Meta(dataId);
            var day = (int)(Day(now) * 86400);
            var report = meta.DailyReports.FirstOrDefault(r => r.ReportTime == day);
            if (report == null)
            {
                report = new DailyReportData { Id = Guid.NewGuid().ToString(), ReportTime = day };
                meta.DailyReports.Add(report);
            }
            var entry = report.Id + " " + what + " ";
            if (!meta.ReportedPlayers.Contains(entry + by))
                meta.ReportedPlayers.Add(entry + by);
            var times = typeof(DailyReportData).GetField(what);
            times.SetValue(report, (int)times.GetValue(report) + 1);
            typeof(DailyReportData).GetField(what + "By").SetValue(report, meta.ReportedPlayers.Count(p => p.StartsWith(entry, StringComparison.Ordinal)));
            _world.Save(dataId);
        }

        /// <summary>{"IslandId"}: whose island it is (TargetDataId of a player) and its plunder, which the island keeps as scouted.</summary>
        Reply DetectIsland(PlayerStaticInfo info, JObject request, double now)
        {
            var islandId = Str(request, "IslandId");
            var island = IslandTable.Entry(Configs, info, islandId, now);
            if (island == null)
                return Error((int)DDayError.Unknown, "no island " + islandId);
            var target = Holder(info, island);
            var plunder = PlunderOf(info, islandId, island, target, null);
            island.Plunder = plunder;
            if (target != null)
                Report(target.DataId, "Scouted", info.DataId, now);
            return Ok(new JObject { ["TargetDataId"] = target == null ? string.Empty : target.DataId, ["Plunder"] = JToken.FromObject(plunder) },
                islandId + (target == null ? " (NPC)" : " of " + target.DataId));
        }

        /// <summary>The Dr. Terror step the player is at (DoctorConfig entry of that Step), or null when all are beaten.</summary>
        JToken Doctor(PlayerMeta meta)
        {
            return Configs.Doctors().FirstOrDefault(d => (int)d["Step"] == meta.DrStep);
        }

        /// <summary>
        /// {"IslandId","Cost","Force"}: a combat begins. Refused with -100007 while another combat holds the target player,
        /// with -100006 while that player is online and has not used up the day's online time; otherwise an online
        /// target is kicked (KickedByAttacked). A revenge names, for its IslandId, the combat id of an attack on this
        /// player's base (an invade record): the attacker's base is the target.
        /// </summary>
        Reply BeginIslandCombat(PlayerStaticInfo info, JObject request, double now)
        {
            var islandId = Str(request, "IslandId");
            var island = IslandTable.Entry(Configs, info, islandId, now);
            var avenged = island == null ? _world.Meta(info.DataId).InvadeRecords.FirstOrDefault(r => r.CombatId.ToString() == islandId) : null;
            if (island == null && avenged == null)
                return Error((int)DDayError.Unknown, "no island " + islandId);
            if (avenged != null)
                island = new Island { Owner = avenged.InvadeId, OwnerName = avenged.InvadeName };
            var islandConfig = IslandTable.IslandConfig(Configs, islandId);
            var baseType = IslandTable.BaseTypeOf(islandConfig);
            var meta = _world.Meta(info.DataId);
            JToken doctor = null;
            if (baseType == BaseType.DoctorAI)
            {
                doctor = Doctor(meta);
                if (doctor == null)
                    return Error((int)DDayError.Unknown, "Dr. Terror is beaten");
            }
            else if (island.Owner == IslandTable.OwnOwner || island.Owner == info.Id)
            {
                return Error((int)DDayError.Unknown, islandId + " is the player's own");
            }
            var target = Holder(info, island);
            if (island.Owner > 0 && island.Owner != info.Id && target == null)
                return Error((int)DDayError.Unknown, "no player with Id " + island.Owner);
            if (target != null)
            {
                if (_world.RunningCombatAgainst(target.DataId, _settings.CombatTimeout, now) != null)
                    return Error(BeingAttacked, target.DataId + " is being attacked");
                var online = OnlineConnection(target.DataId);
                if (online != null)
                {
                    if (OnlineToday(target.DataId, now) < _settings.DailyOnlineAllowance)
                        return Error(OwnerOnline, target.DataId + " is online");
                    EndSession(online, now);
                    NotifyLater(online, DDayError.KickedByAttacked);
                }
            }
            var cost = Resources(request, "Cost");
            var plunder = PlunderOf(info, islandId, island, target, doctor);
            var force = request["Force"] as JObject;
            var combat = new CombatRecord
            {
                Id = Guid.NewGuid().ToString(),
                AttackerDataId = info.DataId,
                TargetDataId = target == null ? null : target.DataId,
                IslandId = islandId,
                ResourceIsland = IslandTable.IsResource(baseType) ? IslandNumber(islandId) : -1,
                IslandOwner = island.Owner,
                DoctorIsland = doctor != null,
                BeginTime = now,
                Plunder = plunder,
                Force = force == null ? new Dictionary<string, int>() : force.ToObject<Dictionary<string, int>>()
            };
            _world.Combats.Add(combat);
            _world.SaveCombats();
            Spend(info, cost);
            if (target != null)
                Report(target.DataId, IslandTable.IsResource(baseType) ? "Raided" : "Attacked", info.DataId, now);
            Dictionary<int, int> technology = null;
            if (target != null)
            {
                technology = Configs.GemTechnologyIds().ToDictionary(id => id, id => 0);
                if (target.IdolTechnologyInfos != null)
                {
                    foreach (var pair in target.IdolTechnologyInfos)
                        technology[pair.Key] = pair.Value;
                }
            }
            var result = new JObject
            {
                ["CurrentCombat"] = new JObject
                {
                    ["Id"] = combat.Id,
                    ["Plunder"] = JToken.FromObject(plunder),
                    ["BeginTime"] = now,
                    ["IslandId"] = islandId
                },
                ["TargetTechnology"] = technology == null ? null : JToken.FromObject(technology)
            };
            return Ok(result, string.Format("combat {0} on {1} ({2}), cost {3}", combat.Id, islandId,
                target != null ? "player " + target.DataId : doctor != null ? "Dr. Terror step " + meta.DrStep : island.Owner == IslandTable.BossOwner ? "boss " + island.ConfigId : "NPC " + island.ConfigId,
                Describe(cost)));
        }

        static int IslandNumber(string islandId)
        {
            int number;
            var parts = islandId.Split('_');
            return parts.Length > 1 && int.TryParse(parts[1], out number) ? number : -1;
        }

        /// <summary>
        /// {"CombatId","LostForce","Result","Plunder"}: the combat ends. Dead troops leave their landing crafts; a win
        /// frees the island for the player (Dr. Terror goes to the next step) and brings the plunder's medals, gems and
        /// loot, which a player's base loses; an attacked player gets an invade record, and CombatEnd on its connections
        /// (logged in, or waiting at Login since it was refused with -100007). The defender of a base is awarded a diamond
        /// for each attacking troop it destroyed.
        /// </summary>
        Reply EndIslandCombat(PlayerStaticInfo info, JObject request, double now)
        {
            var combatId = Str(request, "CombatId");
            if (string.IsNullOrEmpty(combatId))
                return Ok(null, "no combat id: a fight the server did not begin, nothing to apply");
            var combat = _world.Combat(combatId);
            if (combat == null || combat.AttackerDataId != info.DataId)
                return Error((int)DDayError.Unknown, "no combat " + combatId + " of this player");
            if (combat.Ended)
                return Error((int)DDayError.Unknown, "combat " + combatId + " already ended");
            var won = Bool(request, "Result");
            var lost = request["LostForce"] is JObject ? request["LostForce"].ToObject<Dictionary<string, int>>() : new Dictionary<string, int>();
            combat.Ended = true;
            combat.EndTime = now;
            combat.Result = won;
            combat.LostForce = lost;
            foreach (var pair in lost)
            {
                int type;
                var craft = PlayerObjects.FindBuilding(info, pair.Key, out type) as LandingCraft;
                if (craft != null)
                    craft.ReadyCount = Math.Max(0, craft.ReadyCount - pair.Value);
            }
            var plunder = combat.Plunder ?? new Plunder();
            var target = _world.Player(combat.TargetDataId);
            var island = IslandTable.Entry(Configs, info, combat.IslandId, now);
            var loot = won ? Loot(info, plunder) : ResourceExpress.Zero;
            if (won)
            {
                info.Medal += plunder.Medal;
                Gain(info, loot);
                if (plunder.Gems != null)
                {
                    foreach (var gem in plunder.Gems)
                        AddGems(info, gem.Key, gem.Value);
                }
                if (combat.DoctorIsland)
                {
                    var meta = _world.Meta(info.DataId);
                    meta.DrStep++;
                    meta.DrStartTime = now;
                }
                else if (island != null)
                {
                    island.Owner = IslandTable.OwnOwner;
                    island.OwnerName = string.Empty;
                    island.InvadeLevel = 0;
                    island.InvadeTime = now;
                    island.Plunder = null;
                    if (!IslandTable.IsResourceIsland(Configs, combat.IslandId))
                        island.ConfigId = null;
                }
                AddAchievement(info, "BarrarsteggrabIcecream", 1);
                if (target != null && combat.ResourceIsland < 0)
                    AddAchievement(info, "DestroyBase", 1);
                if (combat.IslandOwner == IslandTable.BossOwner)
                    AddAchievement(info, "KillHammerman", 1);
                SetAchievement(info, "GetVictoryPoint", info.Medal);
                SetAchievement(info, "ControllResourceLand", info.Islands.Count(i => (i.Value.Owner == IslandTable.OwnOwner || i.Value.Owner == info.Id) && IslandTable.IsResourceIsland(Configs, i.Key)));
                if (target != null)
                    target.Medal = Math.Max(0, target.Medal - plunder.Medal);
                if (target != null && combat.ResourceIsland < 0)
                    Spend(target, loot);
            }
            _world.SaveCombats();
            if (target != null)
            {
                int type;
                var troops = combat.Force.Where(f => f.Value > 0)
                    .GroupBy(f => (PlayerObjects.FindBuilding(info, f.Key, out type) as LandingCraft)?.ForceId ?? f.Key)
                    .Select(g => new TroopData
                    {
                        Id = g.Key,
                        Deployed = g.Sum(f => f.Value),
                        Destroyed = g.Sum(f => lost.TryGetValue(f.Key, out var dead) ? dead : 0),
                        Level = PlayerObjects.Research(info, g.Key)?.Level ?? 0
                    }).ToList();
                _world.Meta(target.DataId).InvadeRecords.Add(new InvadeRecordInfo
                {
                    CombatId = Guid.Parse(combat.Id),
                    BeginTime = combat.BeginTime,
                    IslandId = combat.IslandId,
                    InvadeId = info.Id,
                    Result = won,
                    InvadeLevel = info.Level,
                    InvadeName = NameOf(info),
                    TroopInfo = troops,
                    Lost = won ? new Plunder { Medal = plunder.Medal, Resource = loot } : new Plunder(),
                    InvadeMedal = info.Medal,
                    DiamondAward = combat.ResourceIsland < 0 ? troops.Sum(t => t.Destroyed) : 0
                });
                _world.Save(target.DataId);
                foreach (var connection in ConnectionsOf(target.DataId))
                    NotifyLater(connection, DDayError.CombatEnd);
            }
            return Ok(null, string.Format("combat {0} {1}", combatId, won ? "won" : "lost"));
        }

        /// <summary>
        /// Dr. Terror of the player's current step (shown from level 4), offered each day until beaten: his period lies
        /// within the UTC day, as the game shows his island until the midnight after StartTime.
        /// </summary>
        Reply DynamicInfo(PlayerStaticInfo info, double now)
        {
            var meta = _world.Meta(info.DataId);
            var today = Day(now) * 86400.0;
            var doctor = Doctor(meta);
            JObject dr = null;
            if (doctor != null)
            {
                dr = new JObject
                {
                    ["Step"] = meta.DrStep,
                    ["Level"] = doctor["Level"],
                    ["StartTime"] = Math.Max(meta.DrStartTime, today),
                    ["EndTime"] = today + 86400,
                    ["Detail"] = doctor["Details"],
                    ["Name"] = doctor["Name"],
                    ["Plunder"] = JToken.FromObject(PlunderOf(info, null, null, null, doctor))
                };
            }
            var collectedToday = meta.DailyRewards.Values.Any(day => day == Day(now));
            var daily = collectedToday ? null : new JObject { ["Medal"] = info.Medal, ["Resources"] = JObject.FromObject(DailyRewardOffer(info)) };
            return Ok(new JObject { ["Dr"] = dr, ["DailyRewards"] = daily },
                (doctor == null ? "Dr. Terror beaten" : "Dr. Terror step " + meta.DrStep) + (collectedToday ? ", daily reward collected" : ", daily reward offered"));
        }

        PlayerData RankEntry(PlayerStaticInfo player, int rank)
        {
            return new PlayerData
            {
                Id = player.Id,
                PlayerId = player.DataId,
                Name = NameOf(player),
                Country = _world.Meta(player.DataId).Country,
                Rank = rank,
                Level = player.Level,
                Medal = player.Medal
            };
        }

        /// <summary>{"Type":Global|Local}: players by medals (the same country for Local), the first 100 and this player's place.</summary>
        Reply DownloadRank(PlayerStaticInfo info, JObject request)
        {
            var type = (DDayRankType)Int(request, "Type");
            var country = _world.Meta(info.DataId).Country;
            var players = _world.Players
                .Where(p => type != DDayRankType.Local || _world.Meta(p.DataId).Country == country)
                .OrderByDescending(p => p.Medal).ThenByDescending(p => p.Level).ThenBy(p => p.Id)
                .ToList();
            var rankData = players.Take(100).Select((p, i) => RankEntry(p, i + 1)).ToList();
            var mine = RankEntry(info, players.IndexOf(info) + 1);
            return Ok(new JObject { ["RankData"] = JToken.FromObject(rankData), ["MyRankData"] = JToken.FromObject(mine) },
                string.Format("{0}: {1} players, rank {2}", type, players.Count, mine.Rank));
        }

        Reply GetCombatList(PlayerStaticInfo info)
        {
            var meta = _world.Meta(info.DataId);
            return Ok(new JObject
            {
                ["RefreshPlayerRecords"] = JToken.FromObject(meta.RefreshPlayerRecords),
                ["InvadeRecords"] = JToken.FromObject(meta.InvadeRecords),
                ["DailyReports"] = JToken.FromObject(meta.DailyReports)
            }, string.Format("{0} refreshes, {1} invasions, {2} reports", meta.RefreshPlayerRecords.Count, meta.InvadeRecords.Count, meta.DailyReports.Count));
        }

        /// <summary>{"RefreshPlayerRecords":[ids],"InvadeRecords":[ids]}: those records are read.</summary>
        Reply RefreshInvadeLogsStatus(PlayerStaticInfo info, JObject request)
        {
            var meta = _world.Meta(info.DataId);
            var refreshIds = request["RefreshPlayerRecords"] is JArray ? request["RefreshPlayerRecords"].Select(t => t.ToString()).ToList() : new List<string>();
            var invadeIds = request["InvadeRecords"] is JArray ? request["InvadeRecords"].Select(t => t.ToString()).ToList() : new List<string>();
            var count = 0;
            foreach (var record in meta.RefreshPlayerRecords.Where(r => refreshIds.Contains(r.Id.ToString())))
            {
                record.HasRead = true;
                count++;
            }
            foreach (var record in meta.InvadeRecords.Where(r => invadeIds.Contains(r.CombatId.ToString())))
            {
                record.HasRead = true;
                count++;
            }
            return Ok(null, count + " records read");
        }

        /// <summary>{"CombatId","Reward"}: the diamonds the invasion record awards (DiamondAward), once.</summary>
        Reply CollectInvadeLogAward(PlayerStaticInfo info, JObject request)
        {
            var logId = Str(request, "CombatId") ?? string.Empty;
            var meta = _world.Meta(info.DataId);
            var record = meta.InvadeRecords.FirstOrDefault(r => r.CombatId.ToString() == logId);
            if (record == null)
                return Error((int)DDayError.Unknown, "no invasion record " + logId);
            if (meta.CollectedLogAwards.Contains(logId) || record.HasAward)
                return Error((int)DDayError.Unknown, "award of " + logId + " already collected");
            meta.CollectedLogAwards.Add(logId);
            record.HasAward = true;
            GainDiamonds(info, record.DiamondAward);
            return Ok(null, string.Format("log {0}: +{1} diamonds (asked {2})", logId, record.DiamondAward, Int(request, "Reward")));
        }
    }
}
