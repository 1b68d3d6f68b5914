using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;


public static class TypeManager
{
    public enum ItemGroup
    {
        UnKnown = 0,//未知
        //1:经济
        //2:防护
        //3：支持
        //4：自然物    
        //5: 装饰品
        //6：攻击道具
        //7：雕像
        //8：兵力

        EconomyBuilding,
        DefensiveBuilding,
        SupportBuilding,
        NaturalProducts,
        DecorativeBuilding,
        AttackTools,
        Statue,
        Troops
    };

    //总部类型
    public const int Headquarters = 1000000;
    public const int Outpost = 1000025;// 前哨站
    public const int Residence = 1000001;   // 住房
    public const int Sawmill = 1000002;     // 木材场
    public const int Quarry = 1000003;      // 采石场
    public const int IronMine = 1000004;        // 钢铁矿山
    public const int GoldStorage = 1000005;     // 金矿仓库
    public const int WoodStorage = 1000006;     // 木材仓库
    public const int StoneStorage = 1000007;        // 石料厂
    public const int IronStorage = 1000008; // 铁矿仓库
    public const int Vault = 1000009;// 保险库
    public const int GoldResourceBoat = 7000001;// 金矿补给
    public const int WoodResourceBoat = 7000002;// 木材补给
    public const int StoneResourceBoat = 7000003;// 石料补给
    public const int IronResourceBoat = 7000004;// 铁矿补给
    public const int DailyRewardBoat = 7000005;// 每日奖励
    public const int Radar = 1000010;// 探测雷达
    public const int Sculptor = 1000011;// 雕刻家
    public const int Gunboat = 1000015;// 炮艇
    public const int LandingCraft = 1000017; // 登陆艇
    public const int Armory = 1000018;// 兵器工作台
    public const int Submarine = 1000019;//潜艇

    public const int GemWorkShop = 1300001;//宝石加工中心
    public const int GemResearch = 1300002;//宝石研究所


    //防御建筑类型
    public const int SniperTower = 1000020;//箭塔
    public const int Mortar = 1000021;            // 迫弹炮
    public const int MachineGun = 1000022;        // 机枪炮塔
    public const int RocketLauncher = 1000023;    // 火箭炮塔
    public const int Flamethrower = 1000024;      // 火焰塔
    public const int Cannon = 1000026;// 炮塔
    public const int BoomCannon = 1000028;// 加农炮
    public const int ShockLauncher = 1000049;//伏特塔
    public const int Mine = 12000000;// 地雷
    public const int BoomMine = 12000001;// 高级地雷
    public const int MMG9000 = 1000029;// MMG9000
    public const int SuperMortars = 1000030;// 超级迫弹炮
    public const int BossHeadquarters = 9999990;//关卡总部
    public const int BossSolution = 9999991;//关卡秘钥    
    public const int Box_Blood = 1000016;//拼图块   
    public const int Bunker = 1000031;//摄像大楼    
    public const int Box_3 = 1000032;//3格楼
    public const int Box_5 = 1000033;//5格楼
    public const int Box_1_Sphere_2 = 1000034;//1格楼带2格圆球
    public const int Sphere_4 = 1000035;//4格圆球
    public const int Box_3_Green = 1000036;//3格楼

    //自然物类型
    public const int NativesHut = 18000002;//原住民木屋1
    public const int NativesHut2 = 18000003;//原住民木屋2
    public const int NativesHut3 = 18000004;//原住民木屋3
    public const int Debris = 18000005;           // 建筑废墟
    public const int Campfire = 18000006;          // 烟火
    public const int Debris2 = 18000007;           // 建筑废墟
    public const int BurnedHut = 18000008;          // 被烧坏的木屋
    public const int Debris3 = 18000009;           // 建筑废墟

    public const int Shenxiang_ls = 1000014;// 神像alsun
    public const int Shenxiang_41 = 1000041;// 神像41
    public const int Shenxiang_42 = 1000042;// 神像42
    public const int Shenxiang_43 = 1000043;// 神像43
    public const int Shenxiang_44 = 1000044;// 神像44

