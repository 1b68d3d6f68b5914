// The NetworkEntity requests of PROTOCOL.md 2.3: the payload is the request class's WriteToStream bytes and the
// reply is the matching Response class (Int16 ErrorCode first).
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using GameServer.DataObjects;
using GameServer.Network;
using GameServer.Requests;
using GameServer.Responses;
using VelveNo.DDay.DataModels;

namespace DDay.Server
{
    public partial class CommandProcessor
    {
        static T ReadEntity<T>(byte[] payload) where T : NetworkEntity, new()
        {
            var entity = new T();
            entity.ReadFromStream(new NetworkEntityStream(payload));
            return entity;
        }

        static Reply Entity(Response response, string note)
        {
            return new Reply { Entity = response, Note = note };
        }

        Reply DispatchEntity(SwallowConnection connection, DDayCommand command, byte[] payload)
        {
            var info = _world.Player(connection.DataId);
            if (info == null)
                return Entity(new Response { ErrorCode = DDayError.Unknown }, "entity request, not logged in");
            var now = GameWorld.Now();
            Settle(info, now);
            Reply reply;
            switch (command)
            {
                case DDayCommand.RefreshEnemyPlayer:
                    reply = RefreshEnemyPlayerEntity(info, ReadEntity<RefreshEnemyPlayerRequest>(payload));
                    break;
                case DDayCommand.RefreshResourceIsland:
                    reply = RefreshResourceIslandEntity(info, ReadEntity<RefreshResourceIslandRequest>(payload));
                    break;
                case DDayCommand.UpdateResourceIsland:
                    reply = UpdateResourceIslandEntity(info, ReadEntity<UpdateResourceIslandRequest>(payload), now);
                    break;
                case DDayCommand.CollectResource:
                    reply = UpdatePlayerInfoEntity(info, ReadEntity<UpdatePlayerInfoRequest>(payload));
                    break;
                case DDayCommand.RateUs:
                    // GlobalContext.GetCombatList sends its DownloadCombatListRequest under this command.
                    reply = DownloadCombatListEntity(info, ReadEntity<DownloadCombatListRequest>(payload));
                    break;
                default:
                    return Entity(new Response { ErrorCode = DDayError.Unknown }, "no entity request for this command");
            }
            if (((Response)reply.Entity).ErrorCode == DDayError.None)
                _world.Save(info.DataId);
            return reply;
        }

        /// <summary>Another player (not this one, none of ExcludePlayerIds) to invade an island with.</summary>
        Reply RefreshEnemyPlayerEntity(PlayerStaticInfo info, RefreshEnemyPlayerRequest request)
        {
            var enemy = PickEnemy(info, request.ExcludePlayerIds);
            if (enemy == null)
                return Entity(new RefreshEnemyPlayerResponse { ErrorCode = DDayError.Unknown }, "no other player");
            return Entity(new RefreshEnemyPlayerResponse
            {
                Data = new PlayerData { Id = enemy.Id, PlayerId = enemy.DataId, Name = NameOf(enemy), Level = enemy.Level }
            }, "player " + enemy.DataId + " (Id " + enemy.Id + ")");
        }

        /// <summary>Another player who holds that resource island on their own map, or no data (the island stays with its NPC).</summary>
        Reply RefreshResourceIslandEntity(PlayerStaticInfo info, RefreshResourceIslandRequest request)
        {
            var excluded = request.ExcludeIslandIds ?? new int[0];
            var holders = _world.Players.Where(p => p.Id != info.Id && !excluded.Contains(p.Id) && p.Islands != null
                && p.Islands.ContainsKey(request.IslandId ?? string.Empty)
                && (p.Islands[request.IslandId].Owner == IslandTable.OwnOwner || p.Islands[request.IslandId].Owner == p.Id)).ToList();
            if (holders.Count == 0)
                return Entity(new RefreshResourceIslandResponse(), request.IslandId + ": held by no player");
            var holder = holders[_random.Next(holders.Count)];
            var island = holder.Islands[request.IslandId];
            return Entity(new RefreshResourceIslandResponse
            {
                Data = new ResourceIslandData
                {
                    Id = holder.Id,
                    Level = island.ResourceStep,
                    Owner = holder.DataId,
                    OwnerName = NameOf(holder),
                    IslandId = request.IslandId
                }
            }, request.IslandId + ": held by " + holder.DataId);
        }

