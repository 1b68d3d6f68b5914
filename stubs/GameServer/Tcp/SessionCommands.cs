// Stand-in for the game server, the account and session commands: GetBindStatus, Binding, Login, Logout, LoadPlayer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using VelveNo.DDay.DataModels;

namespace DDay.Server
{
    public partial class CommandProcessor
    {
        /// <summary>
        /// {"Account","DeviceId"}: BindDeviceId is the DataId the account is bound to; BindAccount the account the device's
        /// data is bound to, when the account sent is not bound. A device bound to no account gets neither: the client
        /// then logs in with the device id once the user chose the guest login (LoginJustify), else offers the choice.
        /// The connection keeps the device id.
        /// </summary>
        Reply GetBindStatus(SwallowConnection connection, JObject request)
        {
            var account = (Str(request, "Account") ?? string.Empty).Trim();
            var deviceId = (Str(request, "DeviceId") ?? string.Empty).Trim();
            if (deviceId.Length > 0)
                connection.DeviceId = deviceId;
            string bindAccount = string.Empty, bindDataId = string.Empty;
            string dataId;
            if (account.Length > 0 && _world.Binds.TryGetValue(account, out dataId))
            {
                bindAccount = account;
                bindDataId = dataId;
            }
            else if (deviceId.Length > 0)
            {
                var owner = _world.Binds.FirstOrDefault(b => b.Value == deviceId).Key;
                if (owner != null)
                    bindAccount = owner;
            }
            return Ok(new JObject { ["BindAccount"] = bindAccount, ["BindDeviceId"] = bindDataId },
                string.Format("account '{0}' device '{1}' -> account '{2}' data '{3}'", account, deviceId, bindAccount, bindDataId));
        }

        /// <summary>
        /// {"Account","DataId","Country","Platform"}: binds the account to that DataId (the device's data), or to new
        /// data when DataId is empty or already another account's. An account already bound keeps its data.
        /// </summary>
        Reply Binding(JObject request)
        {
            var account = (Str(request, "Account") ?? string.Empty).Trim();
            var dataId = (Str(request, "DataId") ?? string.Empty).Trim();
            if (account.Length == 0)
                return Error((int)DDayError.Unknown, "no account");
            string bound;
            if (!_world.Binds.TryGetValue(account, out bound))
            {
                if (dataId.Length == 0 || _world.Binds.ContainsValue(dataId))
                    dataId = "acct-" + Guid.NewGuid().ToString("N");
                _world.Binds[account] = dataId;
                _world.SaveBinds();
                bound = dataId;
            }
            return Ok(new JObject { ["Account"] = account, ["DeviceId"] = bound }, string.Format("account '{0}' -> data '{1}'", account, bound));
        }

        /// <summary>
        /// {"DataId","Version","Country","Ip","Platform"}: logs the player in (a new DataId gets a new player). Refused
        /// with -100007 and the seconds left while their base is attacked, 32 when the version is too old. The same
        /// DataId on another connection is kicked (KickUser), unless that connection is of the same device: the game
        /// reloading its Loading scene connects again and leaves its earlier connection open, which then only ends.
        /// </summary>
        Reply Login(SwallowConnection connection, JObject request)
        {
            var dataId = (Str(request, "DataId") ?? string.Empty).Trim();
            var version = Str(request, "Version") ?? string.Empty;
            var now = GameWorld.Now();
            if (dataId.Length == 0)
                return Error((int)DDayError.Unknown, "no DataId");
            if (!string.IsNullOrEmpty(_settings.MinClientVersion) && (!Version.TryParse(version, out var parsed) || parsed < Version.Parse(_settings.MinClientVersion)))
                return Error((int)DDayError.ForceUpdate, "version " + version + " older than " + _settings.MinClientVersion);
            var combat = _world.RunningCombatAgainst(dataId, _settings.CombatTimeout, now);
            if (combat != null)
            {
                var wait = Math.Max(1, (int)Math.Ceiling(combat.BeginTime + _settings.CombatTimeout - now));
                List<SwallowConnection> waiting;
                if (!_waitingForCombat.TryGetValue(dataId, out waiting))
                    _waitingForCombat[dataId] = waiting = new List<SwallowConnection>();
                if (!waiting.Contains(connection))
                    waiting.Add(connection);
                var refused = Error(BeingAttacked, "base under attack, " + wait + " s left");
                ((JObject)refused.Json)["ErrorMessage"] = wait.ToString(CultureInfo.InvariantCulture);
                return refused;
            }

            if (connection.DataId != null)
                EndSession(connection, now);
            var other = OnlineConnection(dataId);
            if (other != null && other != connection)
            {
                EndSession(other, now);
                if (connection.DeviceId == null || connection.DeviceId != other.DeviceId)
                    NotifyLater(other, DDayError.KickUser);
            }

            var info = _world.PlayerOrNew(dataId);
            var meta = _world.Meta(dataId);
            meta.Country = Str(request, "Country");
            meta.Platform = Str(request, "Platform");
            meta.Version = version;
            meta.LastLogin = now;
            Settle(info, now);
            var onlineTime = OnlineToday(dataId, now);
            connection.DataId = dataId;
            connection.LoginTime = now;
            _online[dataId] = connection;
            _world.Save(dataId);
            var reply = Ok(null, string.Format("player {0} (Id {1}), online today {2} s", dataId, info.Id, onlineTime));
            ((JObject)reply.Json)["OnlineTime"] = onlineTime;
            return reply;
        }

        Reply Logout(SwallowConnection connection)
        {
            var dataId = connection.DataId;
            EndSession(connection, GameWorld.Now());
            return Ok(null, "player " + dataId + " logged out");
        }

        /// <summary>{"Id":null} the player's own PlayerStaticInfo, {"Id":n} that of the player with Id n.</summary>
        Reply LoadPlayer(PlayerStaticInfo info, JObject request, double now)
        {
            var id = request["Id"];
            var target = info;
            if (id != null && id.Type != JTokenType.Null)
            {
                target = _world.PlayerById(Int(request, "Id"));
                if (target == null)
                    return Error((int)DDayError.Unknown, "no player with Id " + id);
                if (target != info)
                {
                    Settle(target, now);
                    _world.Save(target.DataId);
                }
            }
            return Ok(target, "player " + target.DataId + " level " + target.Level);
        }
    }
}