    //自然物类型
    public const int MangroveTree = 8000000;// 红树
    public const int OldMangrove = 8000001;// 古树
    public const int MangroveThicket = 8000002;// 红树丛
    public const int MangroveGrove = 8000003;// 红树林
    public const int Stone = 8000004;// 石头
    public const int Boulder = 8000005;//巨石    
    public const int YoungMangrove = 8000006;//幼年红树林   
    public const int SturdyMangrove = 8000007;//茁壮红树林  
    public const int AncientMangrove = 8000008;//古老红树林


    //军队类型
    public const int Infantry = 2000001;//步兵
    public const int Shield = 2000002;//盾兵
    public const int Miss1 = 2000003;//炮手
    public const int Hammer = 2000004;//神锤
    public const int Sherman = 2000005;//坦克
    public const int Medic = 2000006;//医务兵

    //攻击道具
    public const int Artillery = 3000001;//加特林（可开火的加特林）
    public const int Flare = 3000002;//信号弹 
    public const int Medkit = 3000003;//医疗箱
    public const int ShockBomb = 3000004;//震荡弹（眩晕弹）
    public const int Barrage = 3000005;//无限火力
    public const int SmokeBomb = 3000006;//烟雾弹

    //4000001~4000005
    public const int RubyGem1 = 4000001;//红宝石1
    public const int RubyGem2 = 4000002;//红宝石2
    public const int RubyGem3 = 4000003;//红宝石3
    public const int RubyGem4 = 4000004;//红宝石4
    public const int RubyGem5 = 4000005;//红宝石5      
    public const int SapphireGem1 = 4000011;//蓝宝石1
    public const int SapphireGem2 = 4000012;//蓝宝石2
    public const int SapphireGem3 = 4000013;//蓝宝石3
    public const int SapphireGem4 = 4000014;//蓝宝石4
    public const int SapphireGem5 = 4000015;//蓝宝石5   
    public const int EemeraldGem1 = 4000021;//绿宝石1
    public const int EemeraldGem2 = 4000022;//绿宝石2
    public const int EemeraldGem3 = 4000023;//绿宝石3
    public const int EemeraldGem4 = 4000024;//绿宝石4
    public const int EemeraldGem5 = 4000025;//绿宝石5   
    public const int TopazGem1 = 4000031;//黄宝石1
    public const int TopazGem2 = 4000032;//黄宝石2
    public const int TopazGem3 = 4000033;//黄宝石3
    public const int TopazGem4 = 4000034;//黄宝石4
    public const int TopazGem5 = 4000035;//黄宝石5   
    public const int FraiarGem1 = 4000041;//白宝石1
    public const int FraiarGem2 = 4000042;//白宝石2
    public const int FraiarGem3 = 4000043;//白宝石3
    public const int FraiarGem4 = 4000044;//白宝石4
    public const int FraiarGem5 = 4000045;//白宝石5

