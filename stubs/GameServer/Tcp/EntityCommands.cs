// Stand-in for the game server, the NetworkEntity requests: the payload is the request class's
// WriteToStream bytes and the reply is the matching Response class (Int16 ErrorCode first).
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
                case DDayCommand.UpdateResourceIsland:
                    reply = UpdateResourceIslandEntity(info, ReadEntity<UpdateResourceIslandRequest>(payload), now);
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
    }
}
