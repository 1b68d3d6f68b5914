/*
 * Wraps a player's static and dynamic data and offers lookups across the static part.
 * GetAllObjects lazily walks each list of built objects, then each single force or skill that is
 * set. GetObject searches that sequence by id, and GetAchievement reads or creates entries in the
 * achievements dictionary. All three read Static, so it must be assigned before any call.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelveNo.DDay.DataModels
{
	public class Player
	{
		public PlayerDynamicInfo Dynamic;
		public PlayerStaticInfo Static;

		public Player ()
		{
		}

		/// <summary>
		/// Lazy iterator: nothing is read until enumeration, and each walk reads the current lists
		/// again. Lists are walked in a fixed order and are not null-checked, so any null list
		/// throws once reached. Detectors, NaturalResources and the gem lists are not included.
		/// </summary>
		public IEnumerable<DDayObject> GetAllObjects ()
		{
			foreach (var obj in this.Static.BaseStations) {
				yield return obj;
			}

			foreach (var obj in this.Static.BattleShips) {
				yield return obj;
			}

			foreach (var obj in this.Static.Labs) {
				yield return obj;
			}

			foreach (var obj in this.Static.SafeValuts) {
				yield return obj;
			}

			
			foreach (var obj in this.Static.AdvancedCannons) {
				yield return obj;
			}

			foreach (var obj in this.Static.AdvancedLandmines) {
				yield return obj;
			}

			foreach (var obj in this.Static.ArrowTowers) {
				yield return obj;
			}

			foreach (var obj in this.Static.Bazookas) {
				yield return obj;
			}

			foreach (var obj in this.Static.Billets) {
				yield return obj;
			}

			foreach (var obj in this.Static.Cannons) {
				yield return obj;
			}

			foreach (var obj in this.Static.FlameThrowers) {
				yield return obj;
			}

			foreach (var obj in this.Static.GoldDepots) {
				yield return obj;
			}

			foreach (var obj in this.Static.LandingCrafts) {
				yield return obj;
			}

			foreach (var obj in this.Static.Landmines) {
				yield return obj;
			}

			foreach (var obj in this.Static.MachineGuns) {
				yield return obj;
			}

			foreach (var obj in this.Static.Mortars) {
				yield return obj;
			}

			foreach (var obj in this.Static.StaticThrowers) {
				yield return obj;
			}

			foreach (var obj in this.Static.SteelDepots) {
				yield return obj;
			}

			foreach (var obj in this.Static.StoneDepots) {
				yield return obj;
			}

			foreach (var obj in this.Static.WoodDepots) {
				yield return obj;
			}

			foreach (var obj in this.Static.Stoneyards) {
				yield return obj;
			}

			foreach (var obj in this.Static.Woodyards) {
				yield return obj;
			}

			foreach (var obj in this.Static.Steelyards) {
				yield return obj;
			}

			// Forces and skills are single fields, yielded only when set, after every list.
			if (this.Static.InfantryForce != null) {
				yield return this.Static.InfantryForce;
			}

			if (this.Static.ArmourForce != null) {
				yield return this.Static.ArmourForce;
			}

			if (this.Static.CannoneerForce != null) {
				yield return this.Static.CannoneerForce;
			}

			if (this.Static.HammerForce != null) {
				yield return this.Static.HammerForce;
			}

			if (this.Static.TankForce != null) {
				yield return this.Static.TankForce;
			}

			if (this.Static.MedicForce != null) {
				yield return this.Static.MedicForce;
			}

			if (this.Static.MissileSkill != null) {
				yield return this.Static.MissileSkill;
			}

			if (this.Static.SignalSkill != null) {
				yield return this.Static.SignalSkill;
			}

			if (this.Static.HealSkill != null) {
				yield return this.Static.HealSkill;
			}

			if (this.Static.ShockSkill != null) {
				yield return this.Static.ShockSkill;
			}

			if (this.Static.MultipleMissileSkill != null) {
				yield return this.Static.MultipleMissileSkill;
			}

			if (this.Static.SmokeSkill != null) {
				yield return this.Static.SmokeSkill;
			}

			if (this.Static.LandmineSkill != null) {
				yield return this.Static.LandmineSkill;
			}

			if (this.Static.AdvancedLandmineSkill != null) {
				yield return this.Static.AdvancedLandmineSkill;
			}
		}

		/// <summary>
		/// Scans the whole sequence on each call. Returns null when no object matches and throws
		/// InvalidOperationException when two share the id.
		/// </summary>
		public DDayObject GetObject (string id)
		{
			return GetAllObjects().SingleOrDefault(x => x.Id == id);
		}

		/// <summary>
		/// Get-or-create: a missing key gets a new Achievement stored under it, so later calls for
		/// the same key return that same instance.
		/// </summary>
		public Achievement GetAchievement (int key)
		{
			Achievement a = null;
			if (!this.Static.Achievements.TryGetValue (key, out a)) {
				a = new Achievement ();
				this.Static.Achievements [key] = a;
			}
			return a;
		}
	}
}