    public const int ProductionGold = 5000001; //生产金币
    public const int ProductionWood = 5000002;//生产木材
    public const int ProductionStone = 5000003; //生产石料
    public const int ProductionIron = 5000004; //生产钢铁
    public const int DefenceHP = 5000005; //防御生命值
    public const int DefenceAttack = 5000006;   //防御攻击
    public const int AtkHP = 5000007;   //攻击生命值
    public const int AtkDPS = 5000008;  //攻击compare
    public const int DarkWarshipEnergy = 5000009;  //黑暗战船能量加成
    public const int DarkResourceBonus = 5000010; //黑暗ping别资源产出提高
    public static readonly List<int> HaveFenceArray = new List<int>()
    {
        Residence,
        GoldStorage,
        Sawmill,
        WoodStorage,
        Quarry,
        StoneStorage,
        IronMine,
        IronStorage,
        Vault,
        SniperTower,
        Mortar,
        MachineGun,
        RocketLauncher,
        Flamethrower,
        Cannon,
        BoomCannon,
        ShockLauncher,
        Armory,
        Radar,
        Sculptor,
        Headquarters,
        GemResearch,
        GemWorkShop
    };
    /*
    总部	1000000
    军营	1000001	 
    伐木场	1000002	 
    采石场	1000003	 
    钢铁矿山	1000004	 
    金矿仓库	1000005	 
    木材仓库	1000006	 
    石料厂	1000007	 
    铁矿仓库	1000008	 
    保险库	1000009	 
    探测雷达	1000010	 
    雕刻家	1000011	 
    登陆艇	1000017	 
    炮艇	1000015	 
    兵器工作台	1000018	 
    h潜艇	1000019	 
            
    箭塔	1000020	 
    迫弹炮	1000021	 
    机枪炮塔	1000022	 
    火箭炮塔	1000023	 
    火焰塔	1000024	 
    炮塔	1000026	 

    加农炮	1000028	 
    伏特塔	1000049	 

    地雷	12000000	 
    高级地雷	12000001	 
    MMG9000	1000029	 
    超级迫弹炮	1000030	 
    关卡总部	9999990	 
    关卡秘钥	9999991	

    拼图块	1000016	 
    摄像大楼	1000031	 
    3格楼	1000032	 
    5格楼	1000033	 
    1格楼带2格圆球	1000034	 
    4格圆球	1000035	 
    3格楼	1000036	 
    前哨站	1000025	 

    军队

    步兵	2000001	 
    盾兵	2000002	 
    炮手	2000003	 
    神锤	2000004	 
    坦克	2000005	 
    医务兵	2000006

    攻击道具

    加特林	3000001	 
    信号弹	3000002	 
    医疗箱	3000003	 
    震荡弹	3000004	 
    无限火力	3000005	 
    烟雾弹	3000006	

    原住民木屋1	18000002	 
    原住民木屋2	18000003	 
    原住民木屋3	18000004	 
    建筑废墟	18000005	 
    烟火	18000006	 
    建筑废墟	18000007	 
    被烧坏的木屋	18000008	 
    建筑废墟	18000009	 


    神像1	1000014	 
    神像41	1000041	 
    神像42	1000042	 
    神像43	1000043	 
    神像44	1000044	 

    自然产物

    幼年红树林	8000006	 
    红树	8000000	 
    古树	8000001	 
    古树丛	8000002	 
    红树林	8000003	 
    巨石	8000005	 
    石头	8000004	
    茁壮红树林	8000007	 
    古老红树林	8000008

    红宝石1	4000001	 
    红宝石2	4000002	
    红宝石3	4000003	 
    红宝石4	4000004	 
    红宝石5	4000005	 
    蓝宝石1	4000011	 
    蓝宝石2	4000012	 
    蓝宝石3	4000013	
    蓝宝石4	4000014	 
    蓝宝石5	4000015	 
    绿宝石1	4000021	 
    绿宝石2	4000022	 
    绿宝石3	4000023	
    绿宝石4	4000024	 
    绿宝石5	4000025	 
    黄宝石1	4000031	 
    黄宝石2	4000032	 
    黄宝石3	4000033	
    黄宝石4	4000034	 
    黄宝石5	4000035	 
    白宝石1	4000041	 
    白宝石2	4000042	 
    白宝石3	4000043	
    白宝石4	4000044	 
    白宝石5	4000045
     */
    public static readonly int[] EconomyBuildingsArray = new[]
    {
        Residence,// 住房
        GoldStorage,// 金矿仓库
        Sawmill,// 木材场
        WoodStorage,// 木材仓库
        Quarry,// 采石场
        StoneStorage,// 石料厂
        IronMine, // 钢铁矿山
        IronStorage,// 铁矿仓库
        Vault,// 保险库
        GoldResourceBoat,// 金矿补给
        WoodResourceBoat,// 木材补给
        StoneResourceBoat,// 石料补给
        IronResourceBoat,// 铁矿补给
        DailyRewardBoat // 每日奖励
    };

    public static readonly int[] DefensiveBuildingsArray = new[]
    {
        SniperTower, // 箭塔
        Mortar,// 迫弹炮
        MachineGun,// 机枪炮塔
        RocketLauncher,// 火箭炮塔
        Flamethrower,// 火焰塔 
        Cannon,// 炮塔
        BoomCannon,// 加农炮
        ShockLauncher,// 伏特塔
        Mine,// 地雷
        BoomMine,// 高级地雷
        MMG9000,// MMG9000
        SuperMortars// 超级迫弹炮
    };

