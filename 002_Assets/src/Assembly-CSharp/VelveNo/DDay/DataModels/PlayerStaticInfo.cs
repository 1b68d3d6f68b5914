/*
 * Plain data holder for a player's lasting state: profile numbers, resources, one list per kind of
 * built object, single force and skill entries, achievements, islands and purchase records. Player
 * reads these fields directly, and only Resource starts non-null.
 */
using System;
using System.Collections.Generic;

namespace VelveNo.DDay.DataModels
{
	public class PlayerStaticInfo
	{
		public int Id;
		public string DataId;
		public string NickName;
		public int Level;
		public int Exp;
		public int ThreadCount;
		public int Medal;
        public int GemstoneOpenCount;//宝石   开放个数
        public List<GemProductLine>ProductGemstoneLine;//宝石生产线
        public Dictionary<int, int> GemstoneInfos;//宝石类型
        public Dictionary<int, int> IdolTechnologyInfos;//偶像技术类型
        public Boolean RateUs;
		/// <summary>
		/// Starts as a fresh zero amount per instance, since Zero builds a new object on each read.
		/// </summary>
		public ResourceExpress Resource = ResourceExpress.Zero;
		public LeaderInfo LeaderInfo;

        public  List<GemResearch> GemResearches;//宝石研究室
        public List<GemWorkShop> GemWorkShops;//宝石车间

        /// <summary>
        /// Player.GetAllObjects walks these lists without null checks, so each must be assigned
        /// before it runs.
        /// </summary>
        public List<BaseStation> BaseStations;
		public List<ArrowTower> ArrowTowers;
		public List<Billet> Billets;
		public List<Landmine> Landmines;
		public List<AdvancedLandmine> AdvancedLandmines;
		public List<Cannon> Cannons;
		public List<AdvancedCannon> AdvancedCannons;
		public List<GoldDepot> GoldDepots;
		public List<WoodDepot> WoodDepots;
		public List<StoneDepot> StoneDepots;
		public List<SteelDepot> SteelDepots;
		public List<Woodyard> Woodyards;
		public List<Stoneyard> Stoneyards;
		public List<Steelyard> Steelyards;
		public List<Bazooka> Bazookas;
		public List<Mortar> Mortars;
		public List<FlameThrower> FlameThrowers;
		public List<MachineGun> MachineGuns;
		public List<StaticThrower> StaticThrowers;
		public List<LandingCraft> LandingCrafts;
		public List<SafeVault> SafeValuts;
		public List<BattleShip> BattleShips;
		public List<Lab> Labs;

		/// <summary>
		/// Detectors and NaturalResources are left out of Player.GetAllObjects, so GetObject cannot
		/// find them by id.
		/// </summary>
		public List<Detector> Detectors;

		public InfantryForce InfantryForce;
		public ArmourForce ArmourForce;
		public CannoneerForce CannoneerForce;
		public HammerForce HammerForce;
		public TankForce TankForce;
		public MedicForce MedicForce;

		public MissileSkill MissileSkill;
		public SignalSkill SignalSkill;
		public HealSkill HealSkill;
		public ShockSkill ShockSkill;
		public MultipleMissileSkill MultipleMissileSkill;
		public SmokeSkill SmokeSkill;
		public LandmineSkill LandmineSkill;
		public AdvancedLandmineSkill AdvancedLandmineSkill;
		public List<NaturalResource> NaturalResources;

		/// <summary>
		/// Player.GetAchievement adds missing keys here, so this must be non-null before that call.
		/// </summary>
		public Dictionary<int, Achievement> Achievements;
		public Dictionary<string, Island> Islands;
		public List<BuyGoodsRecord> BuyGoodsRecords;
	}
}