        /// <summary>
        /// The player took a resource island: it is theirs at that step; the player it was taken from (PreOwner, a
        /// DataId) now has it held by this player.
        /// </summary>
        Reply UpdateResourceIslandEntity(PlayerStaticInfo info, UpdateResourceIslandRequest request, double now)
        {
            var island = IslandTable.Entry(Configs, info, request.IslandId, now);
            if (island == null)
                return Entity(new UpdateResourceIslandResponse { ErrorCode = DDayError.Unknown }, "no island " + request.IslandId);
            island.Owner = IslandTable.OwnOwner;
            island.OwnerName = string.Empty;
            island.ResourceStep = request.Level;
            island.InvadeTime = now;
            island.Plunder = null;
            var previous = string.IsNullOrEmpty(request.PreOwner) ? null : _world.Player(request.PreOwner.Trim());
            if (previous != null && previous != info)
            {
                var theirs = IslandTable.Entry(Configs, previous, request.IslandId, now);
                if (theirs != null)
                {
                    theirs.Owner = info.Id;
                    theirs.OwnerName = NameOf(info);
                    theirs.InvadeLevel = info.Level;
                    theirs.InvadeTime = now;
                    theirs.ResourceStep = request.Level;
                    _world.Save(previous.DataId);
                }
            }
            SetAchievement(info, "ControllResourceLand", info.Islands.Count(i => (i.Value.Owner == IslandTable.OwnOwner || i.Value.Owner == info.Id) && IslandTable.IsResourceIsland(Configs, i.Key)));
            return Entity(new UpdateResourceIslandResponse(), string.Format("{0} step {1} taken{2}", request.IslandId, request.Level,
                previous == null ? string.Empty : " from " + previous.DataId));
        }

        /// <summary>
        /// The client's whole player summary: name, country, level, medals and resources as it counts them. Diamonds are
        /// paid goods: a higher count than the stored one is not taken.
        /// </summary>
        Reply UpdatePlayerInfoEntity(PlayerStaticInfo info, UpdatePlayerInfoRequest request)
        {
            if (!string.IsNullOrWhiteSpace(request.Name))
                info.NickName = request.Name.Trim();
            if (request.Country != null)
                _world.Meta(info.DataId).Country = request.Country;
            if (request.Level > 0)
                info.Level = request.Level;
            info.Medal = Math.Max(0, request.Medal);
            info.Resource = ResourceExpress.From(Math.Max(0, request.Gold), Math.Max(0, request.Wood), Math.Max(0, request.Stone),
                Math.Max(0, request.Iron), Math.Max(0, Math.Min(request.Diamonds, info.Resource.Diamond)));
            return Entity(new UpdatePlayerInfoResponse(), "player summary: " + Describe(info.Resource));
        }

        /// <summary>The combats against this player between the two times, and the daily reports of that time.</summary>
        Reply DownloadCombatListEntity(PlayerStaticInfo info, DownloadCombatListRequest request)
        {
            var combats = _world.Combats
                .Where(c => c.Ended && c.TargetDataId == info.DataId && c.BeginTime >= request.StartTimestamp && c.BeginTime <= request.EndTimestamp)
                .Select(c =>
                {
                    var attacker = _world.Player(c.AttackerDataId);
                    var troops = new Dictionary<int, TroopData>();
                    var index = 0;
                    foreach (var force in c.Force)
                    {
                        int dead;
                        (c.LostForce ?? new Dictionary<string, int>()).TryGetValue(force.Key, out dead);
                        troops[index++] = new TroopData { Id = force.Key, Deployed = force.Value, Destroyed = dead };
                    }
                    var lost = c.Result == true && c.Plunder != null ? c.Plunder.Resource : ResourceExpress.Zero;
                    return new CombatData
                    {
                        Id = c.Id,
                        Attacker = c.AttackerDataId,
                        AttackerLevel = attacker == null ? 1 : attacker.Level,
                        AttackerMedal = attacker == null ? 0 : attacker.Medal,
                        AttackerName = attacker == null ? string.Empty : NameOf(attacker),
                        Target = c.TargetDataId,
                        ResourceIsland = c.ResourceIsland,
                        BeginTime = (int)c.BeginTime,
                        EndTime = (int)c.EndTime,
                        Result = c.Result == true ? DDayCombatResult.Success : DDayCombatResult.Fail,
                        TroopsTypeCount = troops.Count,
                        Troops = troops,
                        LostGold = (int)lost.Gold,
                        LostWood = (int)lost.Wood,
                        LostStone = (int)lost.Stone,
                        LostIron = (int)lost.Steel
                    };
                }).ToArray();
            var reports = _world.Meta(info.DataId).DailyReports
                .Where(r => r.ReportTime + 86400 > request.StartTimestamp && r.ReportTime <= request.EndTimestamp).ToArray();
            return Entity(new DownloadCombatListResponse
            {
                CombatCount = combats.Length,
                CombatList = combats,
                ReportCount = reports.Length,
                DailyReportList = reports
            }, string.Format("{0} combats, {1} reports", combats.Length, reports.Length));
        }
    }
}