    public static readonly int[] SupportBuildingsArray = new[]
    {
        LandingCraft,
        Gunboat,
        Submarine,
        Radar, // 探测雷达
        Armory,  // 兵器工作台
        Sculptor,// 雕刻家
        Headquarters,
        Outpost,// 前哨站
        BossHeadquarters, // 关卡总部
        GemResearch,//研究所
        GemWorkShop//宝石加工中心
    };

    private static readonly int[] StatuesArray = new[]
    {
        Shenxiang_ls,   // 神像1
        Shenxiang_41,// 神像41
        Shenxiang_42,// 神像42
        Shenxiang_43,// 神像43
        Shenxiang_44 // 神像44
    };

    private static readonly int[] NaturalProductsArray = new[]
    {
        YoungMangrove,// 幼年红树林
        MangroveTree,// 红树
        MangroveGrove,// 红树丛
        MangroveThicket,// 红树林
        OldMangrove,// 古树
        AncientMangrove,//古老红树
        SturdyMangrove,//茁壮红树
        Stone,// 石头
        Boulder//巨石
    };

    private static readonly int[] DecorationBuildingsArray = new[]
    {
        Box_1_Sphere_2,// 1格楼带2格圆球
        Box_3,// 3格楼
        Box_3_Green,// 3格楼(绿)
        Box_5,// 5格楼
        Box_Blood,// 拼图块
        Bunker,// 摄像大楼
        Sphere_4,// 4格圆球
        NativesHut,// 原住民木屋1
        NativesHut2,// 原住民木屋2
        NativesHut3,// 原住民木屋3
        BurnedHut,// 被烧坏的木屋
        Campfire,// 烟火
        Debris,// 建筑废墟
        Debris2,// 建筑废墟
        Debris3,// 建筑废墟
    };

    private static readonly int[] AttackToolsArray = new[]
    {
        Artillery,// 加特林
        Flare,// 信号弹
        Medkit,// 医疗箱
        ShockBomb,// 震荡弹
        Barrage,// 无限火力
        SmokeBomb// 烟雾弹
    };

    private static readonly int[] TroopsArray = new[]
    {
        Infantry,// 步兵
        Shield,// 盾兵
        Miss1,// 炮手
        Hammer,// 神锤
        Sherman,// 坦克
        Medic// 医务兵              
    };

    public static readonly List<int> BoatList = new List<int>()
    {
        GoldResourceBoat,// 金矿补给
        WoodResourceBoat,// 木材补给
        StoneResourceBoat,// 石料补给
        IronResourceBoat,// 铁矿补给
        DailyRewardBoat // 每日奖励
    };

    public static Dictionary<int, string> TypeToServerName = new Dictionary<int, string>
    {
        {Headquarters          ,"BaseStation"         },    //总部
        {Residence             ,"Billet"               },    // 住房
        {Sawmill               ,"Woodyard"             },    // 木材场
        {Quarry                ,"Stoneyard"            },    // 采石场
        {IronMine              ,"Steelyard"            },    // 钢铁矿山
        {GoldStorage           ,"GoldDepot"            },    // 金矿仓库
        {WoodStorage           ,"WoodDepot"            },    // 木材仓库
        {StoneStorage          ,"StoneDepot"           },   // 石料厂
        {IronStorage           ,"SteelDepot"           },    // 铁矿仓库
        {Vault                 ,"SafeVault"            },    // 保险库
        {Radar                 ,"Detector"             },    // 探测雷达

        {Gunboat                ,"BattleShip"       },    //炮艇
        {LandingCraft          ,"LandingCraft"       },    //登陆艇
        {Armory                ,"Lab"                  },    // 兵器工作台
        {SniperTower           ,"ArrowTower"           },    // 箭塔
        {Mortar                ,"Mortar"               },    // 迫弹炮
        {MachineGun            ,"MachineGun"           },    // 机枪炮塔
        {RocketLauncher        ,"Bazooka"          },    // 火箭炮塔
        {Flamethrower          ,"FlameThrower"         },    // 火焰塔
        {Cannon                ,"Cannon"               },    // 炮塔

        {BoomCannon            ,"AdvancedCannon"   },    // 加农炮
        {ShockLauncher         ,"StaticThrower"        },    // 伏特塔

        {Mine                  ,"Landmine"             },    // 地雷
        {BoomMine              ,"AdvancedLandmine"    },    // 高级地雷
        {GemResearch               ,"GemResearch"  },   //研究所
        {GemWorkShop                ,"GemWorkShop"  },   //宝石加工中心
    };

