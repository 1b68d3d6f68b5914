/*
 * Builds the ten-value loot array for an attack on the currently selected base. Indexes 0 to 3
 * hold gold, wood, stone and iron, 4 and 5 hold small codes, and 9 holds a 0 or 1 roll. The owner
 * type, forced to OtherPlayer during a Revenge landing, selects the formula. NormalAI uses a
 * scaled NPC loot table or a resource island yield, and OtherPlayer uses a resource island yield
 * or the shown user's unprotected stock plus uncollected production. BossAI uses a fixed table,
 * and DrAI uses the first doctor config. All inputs are read from NetworkDataAcquisition and
 * GlobalContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LootGen
{
	public static int[] LootResource(int facilityCount)
	{
		int[] npcLoot = null;
		// npcLoot is filled only outside Revenge and when the base is not another player's, which
		// covers every branch that reads it. Entries 1 to 4 are the gold, wood, stone and iron
		// bases, and entry 0 is not read. With no selected NPC, the default table gives 200, 150,
		// 100 and 50.
		if (Islands.CurrentLanding != LandingType.Revenge && GlobalContext.Current.CurrentSelectedBaseUser.OwnerType != OwnerType.OtherPlayer)
		{
			if (GlobalContext.Current.CurrentSelectedNPC == null)
			{
				npcLoot = new int[]
				{
					0,
					200,
					150,
					100,
					50
				};
			}
			else
			{
				npcLoot = GlobalContext.Current.CurrentSelectedNPC.Loot;
			}
		}
		int[] result = new int[10];
		UserAllInfo showUserJson = NetworkDataAcquisition.ShowUserJson;
		float lootRate = 1f;
		float totalMultiplier = 0f;
		Dictionary<FragmentSize, int> fragmentCounts = new Dictionary<FragmentSize, int>
		{
			{
				FragmentSize.Fragment,
				0
			},
			{
				FragmentSize.Shard,
				0
			},
			{
				FragmentSize.Crystal,
				0
			}
		};
		int resourceKinds = 0;
		// Level of the logged-on user's facility of type 1000000; First throws if the user has
		// none. Below 6 gives two resource kinds, 6 to 8 gives three, and 9 or more gives four.
		int level = (from json in NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys
		where json.Type == 1000000
		select json).First<FacilityJson>().Level;
		if (level < 6)
		{
			resourceKinds = 2;
		}
		else if (level < 9)
		{
			resourceKinds = 3;
		}
		else
		{
			resourceKinds = 4;
		}
		float crystalBonus = 1f;
		IEnumerable<Statue> crystalStatues = from statue in NetworkDataAcquisition.LogonUserJson.UserFaneConfig.Statues
		where statue.Type == StatueType.DarkCrystalProbability
		select statue;
		if (crystalStatues != null)
		{
			crystalBonus = 1f + crystalStatues.Sum((Statue statue) => statue.Value);
		}
		float fragmentChance = 2f * crystalBonus;
		float bonusFragmentChance = 25f * crystalBonus;
		OwnerType ownerType = OwnerType.NormalAI;
		if (Islands.CurrentLanding == LandingType.Revenge)
		{
			ownerType = OwnerType.OtherPlayer;
		}
		else
		{
			ownerType = GlobalContext.Current.CurrentSelectedBaseUser.OwnerType;
		}
		switch (ownerType)
		{
		case OwnerType.NormalAI:
			if (!GlobalContext.IslandIsResource(GlobalContext.Current.CurrentSelectedBaseUser.BaseType))
			{
				switch (resourceKinds)
				{
				case 2:
				{
					// The total multiplier is split into random shares, each at least 1, drawn in
					// order so that every remaining share still gets at least 1. With total 2.6
					// and goldShare 1.2, woodShare is 1.4, so the default table yields 240 gold
					// and 210 wood, while stone and iron stay unscaled.
					totalMultiplier = UnityEngine.Random.Range(2.5f, 2.8f);
					float goldShare = UnityEngine.Random.Range(1f, totalMultiplier - 1f);
					float woodShare = totalMultiplier - goldShare;
					result[0] = (int)(npcLoot[1] * goldShare);
					result[1] = (int)(npcLoot[2] * woodShare);
					result[2] = npcLoot[3];
					result[3] = npcLoot[4];
					break;
				}
				case 3:
				{
					// goldShare is capped at total - 2 and woodShare at total - 1 - goldShare,
					// which leaves stone at least 1: with total 4.0, goldShare 1.5 and woodShare
					// 1.2, stoneShare is 1.3.
					totalMultiplier = UnityEngine.Random.Range(3.8f, 4.2f);
					float goldShare = UnityEngine.Random.Range(1f, totalMultiplier - 2f);
					float woodShare = UnityEngine.Random.Range(1f, totalMultiplier - 1f - goldShare);
					float stoneShare = totalMultiplier - goldShare - woodShare;
					result[0] = (int)(npcLoot[1] * goldShare);
					result[1] = (int)(npcLoot[2] * woodShare);
					result[2] = (int)(npcLoot[3] * stoneShare);
					result[3] = npcLoot[4];
					break;
				}
				case 4:
				{
					// Same scheme over four shares; only this case scales iron as well.
					totalMultiplier = UnityEngine.Random.Range(5.1f, 5.5f);
					float goldShare = UnityEngine.Random.Range(1f, totalMultiplier - 3f);
					float woodShare = UnityEngine.Random.Range(1f, totalMultiplier - 2f - goldShare);
					float stoneShare = UnityEngine.Random.Range(1f, totalMultiplier - 1f - goldShare - woodShare);
					float ironShare = totalMultiplier - goldShare - woodShare - stoneShare;
					result[0] = (int)(npcLoot[1] * goldShare);
					result[1] = (int)(npcLoot[2] * woodShare);
					result[2] = (int)(npcLoot[3] * stoneShare);
					result[3] = (int)(npcLoot[4] * ironShare);
					break;
				}
				}
				// A NormalAI base that is not a resource island always sets index 4 to 1.
				result[4] = 1;
				// Random.Range with ints excludes 100, so 0 to 32 gives 0, 33 to 65 gives 1 and 66
				// to 99 gives 2, roughly a third each.
				int roll = UnityEngine.Random.Range(0, 100);
				if (roll < 33)
				{
					result[5] = 0;
				}
				else if (roll < 66)
				{
					result[5] = 1;
				}
				else
				{
					result[5] = 2;
				}
				if (level >= 5)
				{
					for (int i = 0; i < facilityCount - 2; i++)
					{
						if (UnityEngine.Random.Range(0, 100) < fragmentChance)
						{
							int fragmentRoll = UnityEngine.Random.Range(0, 100);
							if (fragmentRoll < 85)
							{
								fragmentCounts[FragmentSize.Fragment]++;
							}
							else if (fragmentRoll < 97)
							{
								fragmentCounts[FragmentSize.Shard]++;
							}
							else
							{
								fragmentCounts[FragmentSize.Crystal]++;
							}
						}
					}
					if (UnityEngine.Random.Range(0, 100) < bonusFragmentChance)
					{
						int fragmentRoll = UnityEngine.Random.Range(0, 100);
						if (fragmentRoll < 85)
						{
							fragmentCounts[FragmentSize.Fragment]++;
						}
						else if (fragmentRoll < 97)
						{
							fragmentCounts[FragmentSize.Shard]++;
						}
						else
						{
							fragmentCounts[FragmentSize.Crystal]++;
						}
					}
					result[6] = fragmentCounts[FragmentSize.Fragment];
					result[7] = fragmentCounts[FragmentSize.Shard];
					result[8] = fragmentCounts[FragmentSize.Crystal];
				}
				// Only for a logged-on user at level 6 or more: 1 when the roll is 0 to 4, a 5 in
				// 100 chance, otherwise 0.
				if (NetworkDataAcquisition.LogonUserJson.UserBase.Level >= 6)
				{
					result[9] = ((UnityEngine.Random.Range(0, 100) >= 5) ? 0 : 1);
				}
			}
			else
			{
				// An int roll of 300 to 719 is scaled by ResourcePerHour / 60, so 600 at 120 per
				// hour gives 1200. Only the island's own resource gets this amount, and a gold
				// island also adds the AttackCost for the user's level, read from ExpLevels at
				// Level - 1.
				int resourceAmount = UnityEngine.Random.Range(300, 720);
				resourceAmount = (int)(resourceAmount * GlobalContext.Current.CurrentSelectedBaseUser.ResourcePerHour / 60f);
				result[0] = 0;
				result[1] = 0;
				result[2] = 0;
				result[3] = 0;
				switch (GlobalContext.Current.CurrentSelectedBaseUser.BaseType)
				{
				case BaseType.Gold:
					result[0] = resourceAmount + NetworkDataAcquisition.VariableConfigs.ExpLevels[NetworkDataAcquisition.LogonUserJson.UserBase.Level - 1].AttackCost;
					break;
				case BaseType.Wood:
					result[1] = resourceAmount;
					break;
				case BaseType.Stone:
					result[2] = resourceAmount;
					break;
				case BaseType.Iron:
					result[3] = resourceAmount;
					break;
				}
				// Index 4 is 1 only when the base cannot be attacked.
				if (!GlobalContext.Current.CurrentSelectedBaseUser.CanAttack)
				{
					result[4] = 1;
				}
				else
				{
					result[4] = 0;
				}
				result[6] = 0;
				result[7] = 0;
				result[8] = 0;
				result[9] = 0;
			}
			break;
		case OwnerType.OtherPlayer:
			// Another player's resource island, outside Revenge, uses the same yield as a NormalAI
			// one but always sets index 4 to 0.
			if (Islands.CurrentLanding != LandingType.Revenge && GlobalContext.Current.CurrentSelectedBaseUser != null && GlobalContext.IslandIsResource(GlobalContext.Current.CurrentSelectedBaseUser.BaseType))
			{
				int resourceAmount = UnityEngine.Random.Range(300, 720);
				resourceAmount = (int)(resourceAmount * GlobalContext.Current.CurrentSelectedBaseUser.ResourcePerHour / 60f);
				result[0] = 0;
				result[1] = 0;
				result[2] = 0;
				result[3] = 0;
				switch (GlobalContext.Current.CurrentSelectedBaseUser.BaseType)
				{
				case BaseType.Gold:
					result[0] = resourceAmount + NetworkDataAcquisition.VariableConfigs.ExpLevels[NetworkDataAcquisition.LogonUserJson.UserBase.Level - 1].AttackCost;
					break;
				case BaseType.Wood:
					result[1] = resourceAmount;
					break;
				case BaseType.Stone:
					result[2] = resourceAmount;
					break;
				case BaseType.Iron:
					result[3] = resourceAmount;
					break;
				}
				result[4] = 0;
				result[6] = 0;
				result[7] = 0;
				result[8] = 0;
				result[9] = 0;
			}
			else
			{
				int protectedGold = 0;
				int protectedWood = 0;
				int protectedStone = 0;
				int protectedIron = 0;
				// The shown user's facility of type 1000009, if present, lowers the rate by its
				// Protected share and shields fixed amounts of each resource; without one,
				// lootRate stays 1 and nothing is shielded.
				FacilityJson vault = showUserJson.Buildings.Facilitys.FirstOrDefault((FacilityJson json) => json.Type == 1000009);
				if (vault != null)
				{
					lootRate = 1f - NetworkDataAcquisition.BuildingsConfigs[1000009].Levels[vault.Level - 1].Protected;
					protectedGold = NetworkDataAcquisition.BuildingsConfigs[1000009].Levels[vault.Level - 1].GoldCapacity;
					protectedWood = NetworkDataAcquisition.BuildingsConfigs[1000009].Levels[vault.Level - 1].WoodCapacity;
					protectedStone = NetworkDataAcquisition.BuildingsConfigs[1000009].Levels[vault.Level - 1].StoneCapacity;
					protectedIron = NetworkDataAcquisition.BuildingsConfigs[1000009].Levels[vault.Level - 1].IronCapacity;
				}
				int pendingGold = 0;
				int pendingWood = 0;
				int pendingStone = 0;
				int pendingIron = 0;
				int utcTimestamp = GlobalContext.ServerTime.UtcTimestamp;
				// Uncollected output per economy building is the seconds since LastCollectTime
				// over 3600, times the hourly rate, clamped between 0 and the building's capacity.
				// For example, 7200 seconds at 500 per hour gives 1000, cut to 800 when the
				// capacity is 800.
				foreach (FacilityJson facility in showUserJson.Buildings.Facilitys)
				{
					switch (facility.Type)
					{
					case 1000001:
						pendingGold += Mathf.Clamp((int)((utcTimestamp - facility.LastCollectTime) / 3600f * NetworkDataAcquisition.EconomyBuildingsConfigs[facility.Type].Levels[facility.Level - 1].GoldPerHour), 0, NetworkDataAcquisition.EconomyBuildingsConfigs[facility.Type].Levels[facility.Level - 1].GoldCapacity);
						break;
					case 1000002:
						pendingWood += Mathf.Clamp((int)((utcTimestamp - facility.LastCollectTime) / 3600f * NetworkDataAcquisition.EconomyBuildingsConfigs[facility.Type].Levels[facility.Level - 1].WoodPerHour), 0, NetworkDataAcquisition.EconomyBuildingsConfigs[facility.Type].Levels[facility.Level - 1].WoodCapacity);
						break;
					case 1000003:
						pendingStone += Mathf.Clamp((int)((utcTimestamp - facility.LastCollectTime) / 3600f * NetworkDataAcquisition.EconomyBuildingsConfigs[facility.Type].Levels[facility.Level - 1].StonePerHour), 0, NetworkDataAcquisition.EconomyBuildingsConfigs[facility.Type].Levels[facility.Level - 1].StoneCapacity);
						break;
					case 1000004:
						pendingIron += Mathf.Clamp((int)((utcTimestamp - facility.LastCollectTime) / 3600f * NetworkDataAcquisition.EconomyBuildingsConfigs[facility.Type].Levels[facility.Level - 1].IronPerHour), 0, NetworkDataAcquisition.EconomyBuildingsConfigs[facility.Type].Levels[facility.Level - 1].IronCapacity);
						break;
					}
				}
				// Stock above the shielded amount, never below 0, plus pending output, times
				// lootRate and truncated: gold 5000 with 2000 shielded, 800 pending and a rate of
				// 0.8 gives 3040.
				result[0] = (int)(((float)Mathf.Clamp(showUserJson.UserBase.Gold - protectedGold, 0, int.MaxValue) + (float)pendingGold) * lootRate);
				result[1] = (int)(((float)Mathf.Clamp(showUserJson.UserBase.Wood - protectedWood, 0, int.MaxValue) + (float)pendingWood) * lootRate);
				result[2] = (int)(((float)Mathf.Clamp(showUserJson.UserBase.Stone - protectedStone, 0, int.MaxValue) + (float)pendingStone) * lootRate);
				result[3] = (int)(((float)Mathf.Clamp(showUserJson.UserBase.Iron - protectedIron, 0, int.MaxValue) + (float)pendingIron) * lootRate);
				// A resource at or below 100 per shown-user level gets a bonus of that level times
				// 80 to 100, since Random.value spans 0 to 1 inclusive; at level 10, a value of
				// 1000 or less gains 800 to 1000.
				for (int j = 0; j < 4; j++)
				{
					if (result[j] <= showUserJson.UserBase.Level * 100)
					{
						result[j] += showUserJson.UserBase.Level * (80 + (int)(20f * UnityEngine.Random.value));
					}
				}
				if (Islands.CurrentLanding == LandingType.Revenge)
				{
					result[4] = 0;
				}
				else
				{
					try
					{
						// Index 4 comes from the logged-on user's medals minus the shown user's:
						// under 100 gives 2, 100 to 199 gives 1, and 200 or more gives 0; any
						// exception here also gives 0.
						int medalDifference = NetworkDataAcquisition.LogonUserJson.UserBase.Medal - NetworkDataAcquisition.ShowUserJson.UserBase.Medal;
						if (medalDifference < 100)
						{
							result[4] = 2;
						}
						else if (medalDifference < 200)
						{
							result[4] = 1;
						}
						else
						{
							result[4] = 0;
						}
					}
					catch
					{
						result[4] = 0;
					}
				}
				int roll = UnityEngine.Random.Range(0, 100);
				if (roll < 33)
				{
					result[5] = 0;
				}
				else if (roll < 66)
				{
					result[5] = 1;
				}
				else
				{
					result[5] = 2;
				}
				if (level >= 5)
				{
					for (int k = 0; k < facilityCount - 2; k++)
					{
						if (UnityEngine.Random.Range(0, 100) < fragmentChance)
						{
							int fragmentRoll = UnityEngine.Random.Range(0, 100);
							if (fragmentRoll < 85)
							{
								fragmentCounts[FragmentSize.Fragment]++;
							}
							else if (fragmentRoll < 97)
							{
								fragmentCounts[FragmentSize.Shard]++;
							}
							else
							{
								fragmentCounts[FragmentSize.Crystal]++;
							}
						}
					}
					if (UnityEngine.Random.Range(0, 100) < bonusFragmentChance)
					{
						int fragmentRoll = UnityEngine.Random.Range(0, 100);
						if (fragmentRoll < 85)
						{
							fragmentCounts[FragmentSize.Fragment]++;
						}
						else if (fragmentRoll < 97)
						{
							fragmentCounts[FragmentSize.Shard]++;
						}
						else
						{
							fragmentCounts[FragmentSize.Crystal]++;
						}
					}
					result[6] = fragmentCounts[FragmentSize.Fragment];
					result[7] = fragmentCounts[FragmentSize.Shard];
					result[8] = fragmentCounts[FragmentSize.Crystal];
				}
				result[9] = 0;
			}
			break;
		case OwnerType.BossAI:
		{
			// This case is reached only outside Revenge, so npcLoot is set: the fixed table plus
			// the level's AttackCost on gold, with index 4 set to 5.
			int attackCost = NetworkDataAcquisition.VariableConfigs.ExpLevels[NetworkDataAcquisition.LogonUserJson.UserBase.Level - 1].AttackCost;
			result[0] = npcLoot[1] + attackCost;
			result[1] = npcLoot[2];
			result[2] = npcLoot[3];
			result[3] = npcLoot[4];
			result[4] = 5;
			result[9] = 0;
			break;
		}
		case OwnerType.DrAI:
		{
			// Rewards come from the first doctor config; if that entry is null, all four resources
			// are 0.
			DoctorConfig doctorConfig = NetworkDataAcquisition.DoctorConfigs[0];
			if (doctorConfig != null)
			{
				result[0] = doctorConfig.RewardGold;
				result[1] = doctorConfig.RewardWood;
				result[2] = doctorConfig.RewardStone;
				result[3] = doctorConfig.RewardIron;
			}
			else
			{
				result[0] = 0;
				result[1] = 0;
				result[2] = 0;
				result[3] = 0;
			}
			result[4] = 0;
			result[9] = 0;
			break;
		}
		}
		result[6] = 0;
		result[7] = 0;
		result[8] = 0;
		return result;
	}
}
