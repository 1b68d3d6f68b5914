/*
 * Loads the game's configuration tables at startup by comparing a VersionManager kept on the
 * device with one downloaded from storage, then builds the logged-in player's client model from
 * the server's player record. GetVersionManager must fill both managers first. After that, each
 * Get...Config loader either reads its table from Persistence when the local and server names
 * match, or downloads, decompresses, parses and saves it, records the new name and sets
 * GlobalContext.Current.Step. PrepareBuildingsConfig and PrepareArmoryTechnologyConfig merge group
 * tables into index tables, so those tables must be loaded first. GetUserData then builds
 * LogonUserJson; the remaining methods move replays, other players' data and island resource data.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using VelveNo.DDay.DataModels;
using UnityEngine;

#endregion

/// <summary>
///     联网数据管理类
/// </summary>
public class NetworkDataAcquisition
{
    /// <summary>
    /// Copy of the VersionManager kept on the device. Each config field holds the name of the table
    /// last stored, and that name is also the table's Persistence key. A loader changes its field
    /// and re-saves the whole object only after its table has been parsed and saved. A failure
    /// part-way therefore leaves the old name in place, and the next run tries the download again.
    /// </summary>
    private static VersionManager _localVersionManager;

    /// <summary>
    /// VersionManager downloaded by GetVersionManager. Its Game value decides whether a game update
    /// is required, and each other field names the current table to fetch. Every loader below reads
    /// it, so GetVersionManager must have finished successfully first; otherwise the loaders hit a
    /// NullReferenceException.
    /// </summary>
    private static VersionManager _serverVersionManager;

    /// <summary>
    /// Client-side model of the logged-in player. ConvertPlayerData rebuilds it from scratch on
    /// each load and GetUserData then patches it. PrepareArmoryTechnologyConfig,
    /// PrepareUserMapIsland, ConvertToMapIslands and UploadResourceData all read it, so it has to
    /// exist before any of them runs.
    /// </summary>
    public static UserAllInfo LogonUserJson;

    /// <summary>
    /// Model of another player that is shown to the user. GetOtherUserInfo and GetResourceData
    /// replace it with a fresh empty instance before their request completes. Anything reading it
    /// during a request sees blank data, and after a failed request it stays blank.
    /// </summary>
    public static UserAllInfo ShowUserJson;

    /// <summary>
    /// NPC list loaded by GetNPCConfig. It is versioned under the VersionManager field
    /// MapzoneIndexConfig and saved under that name.
    /// </summary>
    public static List<NPC> NPCConfigs;

    /// <summary>
    /// Doctor table. It comes from the bundled resource when either VersionManager lacks a
    /// DoctorConfig name; otherwise it is read from Persistence or downloaded.
    /// </summary>
    public static List<DoctorConfig> DoctorConfigs;

    /// <summary>
    /// Backing field for ResourcesIslandLevelConfigs; it stays null until the first read.
    /// </summary>
    private static List<ResourcesIslandLevelConfig> _resourcesIslandLevelConfigs;

    private static string buildinginfos = string.Empty;

    /// <summary>
    ///     进度条(0, 1)
    /// </summary>
    public static float Progress { get; set; }

    /// <summary>
    ///     变量配置
    /// </summary>
    public static VariableConfig VariableConfigs { get; private set; }

    /// <summary>
    ///     所有作战兵种配置
    /// </summary>
    public static Dictionary<int, ArmoryTechnologyConfig> ArmoryTechnologyConfigs { get; private set; }

    /// <summary>
    ///     战舰攻击装置配置
    /// </summary>
    public static Dictionary<int, AttackToolsConfig> AttackToolsConfigs { get; private set; }

    /// <summary>
    ///     基地配置
    /// </summary>
    public static Dictionary<int, BaseConfig> BaseConfigs { get; private set; }

    /// <summary>
    ///     建筑物配置
    /// </summary>
    public static Dictionary<int, BuildingsConfig> BuildingsConfigs { get; private set; }

    /// <summary>
    ///     防御建筑物配置
    /// </summary>
    public static Dictionary<int, DefensiveBuildingsConfig> DefensiveBuildingsConfigs { get; private set; }

    /// <summary>
    ///     经济建筑物配置
    /// </summary>
    public static Dictionary<int, EconomyBuildingsConfig> EconomyBuildingsConfigs { get; private set; }

    /// <summary>
    ///     支援建筑物配置
    /// </summary>
    public static Dictionary<int, SupportBuildingsConfig> SupportBuildingsConfigs { get; private set; }

    /// <summary>
    ///     自然产物信息
    /// </summary>
    public static Dictionary<int, NaturalProductsConfig> NaturalProductsConfigs { get; private set; }

    /// <summary>
    ///     装饰物配置
    /// </summary>
    public static Dictionary<int, DecorativeBuildingsConfig> DecorativeBuildingsConfigs { get; private set; }

    /// <summary>
    ///     部队配置
    /// </summary>
    public static Dictionary<int, TroopsConfig> TroopsConfigs { get; private set; }

    /// <summary>
    ///     大地图配置
    /// </summary>
    public static WorldMapConfig MapzoneConfigs { get; private set; }

    /// <summary>
    ///     大地图岛屿配置
    /// </summary>
    public static MapIslandsConfig MapIslandsConfig { get; private set; }

    /// <summary>
    ///     宝石配置
    /// </summary>
    public static Dictionary<int, GemConfig> GemConfigs { get; set; }

    /// <summary>
    ///     宝石科技配置
    /// </summary>
    public static Dictionary<int, List<GemTechnologyConfig>> GemTechnologyConfigs { get; set; }

    /// <summary>
    ///     建筑物数量限制
    /// </summary>
    public static Dictionary<int, int>[] BuildingCountLimit { get; private set; }

    /// <summary>
    ///     成就配置
    /// </summary>
    public static Dictionary<string, AchievementsConfig> AchievementsConfigs { get; private set; }

    public static HighScoreModel[] GlobalHighScore { get; set; }

    public static HighScoreModel[] LocalHighScore { get; set; }

    /// <summary>
    /// Loaded lazily from a bundled Resources text asset on the first read and cached for the rest
    /// of the session. Unlike the Get...Config tables, it is never downloaded or compared by name.
    /// PrepareUserMapIsland reads it to fill in missing resource steps and levels.
    /// </summary>
    public static List<ResourcesIslandLevelConfig> ResourcesIslandLevelConfigs
    {
        get
        {
            // Only a null cache triggers loading. An empty parsed list is kept and never reloaded,
            // while a parse that yields null causes another load on the next read.
            if (_resourcesIslandLevelConfigs == null)
            {
                var textAsset = Resources.Load<TextAsset>("Data/ResourcesIslandLevelConfig");
                _resourcesIslandLevelConfigs = textAsset.text.ToObjects<List<ResourcesIslandLevelConfig>>();
            }

            return _resourcesIslandLevelConfigs;
        }
    }

    /// <summary>
    ///     获取VM
    /// </summary>
    public static void GetVersionManager()
    {
        // This fixed key names the server's VersionManager in Config storage. The same key also
        // holds the local copy, read through PlayerPrefs and saved through Persistence. Changing
        // the key makes every device start from a fresh local manager.
        AEStorageClientManager.Download(DirType.Config, "VersionManager_1_2_3_0", (scuess, result) =>
        {
            // The download callback only forwards to Loom.QueueOnMainThread. Parsing, PlayerPrefs,
            // Persistence and GlobalContext are all touched inside the queued action, not in the
            // download callback itself.
            Loom.QueueOnMainThread(() =>
            {
                // Three things can fail here: the transfer, an empty payload, or a result that
                // cannot be parsed. Each is only logged and Step is not advanced, so startup
                // loading does not move past this stage on that run.
                if (scuess)
                {
                    if (!string.IsNullOrEmpty(result))
                    {
                        try
                        {
                            // compare stays 0 when no usable local manager exists, so a first run
                            // takes the no-update branch below and adopts the server's Game value.
                            var compare = 0;
                            AEDebugger.Info(result);
                            // Payloads are GZip-compressed text. Both the raw string and the
                            // decompressed string are written to the log.
                            result = GZipHelper.Decompress(result);
                            AEDebugger.Info(result);
                            _serverVersionManager = result.ToObjects<VersionManager>();
                            // A null parse result ends here with an error log. An exception from
                            // decompressing or parsing is handled by the catch below instead.
                            if (_serverVersionManager == null)
                            {
                                AEDebugger.Error("Version manager isn't exits on server side.".GetString());
                                return;
                            }

                            // The local copy is read from PlayerPrefs under the same key. If the
                            // value is empty, or parses to null, a fresh VersionManager is used
                            // instead, and its config names are compared with the server's by each
                            // loader.
                            var json = PlayerPrefs.GetString("VersionManager_1_2_3_0");
                            if (!string.IsNullOrEmpty(json))
                            {
                                _localVersionManager = json.ToObjects<VersionManager>();
                            }

                            if (_localVersionManager == null)
                            {
                                _localVersionManager = new VersionManager();
                            }
                            else
                            {
                                // A negative result means the local Game string is older. For
                                // example, local "1.2.9" against server "1.2.10" compares 9 with
                                // 10 in the third part and gives a negative number.
                                compare = CompareVersion(_localVersionManager.Game, _serverVersionManager.Game);
                            }

                            // If the local game is older, UpdateGame is called and nothing is
                            // saved or stepped. If it is equal or newer, it is overwritten with
                            // the server's Game, the local manager is saved, and Step is set to 3.
                            if (compare < 0)
                            {
                                GlobalContext.Current.UpdateGame();
                            }
                            else
                            {
                                _localVersionManager.Game = _serverVersionManager.Game;
                                Persistence.Save("VersionManager_1_2_3_0", _localVersionManager);
                                GlobalContext.Current.Step = 3;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions from decompressing, parsing or saving are logged only;
                            // Step keeps its previous value.
                            AEDebugger.Error(ex);
                        }
                    }
                    else
                    {
                        AEDebugger.Error("Version manager isn't exits on server side.".GetString());
                    }
                }
                else
                {
                    AEDebugger.Error("Connect to server failed.".GetString());
                }
            });
        });
    }

    /// <summary>
    /// Compares two version strings part by part. Numeric pairs compare as numbers, any non-numeric
    /// pair compares ordinally, and a missing trailing part counts as "0". The first nonzero
    /// difference is returned, so callers should test only its sign, not its size.
    /// </summary>
    private static int CompareVersion(string a, string b)
    {
        // Null is treated as empty. An empty string splits into one empty part, which fails int
        // parsing and so falls back to the ordinal comparison. Both separators count, so "1_2_3"
        // and "1.2.3" compare as equal.
        var pa = (a ?? string.Empty).Split('.', '_');
        var pb = (b ?? string.Empty).Split('.', '_');
        for (var i = 0; i < Math.Max(pa.Length, pb.Length); i++)
        {
            var sa = i < pa.Length ? pa[i] : "0";
            var sb = i < pb.Length ? pb[i] : "0";
            int na, nb;
            // Both parts must parse for the numeric branch, where "10" against "9" is positive;
            // compared ordinally, "10" would sort before "9". A pair such as "2" against "b" falls
            // back to CompareOrdinal on the raw strings.
            var c = int.TryParse(sa, out na) && int.TryParse(sb, out nb)
                ? na.CompareTo(nb)
                : string.CompareOrdinal(sa, sb);
            if (c != 0)
            {
                return c;
            }
        }

        // Every part matched, including padded ones, so the versions are equal.
        return 0;
    }

    /// <summary>
    ///     获取变量配置
    /// </summary>
    public static void GetVariableConfig()
    {
        AEDebugger.Info("获取版本管理器成功, 正在获取变量配置。");
        // Progress is set at fixed checkpoints spread across the loaders: 0.4 here, then 0.5, 0.6,
        // 0.7, 0.8 and 0.85 later. It does not track individual tables.
        Progress = 0.4f;
        // Equal names mean the table stored under that name is current. It is read from
        // Persistence with no network call, and Step is set synchronously. Any difference,
        // including a name present on only one side, triggers a download.
        if (_localVersionManager.VariableConfig == _serverVersionManager.VariableConfig)
        {
            VariableConfigs = Persistence.Get<VariableConfig>(_localVersionManager.VariableConfig);
            GlobalContext.Current.Step = 5;
        }
        else
        {
            // The server's name serves twice: as the storage key for the download and, after
            // success, as the Persistence key the table is saved under.
            AEStorageClientManager.Download(DirType.Config, _serverVersionManager.VariableConfig, (scuess, result) =>
            {
                Loom.QueueOnMainThread(() =>
                {
                    if (scuess)
                    {
                        if (!string.IsNullOrEmpty(result))
                        {
                            try
                            {
                                // The order matters. The table is parsed and saved under its new
                                // name before the local name is switched and the manager re-saved.
                                // An exception in between keeps the old name, so a later run
                                // downloads the table again.
                                result = GZipHelper.Decompress(result);
                                VariableConfigs = result.ToObjects<VariableConfig>();
                                Persistence.Save(_serverVersionManager.VariableConfig, VariableConfigs);
                                _localVersionManager.VariableConfig = _serverVersionManager.VariableConfig;
                                Persistence.Save("VersionManager_1_2_3_0", _localVersionManager);
                                // Step 5 is reached only on success; the error branches below
                                // leave Step unchanged.
                                GlobalContext.Current.Step = 5;
                            }
                            catch (Exception ex)
                            {
                                AEDebugger.Error(ex);
                            }
                        }
                        else
                        {
                            AEDebugger.Error("Variable config isn't exits on server side.".GetString());
                        }
                    }
                    else
                    {
                        AEDebugger.Error("Connect to server failed.".GetString());
                    }
                });
            });
        }
    }

    /// <summary>
    ///     获取战舰攻击装置配置
    /// </summary>
    public static void GetAttackToolsConfig()
    {
        AEDebugger.Info("获取变量配置成功, 正在获取战舰攻击装置配置。");
        // Uses the same name test as the other loaders. PrepareArmoryTechnologyConfig later reads
        // AttackToolsConfigs for technologies in the AttackTools group, so this table must be
        // loaded before GetUserData runs.
        if (_localVersionManager.AttackToolsConfig == _serverVersionManager.AttackToolsConfig)
        {
            AttackToolsConfigs =
                Persistence.Get<Dictionary<int, AttackToolsConfig>>(_localVersionManager.AttackToolsConfig);
            GlobalContext.Current.Step = 7;
        }
        else
        {
            // The download is keyed by the server's AttackToolsConfig name under DirType.Config.
            AEStorageClientManager.Download(DirType.Config, _serverVersionManager.AttackToolsConfig, (scuess, result) =>
            {
                Loom.QueueOnMainThread(() =>
                {
                    if (scuess)
                    {
                        if (!string.IsNullOrEmpty(result))
                        {
                            try
                            {
                                result = GZipHelper.Decompress(result);
                                // The dictionary keys are the type ids that
                                // ArmoryTechnologyConfigs entries in the AttackTools group use to
                                // find their data here.
                                AttackToolsConfigs = result.ToObjects<Dictionary<int, AttackToolsConfig>>();
                                Persistence.Save(_serverVersionManager.AttackToolsConfig, AttackToolsConfigs);
                                _localVersionManager.AttackToolsConfig = _serverVersionManager.AttackToolsConfig;
                                // The whole local manager is saved every time, so the stored copy
                                // carries the names of every table updated up to this point.
                                Persistence.Save("VersionManager_1_2_3_0", _localVersionManager);
                                GlobalContext.Current.Step = 7;
                            }
                            catch (Exception ex)
                            {
                                AEDebugger.Error(ex);
                            }
                        }
                        else
                        {
                            AEDebugger.Error("Attack tools config isn't exits on server side.".GetString());
                        }
                    }
                    else
                    {
                        AEDebugger.Error("Connect to server failed.".GetString());
                    }
                });
            });
        }
    }

    /// <summary>
    ///     获取基地配置
    /// </summary>
    public static void GetBaseConfig()
    {
        AEDebugger.Info("获取战舰攻击装置配置成功, 正在获取基地配置。");
        // BaseConfigs shares its keys with BuildingsConfigs. PrepareBuildingsConfig looks up every
        // Base-group building here, so this table must be loaded before GetBuildingsConfig runs.
        if (_localVersionManager.BaseConfig == _serverVersionManager.BaseConfig)
        {
            BaseConfigs = Persistence.Get<Dictionary<int, BaseConfig>>(_localVersionManager.BaseConfig);
            GlobalContext.Current.Step = 9;
        }
        else
        {
            // A failed or empty download leaves both BaseConfigs and the recorded local name
            // unchanged.
            AEStorageClientManager.Download(DirType.Config, _serverVersionManager.BaseConfig, (scuess, result) =>
            {
                Loom.QueueOnMainThread(() =>
                {
                    if (scuess)
                    {
                        if (!string.IsNullOrEmpty(result))
                        {
                            try
                            {
                                result = GZipHelper.Decompress(result);
                                BaseConfigs = result.ToObjects<Dictionary<int, BaseConfig>>();
                                Persistence.Save(_serverVersionManager.BaseConfig, BaseConfigs);
                                _localVersionManager.BaseConfig = _serverVersionManager.BaseConfig;
                                Persistence.Save("VersionManager_1_2_3_0", _localVersionManager);
                                GlobalContext.Current.Step = 9;
                            }
                            catch (Exception ex)
                            {
                                AEDebugger.Error(ex);
                            }
                        }
                        else
                        {
                            AEDebugger.Error("Base config isn't exits on server side.".GetString());
                        }
                    }
                    else
                    {
                        AEDebugger.Error("Connect to server failed.".GetString());
                    }
                });
            });
        }
    }

    /// <summary>
    ///     获取防御建筑物配置
    /// </summary>
    public static void GetDefensiveBuildingsConfig()
    {
        AEDebugger.Info("获取基地配置成功, 正在获取防御建筑物配置。");
        // Two merges read this table. PrepareBuildingsConfig uses it for the DefensiveBuildings
        // group, and PrepareArmoryTechnologyConfig takes research costs and times from its levels.
        if (_localVersionManager.DefensiveBuildingsConfig == _serverVersionManager.DefensiveBuildingsConfig)
        {
            DefensiveBuildingsConfigs =
                Persistence.Get<Dictionary<int, DefensiveBuildingsConfig>>(_localVersionManager
                    .DefensiveBuildingsConfig);
            GlobalContext.Current.Step = 11;
        }
        else
        {
            // The wrapped download call behaves like the other loaders: the table is saved first
            // and the name switched second, and only a successful pass sets Step 11.
            AEStorageClientManager.Download(DirType.Config, _serverVersionManager.DefensiveBuildingsConfig,
                (scuess, result) =>
                {
                    Loom.QueueOnMainThread(() =>
                    {
                        if (scuess)
                        {
                            if (!string.IsNullOrEmpty(result))
                            {
                                try
                                {
                                    result = GZipHelper.Decompress(result);
                                    DefensiveBuildingsConfigs =
                                        result.ToObjects<Dictionary<int, DefensiveBuildingsConfig>>();
                                    Persistence.Save(_serverVersionManager.DefensiveBuildingsConfig,
                                        DefensiveBuildingsConfigs);
                                    _localVersionManager.DefensiveBuildingsConfig =
                                        _serverVersionManager.DefensiveBuildingsConfig;
                                    Persistence.Save("VersionManager_1_2_3_0", _localVersionManager);
                                    GlobalContext.Current.Step = 11;
                                }
                                catch (Exception ex)
                                {
                                    AEDebugger.Error(ex);
                                }
                            }
                            else
                            {
                                AEDebugger.Error("Defensive buildings config isn't exits on server side.".GetString());
                            }
                        }
                        else
                        {
                            AEDebugger.Error("Connect to server failed.".GetString());
                        }
                    });
                });
        }
    }

    /// <summary>
    ///     获取经济建筑物配置
    /// </summary>
    public static void GetEconomyBuildingsConfig()
    {
        AEDebugger.Info("获取防御建筑物配置成功, 正在获取经济建筑物配置。");
        // Progress moves to 0.5 here, whether or not this table needs downloading.
        Progress = 0.5f;
        // Economy levels supply the per-hour production and capacity values that
        // PrepareBuildingsConfig copies into BuildingLevel.
        if (_localVersionManager.EconomyBuildingsConfig == _serverVersionManager.EconomyBuildingsConfig)
        {
            EconomyBuildingsConfigs =
                Persistence.Get<Dictionary<int, EconomyBuildingsConfig>>(_localVersionManager.EconomyBuildingsConfig);
            GlobalContext.Current.Step = 13;
        }
        else
        {
            AEStorageClientManager.Download(DirType.Config, _serverVersionManager.EconomyBuildingsConfig,
                (scuess, result) =>
                {
                    Loom.QueueOnMainThread(() =>
                    {
                        if (scuess)
                        {
                            if (!string.IsNullOrEmpty(result))
                            {
                                try
                                {
                                    result = GZipHelper.Decompress(result);
                                    EconomyBuildingsConfigs = result.ToObjects<Dictionary<int, EconomyBuildingsConfig>>();
                                    Persistence.Save(_serverVersionManager.EconomyBuildingsConfig,
                                        EconomyBuildingsConfigs);
                                    _localVersionManager.EconomyBuildingsConfig =
                                        _serverVersionManager.EconomyBuildingsConfig;
                                    Persistence.Save("VersionManager_1_2_3_0", _localVersionManager);
                                    // Step 13 is set only after the table and the updated local
                                    // manager have both been saved.
                                    GlobalContext.Current.Step = 13;
                                }
                                catch (Exception ex)
                                {
                                    AEDebugger.Error(ex);
                                }
                            }
                            else
                            {
                                AEDebugger.Error("Economy buildings config isn't exits on server side.".GetString());
                            }
                        }
                        else
                        {
                            AEDebugger.Error("Connect to server failed.".GetString());
                        }
                    });
                });
        }
    }

    /// <summary>
    ///     获取支援建筑物配置
    /// </summary>
    public static void GetSupportBuildingsConfig()
    {
        AEDebugger.Info("获取经济建筑物配置成功, 正在获取支援建筑物配置。");
        // Support levels supply the troop, energy and statue capacities that
        // PrepareBuildingsConfig copies into BuildingLevel.
        if (_localVersionManager.SupportBuildingsConfig == _serverVersionManager.SupportBuildingsConfig)
        {
            SupportBuildingsConfigs =
                Persistence.Get<Dictionary<int, SupportBuildingsConfig>>(_localVersionManager.SupportBuildingsConfig);
            GlobalContext.Current.Step = 15;
        }
        else
        {
            AEStorageClientManager.Download(DirType.Config, _serverVersionManager.SupportBuildingsConfig,
                (scuess, result) =>
                {
                    Loom.QueueOnMainThread(() =>
                    {
                        if (scuess)
                        {
                            if (!string.IsNullOrEmpty(result))
                            {
                                try
                                {
                                    result = GZipHelper.Decompress(result);
                                    SupportBuildingsConfigs = result.ToObjects<Dictionary<int, SupportBuildingsConfig>>();
                                    Persistence.Save(_serverVersionManager.SupportBuildingsConfig,
                                        SupportBuildingsConfigs);
                                    _localVersionManager.SupportBuildingsConfig =
                                        _serverVersionManager.SupportBuildingsConfig;
                                    Persistence.Save("VersionManager_1_2_3_0", _localVersionManager);
                                    // Step 15 is set on success; on failure the loader logs and
                                    // stops here.
                                    GlobalContext.Current.Step = 15;
                                }
                                catch (Exception ex)
                                {
                                    AEDebugger.Error(ex);
                                }
                            }
                            else
                            {
                                AEDebugger.Error("Support buildings config isn't exits on server side.".GetString());
                            }
                        }
                        else
                        {
                            AEDebugger.Error("Connect to server failed.".GetString());
                        }
                    });
                });
        }
    }

    /// <summary>
    ///     获取自然产物信息配置
    /// </summary>
    public static void GetNaturalProductsConfig()
    {
        AEDebugger.Info("获取支援建筑物配置成功, 正在获取自然产物配置。");
        // Natural product levels supply the gold cost and the wood or stone gained, which
        // PrepareBuildingsConfig copies.
        if (_localVersionManager.NaturalProductsConfig == _serverVersionManager.NaturalProductsConfig)
        {
            NaturalProductsConfigs =
                Persistence.Get<Dictionary<int, NaturalProductsConfig>>(_localVersionManager.NaturalProductsConfig);
            GlobalContext.Current.Step = 17;
        }
        else
        {
            AEStorageClientManager.Download(DirType.Config, _serverVersionManager.NaturalProductsConfig,
                (scuess, result) =>
                {
                    Loom.QueueOnMainThread(() =>
                    {
                        if (scuess)
                        {
                            if (!string.IsNullOrEmpty(result))
                            {
                                try
                                {
                                    result = GZipHelper.Decompress(result);
                                    NaturalProductsConfigs = result.ToObjects<Dictionary<int, NaturalProductsConfig>>();
                                    Persistence.Save(_serverVersionManager.NaturalProductsConfig,
                                        NaturalProductsConfigs);
                                    _localVersionManager.NaturalProductsConfig =
                                        _serverVersionManager.NaturalProductsConfig;
                                    Persistence.Save("VersionManager_1_2_3_0", _localVersionManager);
                                    // Step 17 is set on success.
                                    GlobalContext.Current.Step = 17;
                                }
                                catch (Exception ex)
                                {
                                    AEDebugger.Error(ex);
                                }
                            }
                            else
                            {
                                AEDebugger.Error("Support buildings config isn't exits on server side.".GetString());
                            }
                        }
                        else
                        {
                            AEDebugger.Error("Connect to server failed.".GetString());
                        }
                    });
                });
        }
    }

    /// <summary>
    ///     获取装饰物配置
    /// </summary>
    public static void GetDecorativeBuildingsConfig()
    {
        AEDebugger.Info("获取自然产物配置成功, 正在获取装饰物配置。");
        // Decorative entries have no level array. PrepareBuildingsConfig builds a single level for
        // each from the entry's HitPoints and Prefab.
        if (_localVersionManager.DecorativeBuildingsConfig == _serverVersionManager.DecorativeBuildingsConfig)
        {
            DecorativeBuildingsConfigs =
                Persistence.Get<Dictionary<int, DecorativeBuildingsConfig>>(_localVersionManager
                    .DecorativeBuildingsConfig);
            GlobalContext.Current.Step = 19;
        }
        else
        {
            AEStorageClientManager.Download(DirType.Config, _serverVersionManager.DecorativeBuildingsConfig,
                (scuess, result) =>
                {
                    Loom.QueueOnMainThread(() =>
                    {
                        if (scuess)
                        {
                            if (!string.IsNullOrEmpty(result))
                            {
                                try
                                {
                                    result = GZipHelper.Decompress(result);
                                    DecorativeBuildingsConfigs =
                                        result.ToObjects<Dictionary<int, DecorativeBuildingsConfig>>();
                                    Persistence.Save(_serverVersionManager.DecorativeBuildingsConfig,
                                        DecorativeBuildingsConfigs);
                                    _localVersionManager.DecorativeBuildingsConfig =
                                        _serverVersionManager.DecorativeBuildingsConfig;
                                    Persistence.Save("VersionManager_1_2_3_0", _localVersionManager);
                                    // Step 19 is set on success.
                                    GlobalContext.Current.Step = 19;
                                }
                                catch (Exception ex)
                                {
                                    AEDebugger.Error(ex);
                                }
                            }
                            else
                            {
                                AEDebugger.Error("Support buildings config isn't exits on server side.".GetString());
                            }
                        }
                        else
                        {
                            AEDebugger.Error("Connect to server failed.".GetString());
                        }
                    });
                });
        }
    }

    /// <summary>
    ///     获取部队配置
    /// </summary>
    public static void GetTroopsConfig()
    {
        AEDebugger.Info("获取装饰物配置成功, 正在获取部队配置。");
        // Progress moves to 0.6 here.
        Progress = 0.6f;
        // TroopsConfigs is used three times later: by PrepareArmoryTechnologyConfig for the Troops
        // group, and by ConvertPlayerData and GetOtherUserInfoCallback to time troops that are
        // still training.
        if (_localVersionManager.TroopsConfig == _serverVersionManager.TroopsConfig)
        {
            TroopsConfigs = Persistence.Get<Dictionary<int, TroopsConfig>>(_localVersionManager.TroopsConfig);
            GlobalContext.Current.Step = 21;
        }
        else
        {
            AEStorageClientManager.Download(DirType.Config, _serverVersionManager.TroopsConfig, (scuess, result) =>
            {
                Loom.QueueOnMainThread(() =>
                {
                    if (scuess)
                    {
                        if (!string.IsNullOrEmpty(result))
                        {
                            try
                            {
                                result = GZipHelper.Decompress(result);
                                TroopsConfigs = result.ToObjects<Dictionary<int, TroopsConfig>>();
                                Persistence.Save(_serverVersionManager.TroopsConfig, TroopsConfigs);
                                _localVersionManager.TroopsConfig = _serverVersionManager.TroopsConfig;
                                Persistence.Save("VersionManager_1_2_3_0", _localVersionManager);
                                GlobalContext.Current.Step = 21;
                            }
                            catch (Exception ex)
                            {
                                AEDebugger.Error(ex);
                            }
                        }
                        else
                        {
                            AEDebugger.Error("Version manager isn't exits on server side.".GetString());
                        }
                    }
                    else
                    {
                        AEDebugger.Error("Connect to server failed.".GetString());
                    }
                });
            });
        }
    }

    /// <summary>
    ///     获取大地图配置
    /// </summary>
    public static void GetMapzoneConfig()
    {
        AEDebugger.Info("获取部队配置成功, 正在获取大地图配置。");
        // The world map table is stored as a single WorldMapConfig rather than a dictionary.
        // PrepareUserMap looks islands up in it by id.
        if (_localVersionManager.MapzoneConfig == _serverVersionManager.MapzoneConfig)
        {
            MapzoneConfigs = Persistence.Get<WorldMapConfig>(_localVersionManager.MapzoneConfig);
            GlobalContext.Current.Step = 23;
        }
        else
        {
            AEStorageClientManager.Download(DirType.Config, _serverVersionManager.MapzoneConfig, (scuess, result) =>
            {
                Loom.QueueOnMainThread(() =>
                {
                    if (scuess)
                    {
                        if (!string.IsNullOrEmpty(result))
                        {
                            try
                            {
                                result = GZipHelper.Decompress(result);
                                MapzoneConfigs = result.ToObjects<WorldMapConfig>();
                                Persistence.Save(_serverVersionManager.MapzoneConfig, MapzoneConfigs);
                                _localVersionManager.MapzoneConfig = _serverVersionManager.MapzoneConfig;
                                Persistence.Save("VersionManager_1_2_3_0", _localVersionManager);
                                GlobalContext.Current.Step = 23;
                            }
                            catch (Exception ex)
                            {
                                AEDebugger.Error(ex);
                            }
                        }
                        else
                        {
                            AEDebugger.Error("Version manager isn't exits on server side.".GetString());
                        }
                    }
                    else
                    {
                        AEDebugger.Error("Connect to server failed.".GetString());
                    }
                });
            });
        }
    }

    /// <summary>
    /// Loads the island list used to build and repair each player's map. When no local name exists
    /// yet, it uses the bundled asset instead of downloading. Otherwise it follows the usual rule:
    /// read from Persistence when the names match, download when they differ. Each successful path
    /// sets Step 23.
    /// </summary>
    public static void GetMapIslandsConfig()
    {
        AEDebugger.Info("获取部队配置成功, 正在获取大地图配置。");
        if (string.IsNullOrEmpty(_localVersionManager.MapIslandsConfig))
        {
            // On a first run the bundled text is parsed and stored, and the bundled name is
            // recorded locally. The next run compares that name with the server's and downloads
            // only if they differ.
            var textAsset = Resources.Load<TextAsset>("Data/MapIslandsConfig_1_0_0_7");
            MapIslandsConfig = textAsset.text.ToObjects<MapIslandsConfig>();
            Persistence.Save(_serverVersionManager.MapIslandsConfig, MapIslandsConfig);
            _localVersionManager.MapIslandsConfig = "MapIslandsConfig_1_0_0_7";
            Persistence.Save("VersionManager_1_2_3_0", _localVersionManager);
            GlobalContext.Current.Step = 23;
        }
        else if (_localVersionManager.MapIslandsConfig == _serverVersionManager.MapIslandsConfig)
        {
            MapIslandsConfig = Persistence.Get<MapIslandsConfig>(_localVersionManager.MapIslandsConfig);
            GlobalContext.Current.Step = 23;
        }
        else
        {
            // A download here replaces both MapIslandsConfig and the recorded local name; a
            // failure keeps the earlier ones.
            AEStorageClientManager.Download(DirType.Config, _serverVersionManager.MapIslandsConfig, (scuess, result) =>
            {
                Loom.QueueOnMainThread(() =>
                {
                    if (scuess)
                    {
                        if (!string.IsNullOrEmpty(result))
                        {
                            try
                            {
                                result = GZipHelper.Decompress(result);
                                MapIslandsConfig = result.ToObjects<MapIslandsConfig>();
                                Persistence.Save(_serverVersionManager.MapIslandsConfig, MapIslandsConfig);
                                _localVersionManager.MapIslandsConfig = _serverVersionManager.MapIslandsConfig;
                                Persistence.Save("VersionManager_1_2_3_0", _localVersionManager);
                                GlobalContext.Current.Step = 23;
                            }
                            catch (Exception ex)
                            {
                                AEDebugger.Error(ex);
                            }
                        }
                        else
                        {
                            AEDebugger.Error("Version manager isn't exits on server side.".GetString());
                        }
                    }
                    else
                    {
                        AEDebugger.Error("Connect to server failed.".GetString());
                    }
                });
            });
        }
    }

    /// <summary>
    ///     获取NPC配置
    /// </summary>
    public static void GetNPCConfig()
    {
        AEDebugger.Info("获取大地图配置成功, 正在获取NPC配置。");
        // The NPC list is versioned under the MapzoneIndexConfig field and saved under that name.
        if (_localVersionManager.MapzoneIndexConfig == _serverVersionManager.MapzoneIndexConfig)
        {
            NPCConfigs = Persistence.Get<List<NPC>>(_localVersionManager.MapzoneIndexConfig);
            GlobalContext.Current.Step = 25;
        }
        else
        {
            AEStorageClientManager.Download(DirType.Config, _serverVersionManager.MapzoneIndexConfig,
                (scuess, result) =>
                {
                    Loom.QueueOnMainThread(() =>
                    {
                        if (scuess)
                        {
                            if (!string.IsNullOrEmpty(result))
                            {
                                try
                                {
                                    result = GZipHelper.Decompress(result);
                                    NPCConfigs = result.ToObjects<List<NPC>>();
                                    Persistence.Save(_serverVersionManager.MapzoneIndexConfig, NPCConfigs);
                                    _localVersionManager.MapzoneIndexConfig = _serverVersionManager.MapzoneIndexConfig;
                                    Persistence.Save("VersionManager_1_2_3_0", _localVersionManager);
                                    // Step 25 is set on success.
                                    GlobalContext.Current.Step = 25;
                                }
                                catch (Exception ex)
                                {
                                    AEDebugger.Error(ex);
                                }
                            }
                            else
                            {
                                AEDebugger.Error("Version manager isn't exits on server side.".GetString());
                            }
                        }
                        else
                        {
                            AEDebugger.Error("Connect to server failed.".GetString());
                        }
                    });
                });
        }
    }

    /// <summary>
    ///     获取建筑物索引配置
    /// </summary>
    public static void GetBuildingsConfig()
    {
        AEDebugger.Info("获取NPC配置成功, 正在获取建筑物索引配置。");
        // Progress moves to 0.7 here.
        Progress = 0.7f;
        // Both branches call PrepareBuildingsConfig after the index table is in place and before
        // Step 27. BuildingsConfigs therefore counts as ready only once it has been merged with
        // the group tables from the earlier loaders. On the cached branch an exception from the
        // merge is not caught in this method.
        if (_localVersionManager.BuildingsConfig == _serverVersionManager.BuildingsConfig)
        {
            BuildingsConfigs = Persistence.Get<Dictionary<int, BuildingsConfig>>(_localVersionManager.BuildingsConfig);
            PrepareBuildingsConfig();
            GlobalContext.Current.Step = 27;
        }
        else
        {
            AEStorageClientManager.Download(DirType.Config, _serverVersionManager.BuildingsConfig, (scuess, result) =>
            {
                Loom.QueueOnMainThread(() =>
                {
                    if (scuess)
                    {
                        if (!string.IsNullOrEmpty(result))
                        {
                            try
                            {
                                result = GZipHelper.Decompress(result);
                                BuildingsConfigs = result.ToObjects<Dictionary<int, BuildingsConfig>>();
                                // The table is saved and its name recorded before the merge below.
                                // If the merge throws, the catch logs the exception and Step 27 is
                                // not set, even though the new name is already stored.
                                Persistence.Save(_serverVersionManager.BuildingsConfig, BuildingsConfigs);
                                _localVersionManager.BuildingsConfig = _serverVersionManager.BuildingsConfig;
                                Persistence.Save("VersionManager_1_2_3_0", _localVersionManager);
                                PrepareBuildingsConfig();
                                GlobalContext.Current.Step = 27;
                            }
                            catch (Exception ex)
                            {
                                AEDebugger.Error(ex);
                            }
                        }
                        else
                        {
                            AEDebugger.Error("Buildings config isn't exits on server side.".GetString());
                        }
                    }
                    else
                    {
                        AEDebugger.Error("Connect to server failed.".GetString());
                    }
                });
            });
        }
    }

    /// <summary>
    ///     整合建筑物索引配置
    /// </summary>
    private static void PrepareBuildingsConfig()
    {
        // Builds each index entry's Levels array from the group table that has the same key. A key
        // whose Group is Base, EconomyBuildings, DefensiveBuildings, SupportBuildings,
        // NaturalProducts or DecorativeBuildings must exist in that group's dictionary, or the
        // indexer throws KeyNotFoundException to the caller. Entries whose Group matches no case
        // keep the Levels they were loaded with.
        foreach (var key in BuildingsConfigs.Keys)
        {
            // Type is filled from the dictionary key, so entries need not carry their own id.
            BuildingsConfigs[key].Type = key;
            switch (BuildingsConfigs[key].Group)
            {
                case "Base":
                {
                    // The new array has the same length as the group table's levels, so index i
                    // here always mirrors BaseConfigs[key].Levels[i].
                    BuildingsConfigs[key].Levels = new BuildingLevel[BaseConfigs[key].Levels.Length];
                    for (var i = 0; i < BaseConfigs[key].Levels.Length; i++)
                    {
                        // Each level copies its fields one by one. Prefab gains an "Animations/"
                        // prefix, so a configured prefab "Tower1" becomes "Animations/Tower1".
                        BuildingsConfigs[key].Levels[i] =
                            new BuildingLevel
                            {
                                Level = BaseConfigs[key].Levels[i].Level,
                                HitPoints = BaseConfigs[key].Levels[i].HitPoints,
                                GoldCapacity = BaseConfigs[key].Levels[i].GoldCapacity,
                                WoodCapacity = BaseConfigs[key].Levels[i].WoodCapacity,
                                StoneCapacity = BaseConfigs[key].Levels[i].StoneCapacity,
                                IronCapacity = BaseConfigs[key].Levels[i].IronCapacity,
                                UpgradeCostWood = BaseConfigs[key].Levels[i].UpgradeCostWood,
                                UpgradeCostStone = BaseConfigs[key].Levels[i].UpgradeCostStone,
                                UpgradeCostIron = BaseConfigs[key].Levels[i].UpgradeCostIron,
                                UpgradeTime = BaseConfigs[key].Levels[i].UpgradeTime,
                                Prefab = "Animations/" + BaseConfigs[key].Levels[i].Prefab,
                                XpLevel = BaseConfigs[key].Levels[i].XpLevel,
                                XpGain = BaseConfigs[key].Levels[i].XpGain
                            };
                    }

                    // Only the entry with key 1000000 (the id ConvertPlayerData also gives
                    // BaseStations) builds BuildingCountLimit, with one dictionary per level of
                    // that entry. With 8 levels there are 8 dictionaries, and
                    // BuildingCountLimit[i] belongs to Levels[i].
                    if (key == 1000000)
                    {
                        BuildingCountLimit = new Dictionary<int, int>[BaseConfigs[key].Levels.Length];
                        for (var i = 0; i < BuildingCountLimit.Length; i++)
                        {
                            // Each level gets a fresh dictionary. Using the indexer rather than
                            // Add means a repeated key overwrites the earlier value instead of
                            // throwing.
                            BuildingCountLimit[i] = new Dictionary<int, int>();
                            foreach (
                                var keyValuePair in
                                BaseConfigs[key].Levels[i].BuildingCount) BuildingCountLimit[i][keyValuePair.Key] =
                                    keyValuePair.Value;
                        }
                    }

                    break;
                }
                case "EconomyBuildings":
                {
                    // Economy levels also carry per-hour output, Protected and Headquarters.
                    // HitPoints and the four capacities are copied the same way as for bases.
                    BuildingsConfigs[key].Levels = new BuildingLevel[EconomyBuildingsConfigs[key].Levels.Length];
                    for (var i = 0; i < EconomyBuildingsConfigs[key].Levels.Length; i++)
                    {
                        BuildingsConfigs[key].Levels[i] =
                            new BuildingLevel
                            {
                                Level = EconomyBuildingsConfigs[key].Levels[i].Level,
                                HitPoints = EconomyBuildingsConfigs[key].Levels[i].HitPoints,
                                GoldCapacity = EconomyBuildingsConfigs[key].Levels[i].GoldCapacity,
                                WoodCapacity = EconomyBuildingsConfigs[key].Levels[i].WoodCapacity,
                                StoneCapacity = EconomyBuildingsConfigs[key].Levels[i].StoneCapacity,
                                IronCapacity = EconomyBuildingsConfigs[key].Levels[i].IronCapacity,
                                GoldPerHour = EconomyBuildingsConfigs[key].Levels[i].GoldPerHour,
                                WoodPerHour = EconomyBuildingsConfigs[key].Levels[i].WoodPerHour,
                                StonePerHour = EconomyBuildingsConfigs[key].Levels[i].StonePerHour,
                                IronPerHour = EconomyBuildingsConfigs[key].Levels[i].IronPerHour,
                                Protected = EconomyBuildingsConfigs[key].Levels[i].Protected,
                                UpgradeCostWood = EconomyBuildingsConfigs[key].Levels[i].UpgradeCostWood,
                                UpgradeCostStone = EconomyBuildingsConfigs[key].Levels[i].UpgradeCostStone,
                                UpgradeCostIron = EconomyBuildingsConfigs[key].Levels[i].UpgradeCostIron,
                                UpgradeTime = EconomyBuildingsConfigs[key].Levels[i].UpgradeTime,
                                Headquarters = EconomyBuildingsConfigs[key].Levels[i].Headquarters,
                                Prefab = "Animations/" + EconomyBuildingsConfigs[key].Levels[i].Prefab,
                                XpGain = EconomyBuildingsConfigs[key].Levels[i].XpGain
                            };
                    }

                    break;
                }
                case "DefensiveBuildings":
                {
                    // AttackSpeed belongs to the building entry, not to each level. RangeStart and
                    // RangeEnd also come from the entry and are repeated into every level. A
                    // level's DamagePerSecond is taken from TypicalDamagePerSecond.
                    BuildingsConfigs[key].AttackSpeed = DefensiveBuildingsConfigs[key].AttackSpeed;
                    BuildingsConfigs[key].Levels = new BuildingLevel[DefensiveBuildingsConfigs[key].Levels.Length];
                    for (var i = 0; i < DefensiveBuildingsConfigs[key].Levels.Length; i++)
                    {
                        BuildingsConfigs[key].Levels[i] =
                            new BuildingLevel
                            {
                                Level = DefensiveBuildingsConfigs[key].Levels[i].Level,
                                HitPoints = DefensiveBuildingsConfigs[key].Levels[i].HitPoints,
                                DamagePerSecond = DefensiveBuildingsConfigs[key].Levels[i].TypicalDamagePerSecond,
                                DamagePerShoot = DefensiveBuildingsConfigs[key].Levels[i].DamagePerShoot,
                                TotalAfterBurnDamage = DefensiveBuildingsConfigs[key].Levels[i].TotalAfterBurnDamage,
                                RangeStart = DefensiveBuildingsConfigs[key].RangeStart,
                                RangeEnd = DefensiveBuildingsConfigs[key].RangeEnd,
                                StunTime = DefensiveBuildingsConfigs[key].Levels[i].StunTime,
                                BuildCost = DefensiveBuildingsConfigs[key].Levels[i].BuildCost,
                                UpgradeCostGold = DefensiveBuildingsConfigs[key].Levels[i].UpgradeCostGold,
                                UpgradeCostWood = DefensiveBuildingsConfigs[key].Levels[i].UpgradeCostWood,
                                UpgradeCostStone = DefensiveBuildingsConfigs[key].Levels[i].UpgradeCostStone,
                                UpgradeCostIron = DefensiveBuildingsConfigs[key].Levels[i].UpgradeCostIron,
                                UpgradeTime = DefensiveBuildingsConfigs[key].Levels[i].UpgradeTime,
                                Headquarters = DefensiveBuildingsConfigs[key].Levels[i].Headquarters,
                                Prefab = "Animations/" + DefensiveBuildingsConfigs[key].Levels[i].Prefab,
                                XpGain = DefensiveBuildingsConfigs[key].Levels[i].XpGain
                            };
                    }

                    break;
                }
                case "SupportBuildings":
                {
                    // Support levels map EnergyCapcity to EnergyCapacity; the other field names
                    // match one to one.
                    BuildingsConfigs[key].Levels = new BuildingLevel[SupportBuildingsConfigs[key].Levels.Length];
                    for (var i = 0; i < SupportBuildingsConfigs[key].Levels.Length; i++)
                    {
                        BuildingsConfigs[key].Levels[i] =
                            new BuildingLevel
                            {
                                Level = SupportBuildingsConfigs[key].Levels[i].Level,
                                HitPoints = SupportBuildingsConfigs[key].Levels[i].HitPoints,
                                TroopsCapacity = SupportBuildingsConfigs[key].Levels[i].TroopsCapacity,
                                EnergyCapacity = SupportBuildingsConfigs[key].Levels[i].EnergyCapcity,
                                ExplorableRegionsCumulative =
                                    SupportBuildingsConfigs[key].Levels[i].ExplorableRegionsCumulative,
                                StatuesCapcity = SupportBuildingsConfigs[key].Levels[i].StatuesCapcity,
                                UpgradeCostWood = SupportBuildingsConfigs[key].Levels[i].UpgradeCostWood,
                                UpgradeCostStone = SupportBuildingsConfigs[key].Levels[i].UpgradeCostStone,
                                UpgradeCostIron = SupportBuildingsConfigs[key].Levels[i].UpgradeCostIron,
                                UpgradeTime = SupportBuildingsConfigs[key].Levels[i].UpgradeTime,
                                Headquarters = SupportBuildingsConfigs[key].Levels[i].Headquarters,
                                Prefab = "Animations/" + SupportBuildingsConfigs[key].Levels[i].Prefab,
                                XpGain = SupportBuildingsConfigs[key].Levels[i].XpGain
                            };
                    }

                    break;
                }
                case "NaturalProducts":
                {
                    // Natural product levels carry no hit points; only the cost, the gains,
                    // Headquarters and Prefab are copied.
                    BuildingsConfigs[key].Levels = new BuildingLevel[NaturalProductsConfigs[key].Levels.Length];
                    for (var i = 0; i < NaturalProductsConfigs[key].Levels.Length; i++)
                    {
                        BuildingsConfigs[key].Levels[i] =
                            new BuildingLevel
                            {
                                Level = NaturalProductsConfigs[key].Levels[i].Level,
                                GoldCost = NaturalProductsConfigs[key].Levels[i].GoldCost,
                                GainedWood = NaturalProductsConfigs[key].Levels[i].GainedWood,
                                GainedStone = NaturalProductsConfigs[key].Levels[i].GainedStone,
                                Headquarters = NaturalProductsConfigs[key].Levels[i].Headquarters,
                                Prefab = "Animations/" + NaturalProductsConfigs[key].Levels[i].Prefab
                            };
                    }

                    break;
                }
                case "DecorativeBuildings":
                {
                    // Decorations always get exactly one level, numbered 1, built from the entry's
                    // HitPoints and Prefab.
                    BuildingsConfigs[key].Levels = new BuildingLevel[1];
                    BuildingsConfigs[key].Levels[0] = new BuildingLevel
                                                      {
                                                          Level = 1,
                                                          HitPoints = DecorativeBuildingsConfigs[key].HitPoints,
                                                          Prefab = "Animations/" + DecorativeBuildingsConfigs[key].Prefab
                                                      };
                    break;
                }
            }
        }
    }

    /// <summary>
    ///     获取研究所科技配置
    /// </summary>
    public static void GetArmoryTechnologyConfig()
    {
        AEDebugger.Info("获取建筑物索引配置成功, 正在获取研究所科技配置。");
        // This index table is merged later, in PrepareArmoryTechnologyConfig called from
        // GetUserData. That merge's last loop reads LogonUserJson.ArmoryTechnologies, which exists
        // only after ConvertPlayerData.
        if (_localVersionManager.ArmoryTechnologyConfig == _serverVersionManager.ArmoryTechnologyConfig)
        {
            ArmoryTechnologyConfigs =
                Persistence.Get<Dictionary<int, ArmoryTechnologyConfig>>(_localVersionManager.ArmoryTechnologyConfig);
            GlobalContext.Current.Step = 29;
        }
        else
        {
            AEStorageClientManager.Download(DirType.Config, _serverVersionManager.ArmoryTechnologyConfig,
                (scuess, result) =>
                {
                    Loom.QueueOnMainThread(() =>
                    {
                        if (scuess)
                        {
                            if (!string.IsNullOrEmpty(result))
                            {
                                try
                                {
                                    result = GZipHelper.Decompress(result);
                                    // Keyed by technology type id; ConvertPlayerData creates one
                                    // player technology per key at level 1.
                                    ArmoryTechnologyConfigs = result.ToObjects<Dictionary<int, ArmoryTechnologyConfig>>();
                                    Persistence.Save(_serverVersionManager.ArmoryTechnologyConfig,
                                        ArmoryTechnologyConfigs);
                                    _localVersionManager.ArmoryTechnologyConfig =
                                        _serverVersionManager.ArmoryTechnologyConfig;
                                    Persistence.Save("VersionManager_1_2_3_0", _localVersionManager);
                                    // Step 29 is set on success.
                                    GlobalContext.Current.Step = 29;
                                }
                                catch (Exception ex)
                                {
                                    AEDebugger.Error(ex);
                                }
                            }
                            else
                            {
                                AEDebugger.Error("Armory technology config isn't exits on server side.".GetString());
                            }
                        }
                        else
                        {
                            AEDebugger.Error("Connect to server failed.".GetString());
                        }
                    });
                });
        }
    }

    /// <summary>
    ///     整合研究所科技
    /// </summary>
    private static void PrepareArmoryTechnologyConfig()
    {
        // Fills each technology entry from the table its Group names, using the same key. A
        // Troops, AttackTools or DefensiveBuildings key missing from that table throws
        // KeyNotFoundException. Other groups only get Type set. The method runs from GetUserData
        // after ConvertPlayerData, or from InitUserInfo.
        foreach (var armoryTechnology in ArmoryTechnologyConfigs)
        {
            armoryTechnology.Value.Type = armoryTechnology.Key;
            switch (armoryTechnology.Value.Group)
            {
                case "Troops":
                {
                    // Unit-wide values (range, attack and movement speed, training time, size and
                    // Headquarters) are copied once per entry. Per-level damage, healing and costs
                    // go into ArmoryTechnologyLevel below.
                    armoryTechnology.Value.AttackRange = TroopsConfigs[armoryTechnology.Key].AttackRange;
                    armoryTechnology.Value.AttackSpeed = TroopsConfigs[armoryTechnology.Key].AttackSpeed;
                    armoryTechnology.Value.Headquarters = TroopsConfigs[armoryTechnology.Key].Headquarters;
                    armoryTechnology.Value.MovementSpeed = TroopsConfigs[armoryTechnology.Key].MovementSpeed;
                    armoryTechnology.Value.TrainingTime = TroopsConfigs[armoryTechnology.Key].TrainingTime;
                    armoryTechnology.Value.UnitSize = TroopsConfigs[armoryTechnology.Key].UnitSize;
                    // Levels is sized from the troop table, and the loop bound uses the new array,
                    // so the two stay the same length.
                    armoryTechnology.Value.Levels =
                        new ArmoryTechnologyLevel[TroopsConfigs[armoryTechnology.Key].Levels.Length];
                    for (var i = 0; i < armoryTechnology.Value.Levels.Length; i++)
                    {
                        armoryTechnology.Value.Levels[i] =
                            new ArmoryTechnologyLevel
                            {
                                Armory = TroopsConfigs[armoryTechnology.Key].Levels[i].Armory,
                                DamagePerSecond = TroopsConfigs[armoryTechnology.Key].Levels[i].DamagePerSecond,
                                DamagePerShoot = TroopsConfigs[armoryTechnology.Key].Levels[i].DamagePerShoot,
                                HitPoints = TroopsConfigs[armoryTechnology.Key].Levels[i].HitPoints,
                                HpHealedPerAttack = TroopsConfigs[armoryTechnology.Key].Levels[i].HpHealedPerAttack,
                                Level = TroopsConfigs[armoryTechnology.Key].Levels[i].Level,
                                ResearchCost = TroopsConfigs[armoryTechnology.Key].Levels[i].ResearchCost,
                                ResearchTime = TroopsConfigs[armoryTechnology.Key].Levels[i].ResearchTime,
                                TrainingCost = TroopsConfigs[armoryTechnology.Key].Levels[i].TrainingCost,
                                XpGain = TroopsConfigs[armoryTechnology.Key].Levels[i].XpGain
                            };
                    }

                    break;
                }
                case "AttackTools":
                {
                    // Attack tools keep their energy and radius values on the entry. Per level,
                    // Damage becomes DamagePerShoot, and Duration is copied.
                    armoryTechnology.Value.DamageRadius = AttackToolsConfigs[armoryTechnology.Key].DamageRadius;
                    armoryTechnology.Value.DamageTroopsRadius =
                        AttackToolsConfigs[armoryTechnology.Key].DamageTroopsRadius;
                    armoryTechnology.Value.Headquarters = AttackToolsConfigs[armoryTechnology.Key].Headquarters;
                    armoryTechnology.Value.EnergyCost = AttackToolsConfigs[armoryTechnology.Key].EnergyCost;
                    armoryTechnology.Value.EnergyCostAdd = AttackToolsConfigs[armoryTechnology.Key].EnergyCostAdd;
                    armoryTechnology.Value.ShootingRadius = AttackToolsConfigs[armoryTechnology.Key].ShootingRadius;
                    armoryTechnology.Value.Shoots = AttackToolsConfigs[armoryTechnology.Key].Shoots;
                    armoryTechnology.Value.Levels =
                        new ArmoryTechnologyLevel[AttackToolsConfigs[armoryTechnology.Key].Levels.Length];
                    for (var i = 0; i < armoryTechnology.Value.Levels.Length; i++)
                    {
                        armoryTechnology.Value.Levels[i] =
                            new ArmoryTechnologyLevel
                            {
                                Armory = AttackToolsConfigs[armoryTechnology.Key].Levels[i].Armory,
                                DamagePerShoot = AttackToolsConfigs[armoryTechnology.Key].Levels[i].Damage,
                                Level = AttackToolsConfigs[armoryTechnology.Key].Levels[i].Level,
                                ResearchCost = AttackToolsConfigs[armoryTechnology.Key].Levels[i].ResearchCost,
                                ResearchTime = AttackToolsConfigs[armoryTechnology.Key].Levels[i].ResearchTime,
                                Duration = AttackToolsConfigs[armoryTechnology.Key].Levels[i].Duration,
                                XpGain = AttackToolsConfigs[armoryTechnology.Key].Levels[i].XpGain
                            };
                    }

                    break;
                }
                case "DefensiveBuildings":
                {
                    // Defensive buildings reuse building data as research data: BuildCost becomes
                    // TrainingCost, UpgradeCostGold becomes ResearchCost and UpgradeTime becomes
                    // ResearchTime. Headquarters is read from the first level, so that level array
                    // must not be empty.
                    armoryTechnology.Value.AttackSpeed = DefensiveBuildingsConfigs[armoryTechnology.Key].AttackSpeed;
                    armoryTechnology.Value.DamageType = DefensiveBuildingsConfigs[armoryTechnology.Key].DamageType;
                    armoryTechnology.Value.RangeEnd = DefensiveBuildingsConfigs[armoryTechnology.Key].RangeEnd;
                    armoryTechnology.Value.RangeStart = DefensiveBuildingsConfigs[armoryTechnology.Key].RangeStart;
                    armoryTechnology.Value.SpecialAbility =
                        DefensiveBuildingsConfigs[armoryTechnology.Key].SpecialAbility;
                    armoryTechnology.Value.Headquarters =
                        DefensiveBuildingsConfigs[armoryTechnology.Key].Levels[0].Headquarters;
                    armoryTechnology.Value.Levels =
                        new ArmoryTechnologyLevel[DefensiveBuildingsConfigs[armoryTechnology.Key].Levels.Length];
                    for (var i = 0; i < armoryTechnology.Value.Levels.Length; i++)
                    {
                        armoryTechnology.Value.Levels[i] =
                            new ArmoryTechnologyLevel
                            {
                                Armory = DefensiveBuildingsConfigs[armoryTechnology.Key].Levels[i].Armory,
                                TrainingCost = DefensiveBuildingsConfigs[armoryTechnology.Key].Levels[i].BuildCost,
                                Level = DefensiveBuildingsConfigs[armoryTechnology.Key].Levels[i].Level,
                                ResearchCost = DefensiveBuildingsConfigs[armoryTechnology.Key].Levels[i].UpgradeCostGold,
                                ResearchTime = DefensiveBuildingsConfigs[armoryTechnology.Key].Levels[i].UpgradeTime,
                                DamagePerShoot =
                                    DefensiveBuildingsConfigs[armoryTechnology.Key].Levels[i].DamagePerShoot,
                                XpGain = DefensiveBuildingsConfigs[armoryTechnology.Key].Levels[i].XpGain
                            };
                    }

                    break;
                }
            }
        }

        // ConvertToTechnology stores a researching technology's completion time in
        // BeginReseachTime. Subtracting TotalResearchTime turns it into a start time: a completion
        // of 10000 with a total of 3600 gives 6400. Each call subtracts again, so this must run
        // only once per freshly converted LogonUserJson.
        foreach (var armoryTechnology in LogonUserJson.ArmoryTechnologies)
        {
            if (armoryTechnology.Value.IsResearching)
            {
                armoryTechnology.Value.BeginReseachTime -= armoryTechnology.Value.TotalResearchTime;
            }
        }
    }

    /// <summary>
    ///     获取成就系统配置
    /// </summary>
    public static void GetAchievementsConfig()
    {
        AEDebugger.Info("获取研究所科技配置成功, 正在获取成就系统配置。");
        // Achievements are keyed by string, unlike the int-keyed building and troop tables.
        // ConvertPlayerData matches server achievements against the keys of a new
        // UserAchievementInfo.
        if (_localVersionManager.AchievementsConfig == _serverVersionManager.AchievementsConfig)
        {
            AchievementsConfigs =
                Persistence.Get<Dictionary<string, AchievementsConfig>>(_localVersionManager.AchievementsConfig);
            GlobalContext.Current.Step = 31;
        }
        else
        {
            AEStorageClientManager.Download(DirType.Config, _serverVersionManager.AchievementsConfig,
                (scuess, result) =>
                {
                    Loom.QueueOnMainThread(() =>
                    {
                        if (scuess)
                        {
                            if (!string.IsNullOrEmpty(result))
                            {
                                try
                                {
                                    result = GZipHelper.Decompress(result);
                                    AchievementsConfigs = result.ToObjects<Dictionary<string, AchievementsConfig>>();
                                    Persistence.Save(_serverVersionManager.AchievementsConfig, AchievementsConfigs);
                                    _localVersionManager.AchievementsConfig =
                                        _serverVersionManager.AchievementsConfig;
                                    Persistence.Save("VersionManager_1_2_3_0", _localVersionManager);
                                    // Step 31 is set on success.
                                    GlobalContext.Current.Step = 31;
                                }
                                catch (Exception ex)
                                {
                                    AEDebugger.Error(ex);
                                }
                            }
                            else
                            {
                                AEDebugger.Error("Armory technology config isn't exits on server side.".GetString());
                            }
                        }
                        else
                        {
                            AEDebugger.Error("Connect to server failed.".GetString());
                        }
                    });
                });
        }
    }

    /// <summary>
    ///     获取博士配置
    /// </summary>
    public static void GetDoctorConfig()
    {
        AEDebugger.Info("获取成就系统配置成功, 正在获取博士配置。");
        // If either side has no DoctorConfig name, the bundled asset is used and its fixed name is
        // recorded locally. The server table is downloaded only when both names exist and differ.
        if (string.IsNullOrEmpty(_serverVersionManager.DoctorConfig) ||
            string.IsNullOrEmpty(_localVersionManager.DoctorConfig))
        {
            var textAsset = Resources.Load<TextAsset>("Data/DoctorConfig_1_0_0_0");
            DoctorConfigs = textAsset.text.ToObjects<List<DoctorConfig>>();
            _localVersionManager.DoctorConfig = "DoctorConfig_1_0_0_0";
            // The table is saved under the bundled name that was just recorded. If the server
            // later names the same table, the next run reads this stored copy instead of
            // downloading.
            Persistence.Save(_localVersionManager.DoctorConfig, DoctorConfigs);
            Persistence.Save("VersionManager_1_2_3_0", _localVersionManager);
            GlobalContext.Current.Step = 33;
        }
        else if (_localVersionManager.DoctorConfig == _serverVersionManager.DoctorConfig)
        {
            DoctorConfigs = Persistence.Get<List<DoctorConfig>>(_localVersionManager.DoctorConfig);
            GlobalContext.Current.Step = 33;
        }
        else
        {
            AEStorageClientManager.Download(DirType.Config, _serverVersionManager.DoctorConfig, (scuess, result) =>
            {
                Loom.QueueOnMainThread(() =>
                {
                    if (scuess)
                    {
                        if (!string.IsNullOrEmpty(result))
                        {
                            try
                            {
                                result = GZipHelper.Decompress(result);
                                DoctorConfigs = result.ToObjects<List<DoctorConfig>>();
                                Persistence.Save(_serverVersionManager.DoctorConfig, DoctorConfigs);
                                _localVersionManager.DoctorConfig = _serverVersionManager.DoctorConfig;
                                Persistence.Save("VersionManager_1_2_3_0", _localVersionManager);
                                // Step 33 is set on success.
                                GlobalContext.Current.Step = 33;
                            }
                            catch (Exception ex)
                            {
                                AEDebugger.Error(ex);
                            }
                        }
                        else
                        {
                            AEDebugger.Error("Doctor config isn't exits on server side.".GetString());
                        }
                    }
                    else
                    {
                        AEDebugger.Error("Connect to server failed.".GetString());
                    }
                });
            });
        }
    }

    /// <summary>
    ///     获取宝石配置
    /// </summary>
    public static void GetGemConfig()
    {
        AEDebugger.Info("正在获取宝石配置。");
        // Here, unlike most loaders, an empty local name never counts as a match; an empty local
        // name always takes the download branch.
        if (!string.IsNullOrEmpty(_localVersionManager.GemConfig) &&
            _localVersionManager.GemConfig == _serverVersionManager.GemConfig)
        {
            GemConfigs = Persistence.Get<Dictionary<int, GemConfig>>(_localVersionManager.GemConfig);
            GlobalContext.Current.Step = 35;
        }
        else
        {
            AEStorageClientManager.Download(DirType.Config, _serverVersionManager.GemConfig, (scuess, result) =>
            {
                Loom.QueueOnMainThread(() =>
                {
                    if (scuess)
                    {
                        if (!string.IsNullOrEmpty(result))
                        {
                            try
                            {
                                result = GZipHelper.Decompress(result);
                                // When the server sends no gemstone counts, ConvertPlayerData uses
                                // the GemConfigs keys to seed LogonUserJson.GemstoneInfos with
                                // zero counts.
                                GemConfigs = result.ToObjects<Dictionary<int, GemConfig>>();
                                Persistence.Save(_serverVersionManager.GemConfig, GemConfigs);
                                _localVersionManager.GemConfig = _serverVersionManager.GemConfig;
                                Persistence.Save("VersionManager_1_2_3_0", _localVersionManager);
                                GlobalContext.Current.Step = 35;
                            }
                            catch (Exception ex)
                            {
                                AEDebugger.Error(ex);
                            }
                        }
                        else
                        {
                            AEDebugger.Error("Armory technology config isn't exits on server side.".GetString());
                        }
                    }
                    else
                    {
                        AEDebugger.Error("Connect to server failed.".GetString());
                    }
                });
            });
        }
    }

    /// <summary>
    ///     获取宝石科技配置
    /// </summary>
    public static void GetGemTechnologyConfig()
    {
        AEDebugger.Info("正在获取宝石科技配置。");
        // Uses the same name test as GetGemConfig: a local name is required before the stored copy
        // is used.
        if (!string.IsNullOrEmpty(_localVersionManager.GemTechnologyConfig) &&
            _localVersionManager.GemTechnologyConfig == _serverVersionManager.GemTechnologyConfig)
        {
            GemTechnologyConfigs =
                Persistence.Get<Dictionary<int, List<GemTechnologyConfig>>>(
                    _localVersionManager.GemTechnologyConfig);
            GlobalContext.Current.Step = 37;
        }
        else
        {
            AEStorageClientManager.Download(DirType.Config, _serverVersionManager.GemTechnologyConfig,
                (scuess, result) =>
                {
                    Loom.QueueOnMainThread(() =>
                    {
                        if (scuess)
                        {
                            if (!string.IsNullOrEmpty(result))
                            {
                                try
                                {
                                    result = GZipHelper.Decompress(result);
                                    // Each key maps to a list of levels. IdolTechnologyGain
                                    // indexes that list by level, and ConvertPlayerData and
                                    // GetOtherUserInfoCallback seed idol technology counts from
                                    // the keys.
                                    GemTechnologyConfigs =
                                        result.ToObjects<Dictionary<int, List<GemTechnologyConfig>>>();
                                    Persistence.Save(_serverVersionManager.GemTechnologyConfig, GemTechnologyConfigs);
                                    _localVersionManager.GemTechnologyConfig =
                                        _serverVersionManager.GemTechnologyConfig;
                                    Persistence.Save("VersionManager_1_2_3_0", _localVersionManager);
                                    GlobalContext.Current.Step = 37;
                                }
                                catch (Exception ex)
                                {
                                    AEDebugger.Error(ex);
                                }
                            }
                            else
                            {
                                AEDebugger.Error("Armory technology config isn't exits on server side.".GetString());
                            }
                        }
                        else
                        {
                            AEDebugger.Error("Connect to server failed.".GetString());
                        }
                    });
                });
        }
    }

    /// <summary>
    ///     获取玩家信息
    /// </summary>
    public static void GetUserInfo()
    {
        AEDebugger.Info("获取成就系统配置成功, 正在获取玩家基本信息。");
        // Progress moves to 0.8 before the player load starts.
        Progress = 0.8f;
        // Passes null where GetOtherUserInfo passes a data id; GetUserData receives the raw
        // response text.
        OnlineActionHelper.LoadPlayer(null, GetUserData);
    }

    private static void GetUserData(string playerData)
    {
        // Everything below runs in the queued action. Every table loader must have finished,
        // because the conversion reads BuildingsConfigs, TroopsConfigs, ArmoryTechnologyConfigs,
        // the gem tables and MapIslandsConfig.
        Loom.QueueOnMainThread(() =>
        {
            var playerInfo = playerData.ToObjects<LoadPlayerData>();
            // A nonzero ErrorCode or a missing Result stops the load with an info log, and
            // LogonUserJson keeps whatever it held before.
            if (playerInfo.ErrorCode != 0)
            {
                AEDebugger.Info("解析数据失败");
                return;
            }

            if (playerInfo.Result == null)
            {
                AEDebugger.Info("未得到数据");
                return;
            }

            // Both leader selections are reset before the new player data is applied.
            GlobalContext.Current.ShowLeaderType = LeaderType.None;
            GlobalContext.Current.currentLeader = LeaderType.None;
            AEDebugger.Info("获取玩家信息成功，服务器是否有数据：有");
            try
            {
                // ConvertPlayerData replaces LogonUserJson entirely; the steps after it only patch
                // the new object.
                ConvertPlayerData(playerInfo.Result);

                // In test mode the user id is replaced by the bound device id. That changes the
                // keys UploadResourceData and GetUserResourceData build from it.
                if (GlobalContext.Current.IsTest)
                {
                    LogonUserJson.UserId = GlobalContext.Current.UserBindState.BindDeviceId;
                }

                // ConvertPlayerData always creates MapIslandsInfos, so this branch runs only when
                // the server returned no islands and no diamond islands were added. In that case
                // the config's full island list is cloned and GlobalContext.initMapIslands is set.
                if (LogonUserJson.MapIslandsInfos == null || LogonUserJson.MapIslandsInfos.Count <= 0)
                {
                    LogonUserJson.MapIslandsInfos = MapIslandsConfig.Clone();
                    GlobalContext.initMapIslands = true;
                }

                // Must follow the island setup above. It drops duplicate and unknown islands,
                // fills in config fields and adds any configured islands that are missing.
                PrepareUserMapIsland();
                LogonUserJson.UserBase.LoadBoatTimes(LogonUserJson.UserId);

                // Runs after ConvertPlayerData so that researching start times can be derived from
                // LogonUserJson.ArmoryTechnologies. It must run only once per load.
                PrepareArmoryTechnologyConfig();

                Progress = 0.85f;

                TrackingHelper.LoginData();
                TrackingHelper.UploadUserInfo();

                GlobalContext.Current.ClearPeriodic();

                // A stored "Rate" of 1, for a player the server has not marked as rated, grants 15
                // diamonds. The flag moves to 2 and is saved first, so later loads no longer
                // match. RateUs is then set locally and Version goes up by one, as with the other
                // local changes in this method.
                if (!LogonUserJson.UserBase.RateUs && PlayerPrefs.HasKey("Rate") &&
                    PlayerPrefs.GetInt("Rate") == 1)
                {
                    PlayerPrefs.SetInt("Rate", 2);
                    PlayerPrefs.Save();
                    OnlineActionHelper.RateUs();
                    LogonUserJson.UserBase.Diamonds += 15;
                    LogonUserJson.UserBase.RateUs = true;
                    LogonUserJson.Version += 1;
                }

                // A purchase saved locally under "BuyDiamond" is applied here on load. A product
                // id not yet in BuyGoodsRecords is credited at twice its Count and then recorded;
                // a product already recorded is credited its Count. For example, Count 100 gives
                // 200 diamonds the first time and 100 afterwards.
                if (Persistence.ExistKey("BuyDiamond"))
                {
                    // The value read before crediting lets BuyGoods be passed the difference this
                    // grant makes.
                    var oldDiamond = ResourceExpress.CurrentResourceExpress;
                    var goodsInfo = Persistence.Get<GoodsInfo>("BuyDiamond");
                    if (goodsInfo != null)
                    {
                        // A null record list counts as no earlier purchase; the list is created
                        // before the id is added.
                        if (LogonUserJson.UserBase.BuyGoodsRecords == null ||
                            !LogonUserJson.UserBase.BuyGoodsRecords.Contains(goodsInfo.ProductId))
                        {
                            LogonUserJson.UserBase.Diamonds += 2 * goodsInfo.Count;
                            if (LogonUserJson.UserBase.BuyGoodsRecords == null)
                            {
                                LogonUserJson.UserBase.BuyGoodsRecords = new List<string>();
                            }

                            LogonUserJson.UserBase.BuyGoodsRecords.Add(goodsInfo.ProductId);
                        }
                        else
                        {
                            LogonUserJson.UserBase.Diamonds += goodsInfo.Count;
                        }

                        OnlineActionHelper.BuyGoods(goodsInfo.ProductId, goodsInfo.Payment,
                            ResourceExpress.CurrentResourceExpress - oldDiamond);
                        // The pending purchase is cleared before the upload: it is saved as null
                        // and then its key is removed. The ExistKey check above then fails on
                        // later loads, so the grant is not applied twice.
                        Persistence.Save("BuyDiamond", null);
                        Persistence.RemoveKey("BuyDiamond");
                        LogonUserJson.Version += 1;
                        // The upload is requested right after Version goes up. The tracking call
                        // records the purchase with a negated Count.
                        GlobalContext.Current.UploadDataImmediately(null);
                        TrackingHelper.DiamondCost("21", -goodsInfo.Count);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during conversion or patching is only logged. Progress stays at
                // 0.8 or 0.85, depending on how far the load got.
                AEDebugger.Error(ex);
            }
        });
    }

    /// <summary>
    /// Builds a new LogonUserJson from the server's player record. It reads GemConfigs,
    /// GemTechnologyConfigs, ArmoryTechnologyConfigs, BuildingsConfigs, TroopsConfigs and
    /// MapIslandsConfig, so all loaders must have run first. Each server building list is converted
    /// with a fixed type id, and a missing list is skipped by the null test in its loop condition.
    /// </summary>
    private static void ConvertPlayerData(PlayerStaticInfo playerInfo)
    {
        LogonUserJson = new UserAllInfo();
        LogonUserJson.Id = playerInfo.Id;
        LogonUserJson.UserId = playerInfo.DataId;
        LogonUserJson.PositionReset = true;
        LogonUserJson.UserBase = new UserBase();
        LogonUserJson.UserBase.Level = playerInfo.Level;
        LogonUserJson.UserBase.UserName = playerInfo.NickName;
        LogonUserJson.UserBase.UserExp = playerInfo.Exp;
        LogonUserJson.UserBase.RateUs = playerInfo.RateUs;
        // Server resource amounts are cast to int, and the server's Steel fills the client's Iron.
        LogonUserJson.UserBase.Gold = (int) playerInfo.Resource.Gold;
        LogonUserJson.UserBase.Wood = (int) playerInfo.Resource.Wood;
        LogonUserJson.UserBase.Iron = (int) playerInfo.Resource.Steel;
        LogonUserJson.UserBase.Stone = (int) playerInfo.Resource.Stone;
        LogonUserJson.UserBase.Diamonds = (int) playerInfo.Resource.Diamond;
        LogonUserJson.UserBase.Medal = playerInfo.Medal;
        LogonUserJson.UserBase.ResourceBoatAmount = ResourceExpress.Zero;
        LogonUserJson.UserBase.MaxVillagers = playerInfo.ThreadCount;
        LogonUserJson.UserBase.ActiveLogBox = new List<ActiveLogMessage>();
        LogonUserJson.UserBase.LeaderInfo = playerInfo.LeaderInfo;

        // Purchase records are reduced to product ids; GetUserData checks these ids for the
        // first-purchase bonus.
        LogonUserJson.UserBase.BuyGoodsRecords = new List<string>();
        if (playerInfo.BuyGoodsRecords != null)
        {
            for (var i = 0; i < playerInfo.BuyGoodsRecords.Count; i++)
            {
                LogonUserJson.UserBase.BuyGoodsRecords.Add(playerInfo.BuyGoodsRecords[i].ProductId);
            }
        }

        // Keeps at least 3 open gemstone slots: 0 or 2 becomes 3, while 5 stays 5.
        LogonUserJson.GemstoneOpenCount = playerInfo.GemstoneOpenCount <= 3 ? 3 : playerInfo.GemstoneOpenCount;
        LogonUserJson.ProductGemstoneLine = playerInfo.ProductGemstoneLine;
        if (LogonUserJson.ProductGemstoneLine == null)
        {
            LogonUserJson.ProductGemstoneLine = new List<GemProductLine>();
        }

        // When the server sends no gemstone counts, every gem type in GemConfigs starts at 0.
        LogonUserJson.GemstoneInfos = playerInfo.GemstoneInfos;
        if (LogonUserJson.GemstoneInfos == null)
        {
            LogonUserJson.GemstoneInfos = new Dictionary<int, int>();
            foreach (var technology in GemConfigs)
            {
                LogonUserJson.GemstoneInfos.Add(technology.Key, 0);
            }
        }

        // When the server sends no idol technology levels, every GemTechnologyConfigs key starts
        // at 0.
        LogonUserJson.IdolTechnologyInfos = playerInfo.IdolTechnologyInfos;
        if (LogonUserJson.IdolTechnologyInfos == null)
        {
            LogonUserJson.IdolTechnologyInfos = new Dictionary<int, int>();
            foreach (var technology in GemTechnologyConfigs)
            {
                LogonUserJson.IdolTechnologyInfos.Add(technology.Key, 0);
            }
        }

        LogonUserJson.UserAchievement = new UserAchievementInfo();

        // Only achievements already present in a new UserAchievementInfo are updated; keys the
        // server sends that are not there are dropped. Progress goes into Count and Collected goes
        // into GetStep.
        foreach (var achievement in playerInfo.Achievements)
        {
            if (LogonUserJson.UserAchievement.AllUserAchievementInfos.ContainsKey(achievement.Key))
            {
                LogonUserJson.UserAchievement.AllUserAchievementInfos[achievement.Key].Count =
                    achievement.Value.Progress;
                LogonUserJson.UserAchievement.AllUserAchievementInfos[achievement.Key].GetStep =
                    achievement.Value.Collected;
            }
        }

        // Completion is checked only after all counts have been applied.
        LogonUserJson.UserAchievement.CheckAchieveComplete();

        // Every configured technology starts at level 1 and idle. The skill and force objects
        // below then replace the entries the server sent, each under a fixed type id.
        LogonUserJson.ArmoryTechnologies = new Dictionary<int, ArmoryTechnology>();
        foreach (var technology in ArmoryTechnologyConfigs)
        {
            LogonUserJson.ArmoryTechnologies[technology.Key] =
                new ArmoryTechnology
                {
                    Type = technology.Key,
                    Level = 1,
                    IsResearching = false
                };
        }

        if (playerInfo.MissileSkill != null)
        {
            LogonUserJson.ArmoryTechnologies[3000001] =
                ConvertToTechnology(playerInfo.MissileSkill, 3000001);
        }

        if (playerInfo.SignalSkill != null)
        {
            LogonUserJson.ArmoryTechnologies[3000002] =
                ConvertToTechnology(playerInfo.SignalSkill, 3000002);
        }

        if (playerInfo.HealSkill != null)
        {
            LogonUserJson.ArmoryTechnologies[3000003] =
                ConvertToTechnology(playerInfo.HealSkill, 3000003);
        }

        if (playerInfo.ShockSkill != null)
        {
            LogonUserJson.ArmoryTechnologies[3000004] =
                ConvertToTechnology(playerInfo.ShockSkill, 3000004);
        }

        if (playerInfo.MultipleMissileSkill != null)
        {
            LogonUserJson.ArmoryTechnologies[3000005] =
                ConvertToTechnology(playerInfo.MultipleMissileSkill, 3000005);
        }

        if (playerInfo.SmokeSkill != null)
        {
            LogonUserJson.ArmoryTechnologies[3000006] =
                ConvertToTechnology(playerInfo.SmokeSkill, 3000006);
        }

        if (playerInfo.InfantryForce != null)
        {
            LogonUserJson.ArmoryTechnologies[2000001] =
                ConvertToTechnology(playerInfo.InfantryForce, 2000001);
        }

        if (playerInfo.ArmourForce != null)
        {
            LogonUserJson.ArmoryTechnologies[2000002] =
                ConvertToTechnology(playerInfo.ArmourForce, 2000002);
        }

        if (playerInfo.CannoneerForce != null)
        {
            LogonUserJson.ArmoryTechnologies[2000003] =
                ConvertToTechnology(playerInfo.CannoneerForce, 2000003);
        }

        if (playerInfo.HammerForce != null)
        {
            LogonUserJson.ArmoryTechnologies[2000004] =
                ConvertToTechnology(playerInfo.HammerForce, 2000004);
        }

        if (playerInfo.TankForce != null)
        {
            LogonUserJson.ArmoryTechnologies[2000005] =
                ConvertToTechnology(playerInfo.TankForce, 2000005);
        }

        if (playerInfo.MedicForce != null)
        {
            LogonUserJson.ArmoryTechnologies[2000006] =
                ConvertToTechnology(playerInfo.MedicForce, 2000006);
        }

        if (playerInfo.LandmineSkill != null)
        {
            LogonUserJson.ArmoryTechnologies[12000000] =
                ConvertToTechnology(playerInfo.LandmineSkill, 12000000);
        }

        if (playerInfo.AdvancedLandmineSkill != null)
        {
            LogonUserJson.ArmoryTechnologies[12000001] =
                ConvertToTechnology(playerInfo.AdvancedLandmineSkill, 12000001);
        }

        LogonUserJson.Buildings = new UserBuildings();
        LogonUserJson.Buildings.Facilitys = new List<FacilityJson>();
        LogonUserJson.Troops = new UserTroops();
        LogonUserJson.Troops.AvailableTroops = new Dictionary<int, TroopsData>();
        LogonUserJson.Troops.TrainingTroops = new Dictionary<int, TroopsData>();

        // A null list ends its loop immediately through the condition, so an absent building group
        // adds nothing.
        for (var i = 0; playerInfo.BaseStations != null && i < playerInfo.BaseStations.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.BaseStations[i], 1000000));
        }

        for (var i = 0; playerInfo.GemResearches != null && i < playerInfo.GemResearches.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.GemResearches[i], 1300002));
        }

        for (var i = 0; playerInfo.GemWorkShops != null && i < playerInfo.GemWorkShops.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.GemWorkShops[i], 1300001));
        }

        for (var i = 0; playerInfo.Billets != null && i < playerInfo.Billets.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.Billets[i], 1000001));
        }

        for (var i = 0; playerInfo.Woodyards != null && i < playerInfo.Woodyards.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.Woodyards[i], 1000002));
        }

        for (var i = 0; playerInfo.Stoneyards != null && i < playerInfo.Stoneyards.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.Stoneyards[i], 1000003));
        }

        for (var i = 0; playerInfo.Steelyards != null && i < playerInfo.Steelyards.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.Steelyards[i], 1000004));
        }

        for (var i = 0; playerInfo.GoldDepots != null && i < playerInfo.GoldDepots.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.GoldDepots[i], 1000005));
        }

        for (var i = 0; playerInfo.WoodDepots != null && i < playerInfo.WoodDepots.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.WoodDepots[i], 1000006));
        }

        for (var i = 0; playerInfo.StoneDepots != null && i < playerInfo.StoneDepots.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.StoneDepots[i], 1000007));
        }

        for (var i = 0; playerInfo.SteelDepots != null && i < playerInfo.SteelDepots.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.SteelDepots[i], 1000008));
        }

        for (var i = 0; playerInfo.SafeValuts != null && i < playerInfo.SafeValuts.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.SafeValuts[i], 1000009));
        }

        for (var i = 0; playerInfo.Detectors != null && i < playerInfo.Detectors.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.Detectors[i], 1000010));
        }

        for (var i = 0; playerInfo.BattleShips != null && i < playerInfo.BattleShips.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.BattleShips[i], 1000015));
        }

        // Landing crafts also carry troops. AvailableTroops and TrainingTroops are keyed by the
        // craft's index in this list, not by the craft's id.
        for (var i = 0; playerInfo.LandingCrafts != null && i < playerInfo.LandingCrafts.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.LandingCrafts[i], 1000017));
            // A craft with no ForceId adds only its facility and no troops.
            if (string.IsNullOrEmpty(playerInfo.LandingCrafts[i].ForceId))
            {
                continue;
            }

            var troops = new TroopsData();
            // An unknown ForceId keeps the starting type 2000001, the same id that InfantryForce
            // maps to.
            var type = 2000001;
            troops.Amount = playerInfo.LandingCrafts[i].ReadyCount;
            switch (playerInfo.LandingCrafts[i].ForceId)
            {
                case "InfantryForce":
                    type = 2000001;
                    break;
                case "ArmourForce":
                    type = 2000002;
                    break;
                case "CannoneerForce":
                    type = 2000003;
                    break;
                case "HammerForce":
                    type = 2000004;
                    break;
                case "TankForce":
                    type = 2000005;
                    break;
                case "MedicForce":
                    type = 2000006;
                    break;
            }

            troops.Type = type;
            LogonUserJson.Troops.AvailableTroops.Add(i, troops);
            // A craft with an empty or missing queue adds no training entry.
            if (playerInfo.LandingCrafts[i].CreatingQueue == null ||
                playerInfo.LandingCrafts[i].CreatingQueue.Count <= 0)
            {
                continue;
            }

            // Each queue entry counts as one unit, and the first entry is treated as the finish
            // time of the first unit. BeginTime is therefore one training time earlier, and
            // TotalTime covers all units. For example, a queue of [5000, 5060, 5120] with
            // TrainingTime 60 gives Amount 3, BeginTime 4940 and TotalTime 180.
            troops = new TroopsData();
            troops.Amount = playerInfo.LandingCrafts[i].CreatingQueue.Count;
            troops.BeginTime =
                (int) playerInfo.LandingCrafts[i].CreatingQueue[0] -
                TroopsConfigs[type].TrainingTime;
            troops.TotalTime = TroopsConfigs[type].TrainingTime * troops.Amount;
            troops.Type = type;
            LogonUserJson.Troops.TrainingTroops.Add(i, troops);
        }

        for (var i = 0; playerInfo.Labs != null && i < playerInfo.Labs.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.Labs[i], 1000018));
        }

        for (var i = 0; playerInfo.ArrowTowers != null && i < playerInfo.ArrowTowers.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.ArrowTowers[i], 1000020));
        }

        for (var i = 0; playerInfo.Mortars != null && i < playerInfo.Mortars.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.Mortars[i], 1000021));
        }

        for (var i = 0; playerInfo.MachineGuns != null && i < playerInfo.MachineGuns.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.MachineGuns[i], 1000022));
        }

        for (var i = 0; playerInfo.Bazookas != null && i < playerInfo.Bazookas.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.Bazookas[i], 1000023));
        }

        for (var i = 0; playerInfo.FlameThrowers != null && i < playerInfo.FlameThrowers.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.FlameThrowers[i], 1000024));
        }

        for (var i = 0; playerInfo.Cannons != null && i < playerInfo.Cannons.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.Cannons[i], 1000026));
        }

        for (var i = 0; playerInfo.AdvancedCannons != null && i < playerInfo.AdvancedCannons.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.AdvancedCannons[i], 1000028));
        }

        for (var i = 0; playerInfo.StaticThrowers != null && i < playerInfo.StaticThrowers.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.StaticThrowers[i], 1000049));
        }

        for (var i = 0; playerInfo.Landmines != null && i < playerInfo.Landmines.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.Landmines[i], 12000000));
        }

        for (var i = 0; playerInfo.AdvancedLandmines != null && i < playerInfo.AdvancedLandmines.Count; i++)
        {
            LogonUserJson.Buildings.Facilitys.Add(
                ConvertToFacilityJson(playerInfo.AdvancedLandmines[i], 12000001));
        }

        // Natural resources are matched by ClassName. Unknown names add nothing, and neither do
        // removed resources, for which ConvertToNaturalResource returns null.
        for (var i = 0; playerInfo.NaturalResources != null && i < playerInfo.NaturalResources.Count; i++)
        {
            FacilityJson facility = null;
            switch (playerInfo.NaturalResources[i].ClassName)
            {
                case "RedTree":
                    facility = ConvertToNaturalResource(playerInfo.NaturalResources[i], 8000000);
                    break;
                case "AdultRedTree":
                    facility = ConvertToNaturalResource(playerInfo.NaturalResources[i], 8000001);
                    break;
                case "RedTreeCluster":
                    facility = ConvertToNaturalResource(playerInfo.NaturalResources[i], 8000002);
                    break;
                case "RedTreeForest":
                    facility = ConvertToNaturalResource(playerInfo.NaturalResources[i], 8000003);
                    break;
                case "Stone":
                    facility = ConvertToNaturalResource(playerInfo.NaturalResources[i], 8000004);
                    break;
                case "HugeStone":
                    facility = ConvertToNaturalResource(playerInfo.NaturalResources[i], 8000005);
                    break;
                case "RedTreeP1":
                    facility = ConvertToNaturalResource(playerInfo.NaturalResources[i], 8000006);
                    break;
                case "RedTreeP2":
                    facility = ConvertToNaturalResource(playerInfo.NaturalResources[i], 8000007);
                    break;
                case "RedTreeP3":
                    facility = ConvertToNaturalResource(playerInfo.NaturalResources[i], 8000008);
                    break;
            }

            if (facility != null)
            {
                LogonUserJson.Buildings.Facilitys.Add(facility);
            }
        }

        // Islands are rebuilt from the server's dictionary. GetUserData then fills any gaps
        // through PrepareUserMapIsland.
        LogonUserJson.MapIslandsInfos = new List<MapIslandsInfo>();
        ConvertToMapIslands(playerInfo.Islands);
    }

    /// <summary>
    /// Converts one server building into a FacilityJson of the given type. Construction and
    /// upgrades are judged against GlobalContext.ServerTime.UtcTimestamp, and their start times
    /// come from subtracting the configured duration from the completion time. Which of level,
    /// position and collection time get filled depends on the optional interfaces the object
    /// implements.
    /// </summary>
    private static FacilityJson ConvertToFacilityJson(DDayObject building, int type)
    {
        var facility = new FacilityJson();
        facility.Id = building.Id;
        facility.Type = type;
        // A building counts as under construction only if its completion time lies in the future.
        // For example, completion at 1000, server time 900 and a first-level UpgradeTime of 300
        // give BeginUpgradeTime 700.
        if (building.CreateCompleteTime != null && building.CreateCompleteTime.Value > GlobalContext.ServerTime.UtcTimestamp)
        {
            facility.IsBuilding = true;
            facility.BeginUpgradeTime =
                (int) building.CreateCompleteTime.Value - BuildingsConfigs[type].Levels[0].UpgradeTime;
        }
        else
        {
            facility.IsBuilding = false;
        }

        var upgradeable = building as IUpgradeable;
        if (upgradeable != null)
        {
            facility.Level = upgradeable.Level;
            // An upgrade in progress overwrites the construction start time. The level number
            // indexes Levels directly, so level 3 subtracts the UpgradeTime stored at index 3; the
            // level must therefore be below the array length.
            if (upgradeable.UpgradeCompleteTime != null &&
                upgradeable.UpgradeCompleteTime.Value > GlobalContext.ServerTime.UtcTimestamp)
            {
                facility.IsUpgrading = true;
                facility.BeginUpgradeTime = (int) upgradeable.UpgradeCompleteTime.Value -
                                            BuildingsConfigs[type].Levels[facility.Level].UpgradeTime;
            }
            else
            {
                facility.IsUpgrading = false;
            }
        }

        // A level of 0 or below becomes 1. This includes objects that do not implement
        // IUpgradeable.
        if (facility.Level <= 0)
        {
            facility.Level = 1;
        }

        var movable = building as IMovable;
        if (movable != null)
        {
            // Coordinates are truncated to int.
            facility.Position = new Point((int) movable.Position.X, (int) movable.Position.Y);
        }

        var productability = building as IProductability;
        if (productability != null)
        {
            // GatherTime is converted with the invariant culture, so the device's locale does not
            // affect the result.
            facility.LastCollectTime =
                Convert.ToInt32(productability.GatherTime, System.Globalization.CultureInfo.InvariantCulture);
        }

        return facility;
    }

    /// <summary>
    /// Returns null for a removed resource. Otherwise it returns a level-1 facility whose Id joins
    /// ClassName and ResourceId with "#", such as "Stone#12".
    /// </summary>
    private static FacilityJson ConvertToNaturalResource(NaturalResource building, int type)
    {
        if (building.Removed)
        {
            return null;
        }

        var facility = new FacilityJson
                       {
                           Id = building.ClassName + "#" + building.ResourceId,
                           Position = new Point((int) building.Position.X, (int) building.Position.Y),
                           Type = type,
                           Level = 1
                       };
        return facility;
    }

    /// <summary>
    /// BeginReseachTime receives the completion time here, not the start time;
    /// PrepareArmoryTechnologyConfig later subtracts the total research time. Any non-null
    /// completion time marks the technology as researching, and the time is not compared with
    /// server time.
    /// </summary>
    private static ArmoryTechnology ConvertToTechnology(DDayUObject skill, int type)
    {
        var technology = new ArmoryTechnology
                         {
                             Level = skill.Level,
                             Type = type
                         };

        if (skill.UpgradeCompleteTime != null)
        {
            technology.BeginReseachTime = (int) skill.UpgradeCompleteTime.Value;
            technology.IsResearching = true;
        }

        return technology;
    }

    /// <summary>
    /// Turns the server's island dictionary, keyed by island id, into MapIslandsInfo entries
    /// according to the Owner value. For -1 and -2, ConfigId is looked up as an NPC name in
    /// GlobalContext.Current.NPCs. Owner 0, the player's own Id and -3 give User, and any other
    /// value is treated as another player's id. Entries start unlocked; resource islands are locked
    /// while their LimitLevel exceeds LogonUserJson.Radar.
    /// </summary>
    private static void ConvertToMapIslands(Dictionary<string, Island> islandInfos)
    {
        foreach (var islandInfo in islandInfos)
        {
            var mapIslandsInfo = new MapIslandsInfo();
            mapIslandsInfo.IslandId = islandInfo.Key;
            mapIslandsInfo.UnLock = true;
            // With Owner -1, an island missing from MapIslandsConfig is skipped entirely.
            // Otherwise non-resource and resource islands take different paths.
            if (islandInfo.Value.Owner == -1)
            {
                var config = MapIslandsConfig.Get(mapIslandsInfo.IslandId);
                if (config == null)
                {
                    continue;
                }

                if (!GlobalContext.IslandIsResource(config.BaseOnIsland.BaseType))
                {
                    // With no ConfigId, or no NPC of that name, the island goes to the user. A
                    // match sets NormalAI with the NPC's level and name.
                    if (string.IsNullOrEmpty(islandInfo.Value.ConfigId))
                    {
                        mapIslandsInfo.OwnerType = OwnerType.User;
                    }
                    else
                    {
                        // NPCs are matched by Name against ConfigId, and the first match wins.
                        var npc = GlobalContext.Current.NPCs.FirstOrDefault(c => c.Name == islandInfo.Value.ConfigId);
                        if (npc == null)
                        {
                            mapIslandsInfo.OwnerType = OwnerType.User;
                        }
                        else
                        {
                            mapIslandsInfo.InvadePlayerId = islandInfo.Value.ConfigId;
                            mapIslandsInfo.InvadeLevel = npc.ExpLevel;
                            mapIslandsInfo.InvadeName = npc.Taskname;
                            mapIslandsInfo.InvadedTime = (int) islandInfo.Value.InvadeTime;
                            mapIslandsInfo.OwnerType = OwnerType.NormalAI;
                            if (islandInfo.Value.Plunder != null)
                            {
                                // Loot is a 10-slot array: gold, wood, stone, steel and medal,
                                // followed by five zeros.
                                mapIslandsInfo.CurrentLoot = new[]
                                                             {
                                                                 (int) islandInfo.Value.Plunder.Resource.Gold,
                                                                 (int) islandInfo.Value.Plunder.Resource.Wood,
                                                                 (int) islandInfo.Value.Plunder.Resource.Stone,
                                                                 (int) islandInfo.Value.Plunder.Resource.Steel,
                                                                 islandInfo.Value.Plunder.Medal, 0, 0, 0, 0, 0
                                                             };
                            }
                        }
                    }
                }
                else
                {
                    // Resource islands keep their ConfigId as InvadePlayerId and get the fixed
                    // name "Resource base".
                    mapIslandsInfo.InvadePlayerId = islandInfo.Value.ConfigId;
                    mapIslandsInfo.ResourceStep = islandInfo.Value.ResourceStep;
                    mapIslandsInfo.InvadeName = "Resource base";
                    mapIslandsInfo.InvadedTime = (int) islandInfo.Value.InvadeTime;
                    mapIslandsInfo.OwnerType = OwnerType.NormalAI;
                    if (islandInfo.Value.Plunder != null)
                    {
                        mapIslandsInfo.CurrentLoot = new[]
                                                     {
                                                         (int) islandInfo.Value.Plunder.Resource.Gold,
                                                         (int) islandInfo.Value.Plunder.Resource.Wood,
                                                         (int) islandInfo.Value.Plunder.Resource.Stone,
                                                         (int) islandInfo.Value.Plunder.Resource.Steel,
                                                         islandInfo.Value.Plunder.Medal, 0, 0, 0, 0, 0
                                                     };
                    }

                    if (config.LimitLevel > LogonUserJson.Radar)
                    {
                        mapIslandsInfo.UnLock = false;
                    }

                    // Without a ConfigId, a synthetic id is built from the numeric BaseType and
                    // the ResourceStep; BaseType 3 with step 2 gives "resource3_2".
                    if (string.IsNullOrEmpty(mapIslandsInfo.InvadePlayerId))
                    {
                        mapIslandsInfo.InvadePlayerId = "resource" + (int) config.BaseOnIsland.BaseType + "_" +
                                                        mapIslandsInfo.ResourceStep;
                    }
                }
            }
            else if (islandInfo.Value.Owner == -2)
            {
                if (!string.IsNullOrEmpty(islandInfo.Value.ConfigId))
                {
                    // With Owner -2, a matching NPC makes the island BossAI; with no match, or no
                    // ConfigId, it is user-owned.
                    var npc = GlobalContext.Current.NPCs.FirstOrDefault(c => c.Name == islandInfo.Value.ConfigId);
                    if (npc == null)
                    {
                        mapIslandsInfo.OwnerType = OwnerType.User;
                    }
                    else
                    {
                        mapIslandsInfo.InvadePlayerId = islandInfo.Value.ConfigId;
                        mapIslandsInfo.InvadeLevel = npc.ExpLevel;
                        mapIslandsInfo.InvadeName = npc.Taskname;
                        mapIslandsInfo.InvadedTime = (int) islandInfo.Value.InvadeTime;
                        mapIslandsInfo.OwnerType = OwnerType.BossAI;
                        if (islandInfo.Value.Plunder != null)
                        {
                            mapIslandsInfo.CurrentLoot = new[]
                                                         {
                                                             (int) islandInfo.Value.Plunder.Resource.Gold,
                                                             (int) islandInfo.Value.Plunder.Resource.Wood,
                                                             (int) islandInfo.Value.Plunder.Resource.Stone,
                                                             (int) islandInfo.Value.Plunder.Resource.Steel,
                                                             islandInfo.Value.Plunder.Medal, 0, 0, 0, 0, 0
                                                         };
                        }
                    }
                }
                else
                {
                    mapIslandsInfo.OwnerType = OwnerType.User;
                }
            }
            else if (islandInfo.Value.Owner == 0 || islandInfo.Value.Owner == LogonUserJson.Id)
            {
                // Owner 0 or the player's own Id makes the island user-owned. Islands unknown to
                // the config are skipped. InvadePlayerId is always still empty here, so a resource
                // island always gets the synthetic id.
                mapIslandsInfo.OwnerType = OwnerType.User;
                mapIslandsInfo.InvadedTime = (int) islandInfo.Value.InvadeTime;
                var config = MapIslandsConfig.Get(mapIslandsInfo.IslandId);
                if (config == null)
                {
                    continue;
                }

                if (GlobalContext.IslandIsResource(config.BaseOnIsland.BaseType))
                {
                    mapIslandsInfo.ResourceStep = islandInfo.Value.ResourceStep;
                    if (config.LimitLevel > LogonUserJson.Radar)
                    {
                        mapIslandsInfo.UnLock = false;
                    }

                    if (string.IsNullOrEmpty(mapIslandsInfo.InvadePlayerId))
                    {
                        mapIslandsInfo.InvadePlayerId = "resource" + (int) config.BaseOnIsland.BaseType + "_" +
                                                        mapIslandsInfo.ResourceStep;
                    }
                }
            }
            else if (islandInfo.Value.Owner == -3)
            {
                // Owner -3 makes the island user-owned and sets nothing else.
                mapIslandsInfo.OwnerType = OwnerType.User;
            }
            else
            {
                // Any other Owner value is taken as a player id and stored both as InvadeId and,
                // as a string, in InvadePlayerId. Unlike the branches above, an island missing
                // from the config is still added.
                mapIslandsInfo.OwnerType = OwnerType.OtherPlayer;
                mapIslandsInfo.InvadeId = islandInfo.Value.Owner;
                mapIslandsInfo.InvadePlayerId = islandInfo.Value.Owner.ToString();
                mapIslandsInfo.InvadeName = islandInfo.Value.OwnerName;
                mapIslandsInfo.InvadeLevel = islandInfo.Value.InvadeLevel;
                mapIslandsInfo.InvadedTime = (int) islandInfo.Value.InvadeTime;
                if (islandInfo.Value.Plunder != null)
                {
                    mapIslandsInfo.CurrentLoot = new[]
                                                 {
                                                     (int) islandInfo.Value.Plunder.Resource.Gold,
                                                     (int) islandInfo.Value.Plunder.Resource.Wood,
                                                     (int) islandInfo.Value.Plunder.Resource.Stone,
                                                     (int) islandInfo.Value.Plunder.Resource.Steel,
                                                     islandInfo.Value.Plunder.Medal, 0, 0, 0, 0, 0
                                                 };
                }

                var config = MapIslandsConfig.Get(mapIslandsInfo.IslandId);
                if (config != null && GlobalContext.IslandIsResource(config.BaseOnIsland.BaseType))
                {
                    mapIslandsInfo.ResourceStep = islandInfo.Value.ResourceStep;
                    if (config.LimitLevel > LogonUserJson.Radar)
                    {
                        mapIslandsInfo.UnLock = false;
                    }
                }
            }

            LogonUserJson.MapIslandsInfos.Add(mapIslandsInfo);
        }

        // Diamond islands from the config are appended as user-owned with zero reward. An island
        // already added above then appears twice, until PrepareUserMapIsland drops the later
        // duplicate.
        var islands = MapIslandsConfig.GetAllDiamodIsland();
        if (islands != null)
        {
            for (var i = 0; i < islands.Count; i++)
            {
                var mapIslandsInfo = new MapIslandsInfo();
                mapIslandsInfo.IslandId = islands[i].Id;
                mapIslandsInfo.OwnerType = OwnerType.User;
                mapIslandsInfo.DiamondReward = 0;
                LogonUserJson.MapIslandsInfos.Add(mapIslandsInfo);
            }
        }
    }

    /// <summary>
    ///     上传用户信息
    /// </summary>
    public static void UploadUserInfo(Action<bool> callBack)
    {
    }

    /// <summary>
    /// Sets up a new player's data on an existing LogonUserJson: 1600 gold, 1000 wood, 50 diamonds,
    /// the cloned island list, buildings from the bundled starting_home asset and level-1
    /// technologies. LogonUserJson must be non-null, and MapIslandsConfig and
    /// ArmoryTechnologyConfigs must already be loaded.
    /// </summary>
    private static void InitUserInfo()
    {
        LogonUserJson.UserBase = new UserBase();
        LogonUserJson.UserBase.Gold = 1600;
        LogonUserJson.UserBase.Wood = 1000;
        LogonUserJson.UserBase.Diamonds = 50;
        LogonUserJson.VersionIndemnify = true;
        LogonUserJson.UserBase.ActiveLogBox = new List<ActiveLogMessage>();
        LogonUserJson.UserBase.LeaderInfo = new LeaderInfo();

        AEDebugger.Info("玩家第一次登录游戏, 初始化玩家大地图信息。");
        LogonUserJson.MapIslandsInfos = MapIslandsConfig.Clone();
        GlobalContext.initMapIslands = true;
        // Island cleanup runs before the buildings load. It reads UserBase.Level to choose empty
        // islands, and on this new UserBase that level still has its default value.
        PrepareUserMapIsland();

        var joString = Resources.Load<TextAsset>("Data/starting_home").text;
        LogonUserJson.Buildings = joString.ToObjects<UserBuildings>();
        // Every starting building's collection clock starts at the current server time.
        foreach (var building in LogonUserJson.Buildings.Facilitys)
        {
            building.LastCollectTime = GlobalContext.ServerTime.UtcTimestamp;
        }

        LogonUserJson.Troops = new UserTroops();
        LogonUserJson.Troops.AvailableTroops = new Dictionary<int, TroopsData>();
        LogonUserJson.Troops.TrainingTroops = new Dictionary<int, TroopsData>();

        LogonUserJson.ArmoryTechnologies = new Dictionary<int, ArmoryTechnology>();
        foreach (var technology in ArmoryTechnologyConfigs)
        {
            LogonUserJson.ArmoryTechnologies[technology.Key] =
                new ArmoryTechnology
                {
                    Type = technology.Key,
                    Level = 1,
                    IsResearching = false
                };
        }

        // Every technology is idle here, so the final loop inside PrepareArmoryTechnologyConfig
        // changes nothing; only the config merge has an effect.
        PrepareArmoryTechnologyConfig();

        LogonUserJson.UserAchievement = new UserAchievementInfo();
    }

    /// <summary>
    /// For each island in LogonUserJson.UserMap, copies BaseType and CanAttack from MapzoneConfigs
    /// by id. Resource islands also load their building layout from the bundled asset under
    /// "Data/Maps/" named by BaseDetail. A missing asset is logged and that island skipped; a parse
    /// failure is logged with the detail name.
    /// </summary>
    private static void PrepareUserMap()
    {
        foreach (var mapZone in LogonUserJson.UserMap.MapZoneUserInfos)
        {
            foreach (
                var mapIsland in
                mapZone.MapIslands)
            {
                var island = MapzoneConfigs.Get(mapIsland.id);
                mapIsland.BaseOnIsland.BaseType = island.BaseOnIsland.BaseType;
                mapIsland.BaseOnIsland.CanAttack = island.CanAttack;
                if (GlobalContext.IslandIsResource(island.BaseOnIsland.BaseType))
                {
                    try
                    {
                        var textAsset =
                            Resources.Load<TextAsset>("Data/Maps/" + island.BaseOnIsland.BaseDetail);
                        if (textAsset == null)
                        {
                            AEDebugger.Info(island.BaseOnIsland.BaseDetail);
                            // Skips only this island; the loop over the zone's islands continues.
                            continue;
                        }

                        mapIsland.BaseOnIsland.Buildings = textAsset.text.ToObjects<UserBuildings>().Facilitys;
                    }
                    catch
                    {
                        AEDebugger.Error(string.Format("MapDataError==>{0}", island.BaseOnIsland.BaseDetail));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Cleans LogonUserJson.MapIslandsInfos against MapIslandsConfig. Duplicate ids after the first
    /// are removed, known islands receive their config fields, and unknown islands are removed and
    /// set aside. UpdateMapInfoIsland then adds every configured island still missing. Finally,
    /// other players' islands that were removed are moved onto random free neutral islands.
    /// </summary>
    private static void PrepareUserMapIsland()
    {
        var removeIslands = new List<MapIslandsInfo>();
        // Ids kept so far, in list order. The list is also passed to UpdateMapInfoIsland as the
        // set of islands already present.
        var iks = new List<string>();
        for (var i = 0; i < LogonUserJson.MapIslandsInfos.Count; i++)
        {
            var mii = LogonUserJson.MapIslandsInfos[i];
            try
            {
                var config = MapIslandsConfig.Get(mii.IslandId);
                if (config != null)
                {
                    if (iks.Contains(mii.IslandId))
                    {
                        // RemoveAt followed by i-- keeps the index on the element that slid into
                        // this slot.
                        LogonUserJson.MapIslandsInfos.RemoveAt(i);
                        i--;
                        continue;
                    }

                    iks.Add(mii.IslandId);
                    mii.CanAttack = config.CanAttack;
                    mii.IslandSkin = config.IslandSkin;
                    mii.BaseType = config.BaseOnIsland.BaseType;
                    mii.ResourcePerHour = config.BaseOnIsland.ResourcePerHour;
                    mii.LimitLevel = config.LimitLevel;
                    if (GlobalContext.IslandIsResource(mii.BaseType))
                    {
                        // A resource island with step 0 gets the smallest step of the level config
                        // that matches its BaseType and ResourceLevel. For example, a config with
                        // Level 2 and Steps [4, 5, 6] gives step 4.
                        if (mii.ResourceStep == 0)
                        {
                            var rilConfig = ResourcesIslandLevelConfigs.FirstOrDefault(
                                c => c.BaseType == (int) mii.BaseType && c.Level == mii.ResourceLevel);
                            if (rilConfig != null && rilConfig.Steps != null)
                            {
                                mii.ResourceStep = rilConfig.Steps.Min();
                            }
                        }

                        // A level of 0 is derived from the step, using the first config of that
                        // BaseType whose Steps contain it. With the config above, step 5 gives
                        // level 2.
                        if (mii.ResourceLevel == 0)
                        {
                            var rilConfig = ResourcesIslandLevelConfigs.FirstOrDefault(
                                c => c.BaseType == (int) mii.BaseType && c.Steps.Contains(mii.ResourceStep));
                            if (rilConfig != null)
                            {
                                mii.ResourceLevel = rilConfig.Level;
                            }
                        }
                    }
                }
                else
                {
                    removeIslands.Add(mii);
                    LogonUserJson.MapIslandsInfos.RemoveAt(i);
                    i--;
                }
            }
            catch
            {
                AEDebugger.Info(mii.IslandId);
            }
        }

        // Runs before the search for free islands, so islands just added from the config can be
        // chosen as targets.
        UpdateMapInfoIsland(iks);
        if (removeIslands.Count > 0)
        {
            AEDebugger.Info("要移除的岛屿个数" + removeIslands.Count + ",有玩家的岛屿个数：" +
                            removeIslands.Count(c => c.OwnerType == OwnerType.OtherPlayer));
            // Targets are neutral, user-owned islands whose LimitLevel is no higher than the
            // player's level.
            var emptyIslands =
                LogonUserJson.MapIslandsInfos.Where(
                    mzu =>
                        mzu.BaseType == BaseType.Neutral && mzu.OwnerType == OwnerType.User &&
                        LogonUserJson.UserBase.Level >= mzu.LimitLevel)
                             .ToList();
            // Stops when either list runs out. Each target is used once and each moved island is
            // removed from removeIslands, so whatever remains is logged as not placed.
            for (var i = 0; i < removeIslands.Count && emptyIslands.Count > 0; i++)
            {
                var island = removeIslands[i];
                if (island.OwnerType == OwnerType.OtherPlayer)
                {
                    // UnityEngine.Random.Range with int arguments excludes the upper bound, so
                    // every index in the list can be picked.
                    var targetIsland = emptyIslands[UnityEngine.Random.Range(0, emptyIslands.Count)];
                    targetIsland.OwnerType = OwnerType.OtherPlayer;
                    targetIsland.InvadeId = island.InvadeId;
                    targetIsland.InvadePlayerId = island.InvadePlayerId;
                    targetIsland.CurrentLoot = island.CurrentLoot;
                    targetIsland.InvadeLevel = island.InvadeLevel;
                    targetIsland.InvadeName = island.InvadeName;
                    targetIsland.InvadedTime = island.InvadedTime;
                    emptyIslands.Remove(targetIsland);
                    removeIslands.RemoveAt(i);
                    i--;
                }
            }

            AEDebugger.Info("还剩下有玩家的岛屿个数：" +
                            removeIslands.Count(c => c.OwnerType == OwnerType.OtherPlayer) + ",还剩下可刷新岛屿的个数：" +
                            emptyIslands.Count);
        }
    }

    /// <summary>
    ///     补充缺少的岛屿
    /// </summary>
    /// <param name="avilableIslands"></param>
    private static void UpdateMapInfoIsland(List<string> avilableIslands)
    {
        // Counts the islands added, so Version goes up once if any were added.
        var counts = 0;
        for (var i = 0; i < MapIslandsConfig.MapIslands.Count; i++)
        {
            var islandConfig = MapIslandsConfig.MapIslands[i];
            // Each configured island absent from the list gets a new entry, which starts as
            // NormalAI with no loot and no diamond reward.
            if (!avilableIslands.Contains(islandConfig.Id))
            {
                counts++;
                var mapIslandsInfo = new MapIslandsInfo();
                mapIslandsInfo.IslandId = islandConfig.Id;
                mapIslandsInfo.CurrentLoot = null;
                mapIslandsInfo.DiamondReward = 0;
                mapIslandsInfo.OwnerType = OwnerType.NormalAI;
                // Resource islands take their levels from the config, use BaseDetail as
                // InvadePlayerId, and are stamped with the current server time.
                if (GlobalContext.IslandIsResource(islandConfig.BaseOnIsland.BaseType))
                {
                    mapIslandsInfo.ResourceLevel = islandConfig.BaseOnIsland.ResourceLevel;
                    mapIslandsInfo.BuildLevel = islandConfig.BaseOnIsland.BuildLevel;
                    mapIslandsInfo.InvadeLevel = islandConfig.BaseOnIsland.ResourceLevel;
                    mapIslandsInfo.InvadePlayerId = islandConfig.BaseOnIsland.BaseDetail;
                    mapIslandsInfo.InvadedTime = GlobalContext.ServerTime.UtcTimestamp;
                }
                else if (islandConfig.BaseOnIsland.OwnerType == OwnerType.NormalAI ||
                         islandConfig.BaseOnIsland.OwnerType == OwnerType.BossAI)
                {
                    // AI-owned config islands need an NPC named by BaseDetail; with no name, or no
                    // match, they go to the user.
                    if (string.IsNullOrEmpty(islandConfig.BaseOnIsland.BaseDetail))
                    {
                        mapIslandsInfo.OwnerType = OwnerType.User;
                    }
                    else
                    {
                        var npc = GlobalContext.Current.NPCs.FirstOrDefault(
                            c => c.Name == islandConfig.BaseOnIsland.BaseDetail);
                        if (npc == null)
                        {
                            mapIslandsInfo.OwnerType = OwnerType.User;
                        }
                        else
                        {
                            mapIslandsInfo.InvadePlayerId = islandConfig.BaseOnIsland.BaseDetail;
                            mapIslandsInfo.InvadeLevel = npc.ExpLevel;
                            mapIslandsInfo.InvadeName = npc.Taskname;
                            mapIslandsInfo.InvadedTime = GlobalContext.ServerTime.UtcTimestamp;
                        }
                    }
                }
                else if (islandConfig.BaseOnIsland.BaseType == BaseType.DoctorAI)
                {
                    mapIslandsInfo.OwnerType = OwnerType.User;
                }
                else if (islandConfig.BaseOnIsland.BaseType == BaseType.Neutral)
                {
                    // A neutral island is unlocked only when the player's level reaches its
                    // LimitLevel; DiamondPoint islands are always unlocked.
                    mapIslandsInfo.OwnerType = OwnerType.User;
                    if (islandConfig.LimitLevel <= LogonUserJson.UserBase.Level)
                    {
                        mapIslandsInfo.UnLock = true;
                    }
                }
                else if (islandConfig.BaseOnIsland.BaseType == BaseType.DiamondPoint)
                {
                    mapIslandsInfo.OwnerType = OwnerType.User;
                    mapIslandsInfo.UnLock = true;
                }

                // These five fields come from the config whichever branch was taken above.
                mapIslandsInfo.CanAttack = islandConfig.CanAttack;
                mapIslandsInfo.IslandSkin = islandConfig.IslandSkin;
                mapIslandsInfo.BaseType = islandConfig.BaseOnIsland.BaseType;
                mapIslandsInfo.ResourcePerHour = islandConfig.BaseOnIsland.ResourcePerHour;
                mapIslandsInfo.LimitLevel = islandConfig.LimitLevel;
                LogonUserJson.MapIslandsInfos.Add(mapIslandsInfo);
            }
        }

        if (counts > 0)
        {
            LogonUserJson.Version += 1;
        }
    }

    /// <summary>
    ///     上传战斗数据
    /// </summary>
    /// <param name="battleId"></param>
    /// <param name="text"></param>
    /// <param name="callBack"></param>
    public static void UploadReplaysData(string battleId, string text, Action<bool> callBack)
    {
        // The id is trimmed first, so " b1 " and "b1" name the same replay; a null id throws here.
        battleId = battleId.Trim();
        // The optional callback runs directly inside the upload callback, not through Loom.
        AEStorageClientManager.Upload(DirType.Replays, battleId, text, sucess =>
        {
            if (callBack != null)
            {
                callBack.Invoke(sucess);
            }
        });
    }

    /// <summary>
    ///     下载战斗数据
    /// </summary>
    /// <param name="battleId"></param>
    /// <param name="callBack"></param>
    public static void DownloadReplaysData(string battleId, Action<string> callBack)
    {
        battleId = battleId.Trim();
        // A failure is reported as an empty string, the same value an empty replay produces, so
        // callers cannot tell the two apart from the text alone.
        AEStorageClientManager.Download(DirType.Replays, battleId, (scuess, text) =>
        {
            if (scuess)
            {
                if (callBack != null)
                {
                    callBack.Invoke(text);
                }
            }
            else
            {
                if (callBack != null)
                {
                    callBack.Invoke(string.Empty);
                }
            }
        });
    }

    public static void IsLogon(string userId, Action callBack)
    {
    }

    public static void GetOtherUserInfo(string userId, Action<bool> callback)
    {
        // The id is trimmed, and ShowUserJson is reset to an empty instance before downloading.
        // The callback gets true only after the compressed UserAllInfo has been decompressed and
        // parsed, and false in every other case.
        userId = userId.Trim();
        ShowUserJson = new UserAllInfo();
        AEStorageClientManager.Download(DirType.UserData, userId, (scuess, result) =>
        {
            Loom.QueueOnMainThread(() =>
            {
                if (scuess)
                {
                    AEDebugger.Info("获取其他玩家信息成功");
                    if (!string.IsNullOrEmpty(result))
                    {
                        try
                        {
                            result = GZipHelper.Decompress(result);
                            ShowUserJson = result.ToObjects<UserAllInfo>();
                            if (callback != null)
                            {
                                callback.Invoke(true);
                            }
                        }
                        catch (Exception ex)
                        {
                            AEDebugger.Error(ex);
                            if (callback != null)
                            {
                                callback.Invoke(false);
                            }
                        }
                    }
                    else
                    {
                        AEDebugger.Error("Data is null.".GetString());
                        if (callback != null)
                        {
                            callback.Invoke(false);
                        }
                    }
                }
                else
                {
                    AEDebugger.Error("Connect to server failed.".GetString());
                    if (callback != null)
                    {
                        callback.Invoke(false);
                    }
                }
            });
        });
    }

    public static void GetOtherUserInfo(int dataId, Action<bool> callback)
    {
        // Loads another player by data id through the same LoadPlayer call used for the logged-in
        // player. GetOtherUserInfoCallback then converts the result in a queued action, and its
        // result is passed to the callback.
        OnlineActionHelper.LoadPlayer(dataId, content =>
        {
            Loom.QueueOnMainThread(() =>
            {
                var result = GetOtherUserInfoCallback(content);
                if (callback != null)
                {
                    callback.Invoke(result);
                }
            });
        });
    }

    /// <summary>
    /// Builds ShowUserJson from a player record using a reduced set of fields: level, name, medal,
    /// idol technologies, landmine skills, buildings, troops and natural resources. No resources or
    /// islands are filled. Returns false for an error code, a missing result or any exception.
    /// </summary>
    private static bool GetOtherUserInfoCallback(string content)
    {
        AEDebugger.Info(content);
        try
        {
            var playerInfo = content.ToObjects<LoadPlayerData>();
            if (playerInfo.ErrorCode != 0)
            {
                AEDebugger.Info("解析数据失败");
                return false;
            }

            if (playerInfo.Result == null)
            {
                AEDebugger.Info("未得到数据");
                return false;
            }

            var otherPlayerInfo = playerInfo.Result;
            ShowUserJson = new UserAllInfo();
            ShowUserJson.UserId = otherPlayerInfo.DataId;
            ShowUserJson.PositionReset = true;
            ShowUserJson.UserBase = new UserBase();
            ShowUserJson.UserBase.Level = otherPlayerInfo.Level;
            ShowUserJson.UserBase.UserName = otherPlayerInfo.NickName;
            // An empty nickname becomes "Player" plus the first four characters of UserId, so
            // "1a2b99" gives "Player1a2b". A shorter or null UserId throws, and the catch turns
            // that into false.
            if (string.IsNullOrEmpty(ShowUserJson.UserBase.UserName))
            {
                ShowUserJson.UserBase.UserName = "Player" + ShowUserJson.UserId.Substring(0, 4);
            }

            ShowUserJson.UserBase.Medal = otherPlayerInfo.Medal;
            ShowUserJson.UserBase.ActiveLogBox = new List<ActiveLogMessage>();
            ShowUserJson.UserBase.LeaderInfo = new LeaderInfo();
            ShowUserJson.IdolTechnologyInfos = otherPlayerInfo.IdolTechnologyInfos;
            if (ShowUserJson.IdolTechnologyInfos == null)
            {
                ShowUserJson.IdolTechnologyInfos = new Dictionary<int, int>();
                foreach (var technology in GemTechnologyConfigs)
                {
                    ShowUserJson.IdolTechnologyInfos.Add(technology.Key, 0);
                }
            }

            ShowUserJson.ArmoryTechnologies = new Dictionary<int, ArmoryTechnology>();
            foreach (var technology in ArmoryTechnologyConfigs)
            {
                ShowUserJson.ArmoryTechnologies[technology.Key] =
                    new ArmoryTechnology
                    {
                        Type = technology.Key,
                        Level = 1,
                        IsResearching = false
                    };
            }

            // Only the landmine skills are read from the record; every other technology keeps its
            // level-1 default.
            if (otherPlayerInfo.LandmineSkill != null)
            {
                ShowUserJson.ArmoryTechnologies[12000000] =
                    ConvertToTechnology(otherPlayerInfo.LandmineSkill, 12000000);
            }

            if (otherPlayerInfo.AdvancedLandmineSkill != null)
            {
                ShowUserJson.ArmoryTechnologies[12000001] =
                    ConvertToTechnology(otherPlayerInfo.AdvancedLandmineSkill, 12000001);
            }

            ShowUserJson.Buildings = new UserBuildings();
            ShowUserJson.Buildings.Facilitys = new List<FacilityJson>();
            ShowUserJson.Troops = new UserTroops();
            ShowUserJson.Troops.AvailableTroops = new Dictionary<int, TroopsData>();
            ShowUserJson.Troops.TrainingTroops = new Dictionary<int, TroopsData>();

            for (var i = 0; otherPlayerInfo.BaseStations != null && i < otherPlayerInfo.BaseStations.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.BaseStations[i], 1000000));
            }

            for (var i = 0; otherPlayerInfo.GemResearches != null && i < otherPlayerInfo.GemResearches.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.GemResearches[i], 1300002));
            }

            for (var i = 0; otherPlayerInfo.GemWorkShops != null && i < otherPlayerInfo.GemWorkShops.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.GemWorkShops[i], 1300001));
            }

            for (var i = 0; otherPlayerInfo.Billets != null && i < otherPlayerInfo.Billets.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.Billets[i], 1000001));
            }

            for (var i = 0; otherPlayerInfo.Woodyards != null && i < otherPlayerInfo.Woodyards.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.Woodyards[i], 1000002));
            }

            for (var i = 0; otherPlayerInfo.Stoneyards != null && i < otherPlayerInfo.Stoneyards.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.Stoneyards[i], 1000003));
            }

            for (var i = 0; otherPlayerInfo.Steelyards != null && i < otherPlayerInfo.Steelyards.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.Steelyards[i], 1000004));
            }

            for (var i = 0; otherPlayerInfo.GoldDepots != null && i < otherPlayerInfo.GoldDepots.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.GoldDepots[i], 1000005));
            }

            for (var i = 0; otherPlayerInfo.WoodDepots != null && i < otherPlayerInfo.WoodDepots.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.WoodDepots[i], 1000006));
            }

            for (var i = 0; otherPlayerInfo.StoneDepots != null && i < otherPlayerInfo.StoneDepots.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.StoneDepots[i], 1000007));
            }

            for (var i = 0; otherPlayerInfo.SteelDepots != null && i < otherPlayerInfo.SteelDepots.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.SteelDepots[i], 1000008));
            }

            for (var i = 0; otherPlayerInfo.SafeValuts != null && i < otherPlayerInfo.SafeValuts.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.SafeValuts[i], 1000009));
            }

            for (var i = 0; otherPlayerInfo.Detectors != null && i < otherPlayerInfo.Detectors.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.Detectors[i], 1000010));
            }

            for (var i = 0; otherPlayerInfo.BattleShips != null && i < otherPlayerInfo.BattleShips.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.BattleShips[i], 1000015));
            }

            // Handles landing crafts the same way ConvertPlayerData does, writing troops keyed by
            // craft index into ShowUserJson.
            for (var i = 0; otherPlayerInfo.LandingCrafts != null && i < otherPlayerInfo.LandingCrafts.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.LandingCrafts[i], 1000017));
                if (string.IsNullOrEmpty(otherPlayerInfo.LandingCrafts[i].ForceId))
                {
                    continue;
                }

                var troops = new TroopsData();
                var type = 2000001;
                troops.Amount = otherPlayerInfo.LandingCrafts[i].ReadyCount;
                switch (otherPlayerInfo.LandingCrafts[i].ForceId)
                {
                    case "InfantryForce":
                        type = 2000001;
                        break;
                    case "ArmourForce":
                        type = 2000002;
                        break;
                    case "CannoneerForce":
                        type = 2000003;
                        break;
                    case "HammerForce":
                        type = 2000004;
                        break;
                    case "TankForce":
                        type = 2000005;
                        break;
                    case "MedicForce":
                        type = 2000006;
                        break;
                }

                troops.Type = type;
                ShowUserJson.Troops.AvailableTroops.Add(i, troops);
                if (otherPlayerInfo.LandingCrafts[i].CreatingQueue == null ||
                    otherPlayerInfo.LandingCrafts[i].CreatingQueue.Count <= 0)
                {
                    continue;
                }

                troops = new TroopsData();
                troops.Amount = otherPlayerInfo.LandingCrafts[i].CreatingQueue.Count;
                troops.BeginTime =
                    (int) otherPlayerInfo.LandingCrafts[i].CreatingQueue[0] -
                    TroopsConfigs[type].TrainingTime;
                troops.TotalTime = TroopsConfigs[type].TrainingTime * troops.Amount;
                troops.Type = type;
                ShowUserJson.Troops.TrainingTroops.Add(i, troops);
            }

            for (var i = 0; otherPlayerInfo.Labs != null && i < otherPlayerInfo.Labs.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.Labs[i], 1000018));
            }

            for (var i = 0; otherPlayerInfo.ArrowTowers != null && i < otherPlayerInfo.ArrowTowers.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.ArrowTowers[i], 1000020));
            }

            for (var i = 0; otherPlayerInfo.Mortars != null && i < otherPlayerInfo.Mortars.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.Mortars[i], 1000021));
            }

            for (var i = 0; otherPlayerInfo.MachineGuns != null && i < otherPlayerInfo.MachineGuns.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.MachineGuns[i], 1000022));
            }

            for (var i = 0; otherPlayerInfo.Bazookas != null && i < otherPlayerInfo.Bazookas.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.Bazookas[i], 1000023));
            }

            for (var i = 0; otherPlayerInfo.FlameThrowers != null && i < otherPlayerInfo.FlameThrowers.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.FlameThrowers[i], 1000024));
            }

            for (var i = 0; otherPlayerInfo.Cannons != null && i < otherPlayerInfo.Cannons.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.Cannons[i], 1000026));
            }

            for (var i = 0; otherPlayerInfo.AdvancedCannons != null && i < otherPlayerInfo.AdvancedCannons.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.AdvancedCannons[i], 1000028));
            }

            for (var i = 0; otherPlayerInfo.StaticThrowers != null && i < otherPlayerInfo.StaticThrowers.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.StaticThrowers[i], 1000049));
            }

            for (var i = 0; otherPlayerInfo.Landmines != null && i < otherPlayerInfo.Landmines.Count; i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.Landmines[i], 12000000));
            }

            for (var i = 0;
                 otherPlayerInfo.AdvancedLandmines != null && i < otherPlayerInfo.AdvancedLandmines.Count;
                 i++)
            {
                ShowUserJson.Buildings.Facilitys.Add(
                    ConvertToFacilityJson(otherPlayerInfo.AdvancedLandmines[i], 12000001));
            }

            for (var i = 0; otherPlayerInfo.NaturalResources != null && i < otherPlayerInfo.NaturalResources.Count; i++)
            {
                FacilityJson facility = null;
                switch (otherPlayerInfo.NaturalResources[i].ClassName)
                {
                    case "RedTree":
                        facility = ConvertToNaturalResource(otherPlayerInfo.NaturalResources[i], 8000000);
                        break;
                    case "AdultRedTree":
                        facility = ConvertToNaturalResource(otherPlayerInfo.NaturalResources[i], 8000001);
                        break;
                    case "RedTreeCluster":
                        facility = ConvertToNaturalResource(otherPlayerInfo.NaturalResources[i], 8000002);
                        break;
                    case "RedTreeForest":
                        facility = ConvertToNaturalResource(otherPlayerInfo.NaturalResources[i], 8000003);
                        break;
                    case "Stone":
                        facility = ConvertToNaturalResource(otherPlayerInfo.NaturalResources[i], 8000004);
                        break;
                    case "HugeStone":
                        facility = ConvertToNaturalResource(otherPlayerInfo.NaturalResources[i], 8000005);
                        break;
                    case "RedTreeP1":
                        facility = ConvertToNaturalResource(otherPlayerInfo.NaturalResources[i], 8000006);
                        break;
                    case "RedTreeP2":
                        facility = ConvertToNaturalResource(otherPlayerInfo.NaturalResources[i], 8000007);
                        break;
                    case "RedTreeP3":
                        facility = ConvertToNaturalResource(otherPlayerInfo.NaturalResources[i], 8000008);
                        break;
                }

                if (facility != null)
                {
                    ShowUserJson.Buildings.Facilitys.Add(facility);
                }
            }

            ShowUserJson.MapIslandsInfos = new List<MapIslandsInfo>();
            return true;
        }
        catch (Exception ex)
        {
            // Exceptions are logged at info level, with only the message.
            AEDebugger.Info(ex.Message.ToString());
            return false;
        }
    }

    public static void UploadOtherUserInfo(Action<bool> callback)
    {
        // Returns without calling the callback when there is no ShowUserJson or no UserId, so a
        // caller waiting on the callback hears nothing in those cases.
        if (ShowUserJson == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(ShowUserJson.UserId))
        {
            return;
        }

        // The data is serialized, GZip-compressed and uploaded under UserId in UserData storage,
        // in the format GetOtherUserInfo(string) reads back.
        var jsonData = JsonHelper.ToString(ShowUserJson);
        jsonData = GZipHelper.Compress(jsonData);
        AEStorageClientManager.Upload(DirType.UserData, ShowUserJson.UserId, jsonData, sucess =>
        {
            AEDebugger.Info("上传其他玩家用户信息~，上传状态：" + (sucess ? "成功" : "失败"));
            if (callback != null)
            {
                callback.Invoke(sucess);
            }
        });
    }

    /// <summary>
    ///     上传资源数据
    /// </summary>
    /// <param name="islandId"></param>
    /// <param name="jsonData"></param>
    /// <param name="callBack"></param>
    public static void UploadResourceData(string islandId, string jsonData, Action<bool> callBack = null)
    {
        // In test mode, LogonUserJson.UserId becomes TestID and the method returns without
        // uploading or calling the callback.
        if (GlobalContext.Current.IsTest)
        {
            LogonUserJson.UserId = GlobalContext.Current.TestID;
        }

        if (GlobalContext.Current.IsTest)
        {
            return;
        }

        jsonData = GZipHelper.Compress(jsonData);
        // The key is the trimmed user id and the trimmed island id joined by "_": "u1 " and " 7"
        // give "u1_7". GetResourceData builds its key the same way.
        var userId = LogonUserJson.UserId.Trim() + "_" + islandId.Trim();
        AEStorageClientManager.Upload(DirType.UserData, userId, jsonData, sucess =>
        {
            if (!ReferenceEquals(null, callBack))
            {
                callBack.Invoke(sucess);
            }
        });
    }

    public static void GetUserResourceData(string islandId, Action<int> callback)
    {
        // Reads the current player's own data for an island through the shared GetResourceData
        // path.
        GetResourceData(islandId, LogonUserJson.UserId, callback);
    }

    public static void GetResourceData(string islandId, string playerId, Action<int> callback)
    {
        // ShowUserJson is replaced immediately. On success it receives the combined key as UserId
        // and only its Buildings. The callback gets 0 on success and 1 for a connection failure,
        // empty data or a parse error.
        ShowUserJson = new UserAllInfo();
        var userId = playerId.Trim() + "_" + islandId.Trim();
        AEStorageClientManager.Download(DirType.UserData, userId, (scuess, result) =>
        {
            Loom.QueueOnMainThread(() =>
            {
                if (scuess)
                {
                    AEDebugger.Info("获取其他玩家信息成功");
                    if (!string.IsNullOrEmpty(result))
                    {
                        try
                        {
                            result = GZipHelper.Decompress(result);
                            ShowUserJson.UserId = userId;
                            ShowUserJson.Buildings = result.ToObjects<UserBuildings>();
                        }
                        catch (Exception ex)
                        {
                            AEDebugger.Error(ex);
                            if (callback != null)
                            {
                                callback.Invoke(1);
                            }

                            return;
                        }

                        if (callback != null)
                        {
                            callback.Invoke(0);
                        }
                    }
                    else
                    {
                        AEDebugger.Info("Data is null.".GetString());
                        if (callback != null)
                        {
                            callback.Invoke(1);
                        }
                    }
                }
                else
                {
                    AEDebugger.Error("Connect to server failed.".GetString());
                    if (callback != null)
                    {
                        callback.Invoke(1);
                    }
                }
            });
        });
    }

    /// <summary>
    ///     计算宝石科技增加的值
    /// </summary>
    /// <param name="type"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public static float IdolTechnologyGain(int type, int level)
    {
        // Level is used as a list index, so level 0 is the first entry, and a list of 5 entries
        // accepts levels 0 to 4. An unknown type throws KeyNotFoundException, and an out-of-range
        // level throws ArgumentOutOfRangeException.
        var gemTechnologyConfigs = GemTechnologyConfigs[type];
        return gemTechnologyConfigs[level].Gain;
    }
}