    public static Dictionary<int, string> ResearchName = new Dictionary<int, string>
    {   
        {Artillery             ,"MissileSkill"        },  // 加特林
        {Flare                 ,"SignalSkill"         },  // 信号弹
        {Medkit                ,"HealSkill"           },  // 医疗箱
        {ShockBomb             ,"ShockSkill"          },  // 震荡弹
        {Barrage               ,"MultipleMissileSkill"},  // 无限火力
        {SmokeBomb             ,"SmokeSkill"          },  // 烟雾弹

        {Infantry              ,"InfantryForce"       },  // 步兵
        {Shield                ,"ArmourForce"         },  // 盾兵
        {Miss1                 ,"CannoneerForce"      },  // 炮手
        {Hammer                ,"HammerForce"         },  // 神锤
        {Sherman               ,"TankForce"           },  // 坦克
        {Medic                 ,"MedicForce"          },  // 医务兵
        {Mine                  ,"LandmineSkill"       },  // 地雷
        {BoomMine              ,"AdvancedLandmineSkill"}  // 高级地雷
    };

    public static Dictionary<int, string> TroopName = new Dictionary<int, string>
    {      
        {Infantry              ,"InfantryForce"     },  // 步兵
        {Shield                ,"ArmourForce"       },  // 盾兵
        {Miss1                 ,"CannoneerForce"    },  // 炮手
        {Hammer                ,"HammerForce"       },  // 神锤
        {Sherman               ,"TankForce"         },  // 坦克
        {Medic                 ,"MedicForce"        }   // 医务兵                    
    };

    public static string GetName(int type)
    {
        switch (type)
        {
            case Infantry:
                return "RifleMan";// 步兵
            case Shield:
                return "Heavy";// 盾兵
            case Miss1:
                return "Zooka";// 炮手
            case Hammer:
                return "Warrior";// 神锤
            case Sherman:
                return "Tank";// 坦克
            case Medic:
                return "Medic";// 医务兵
            default:
                return "RifleMan";// 步兵
        }
    }

    public static TypeManager.ItemGroup GetGroup(int type)
    {
        if (EconomyBuildingsArray.Contains(type))
        {
            return TypeManager.ItemGroup.EconomyBuilding;
        }
        else if (DefensiveBuildingsArray.Contains(type))
        {
            return TypeManager.ItemGroup.DefensiveBuilding;
        }
        else if (SupportBuildingsArray.Contains(type))
        {
            return TypeManager.ItemGroup.SupportBuilding;
        }
        else if (StatuesArray.Contains(type))
        {
            return TypeManager.ItemGroup.Statue;
        }
        else if (NaturalProductsArray.Contains(type))
        {
            return TypeManager.ItemGroup.NaturalProducts;
        }
        else if (DecorationBuildingsArray.Contains(type))
        {
            return TypeManager.ItemGroup.DecorativeBuilding;
        }
        else if (AttackToolsArray.Contains(type))
        {
            return TypeManager.ItemGroup.AttackTools;
        }
        else if (TroopsArray.Contains(type))
        {
            return TypeManager.ItemGroup.Troops;
        }
        else
        {
            return TypeManager.ItemGroup.UnKnown;
        }
    }

    // The groups below name the type ids above by the names their callers use.
    // Troops (AttackScene)
    public static class Army
    {
        public const int RifleSoldier = Infantry;
        public const int MachinegunSoldier = Shield;
        public const int ShotgunSoldier = Miss1;
        public const int Hammerman = Hammer;
        public const int HoverBoard = Sherman;
        public const int TacticalCopter = TypeManager.Medic;
    }

    // Buildings (BuildingInfoPanel)
    public static class Buildings
    {
        public const int Commandcenter = Headquarters;
        public const int GoldFactory = Residence;
        public const int LumberMill = Sawmill;
        public const int QuarryMill = Quarry;
        public const int IronMine = TypeManager.IronMine;
        public const int StoreHouse = GoldStorage;
        public const int Warehouse = WoodStorage;
        public const int Bank = StoneStorage;
        public const int ResourcesVault = IronStorage;
        public const int ResourcePoint = Vault;
        public const int Radar = TypeManager.Radar;
        public const int EnergyStore = Gunboat;
        public const int TrainingCenter = LandingCraft;
        public const int RepairBase = Armory;
        public const int DefenseGenerator = Outpost;
        public const int SupportStation = GemResearch;
        public const int ServerFarm = GemWorkShop;
        public const int BattleCenter = Mine;
        public const int TrapCenter = BoomMine;
        public const int CapturePoint = ShockLauncher;
    }

    // Buildings (BuildingUpgradePanel)
    public static class GroupAssembly
    {
        public const int HeadQuarter = Headquarters;
        public const int GoldFactory = Residence;
        public const int LumberMill = Sawmill;
        public const int QuarryMine = Quarry;
        public const int IronMine = TypeManager.IronMine;
        public const int WarChest = Vault;
        public const int Radar = TypeManager.Radar;
        public const int ResourceBase = Sculptor;
        public const int EnergyCenter = Gunboat;
        public const int StarPort = LandingCraft;
        public const int RpBase = Armory;
        public const int GoldMine = Outpost;
        public const int ElectricTower = ShockLauncher;
    }

    // Defensive buildings (AttackScene)
    public static class FacilityType
    {
        public const int Headquarters = TypeManager.Headquarters;
        public const int Sniper = SniperTower;
        public const int Mortar = TypeManager.Mortar;
        public const int Bunker = MachineGun;
        public const int RocketLauncher = TypeManager.RocketLauncher;
        public const int Flamer = Flamethrower;
        public const int DirectFire = Cannon;
        public const int AIT_Cannon2 = BoomCannon;
        public const int AIT_MachineGun2 = MMG9000;
        public const int AIT_Mortar2 = SuperMortars;
        public const int DefenseMissile = ShockLauncher;
    }

    // Idol technologies (UserAllInfo.GetIdolTechnologyGain)
    public static class Technologies
    {
        public const int PrimaryResourcesCapacityMask = ProductionGold;
        public const int TradResourcesCapacityMask = ProductionWood;
        public const int AdvanceResourcesCapacityMask = ProductionStone;
        public const int RareResourcesCapacityMask = ProductionIron;
        public const int BuildingHealth = DefenceHP;
        public const int TankDamage = DefenceAttack;
        public const int EnergyCapacity = DarkWarshipEnergy;
    }

    // Attack tools
    public static class AttackToolType
    {
        public const int GrenadeLauncher = Artillery;
        public const int Flare = TypeManager.Flare;
        public const int Medkit = TypeManager.Medkit;
        public const int ShockBomb = TypeManager.ShockBomb;
        public const int Mortar = Barrage;
        public const int SmokeScreen = SmokeBomb;
    }

    // Troops (BuildingInfoPanel)
    public static class TroopTypes
    {
        public const int Militiaman = Infantry;
        public const int Archer = Shield;
        public const int Lacrrosseman = Miss1;
        public const int Artillery = Hammer;
        public const int Chief = Sherman;
        public const int Ranger = TypeManager.Medic;
    }

    // Troops (ArmoryDetailsCanvasContoller)
    public static class TroopsType
    {
        public const int Shocker = Hammer;
        public const int Medic = TypeManager.Medic;
    }

    // Mines
    public static class DefensiveBuildingType
    {
        public const int Mines = Mine;
        public const int SmartMines = BoomMine;
    }

    // Gunboat and landing craft
    public static class ItemPlayer
    {
        public const int WarShip = Gunboat;
        public const int LandingCraft = TypeManager.LandingCraft;
    }

    public static class MineType
    {
        public const int headquarters = Headquarters;
    }
}
