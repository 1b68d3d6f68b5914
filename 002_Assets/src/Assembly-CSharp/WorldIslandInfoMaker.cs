/*
 * Randomizes the shared MapIslandsConfig. Start resets every island to a free island owned by
 * NormalAI, with a random attack flag, level limit and hourly resource. OnButtonClick then turns
 * free islands into resource bases and special islands. Each placement filters the current free
 * islands, picks one at random, finds it again in the full list and writes BaseType and
 * BaseDetail, so placements made earlier in the same click shrink the pool for later ones. Save
 * turns the whole config into JSON and only logs it.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class WorldIslandInfoMaker : MonoBehaviour {
    public InputField FileText;

    private int randomindex;

    private void Start() {
        foreach (var item in NetworkDataAcquisition.MapIslandsConfig.MapIslands) {
            item.BaseOnIsland.BaseType = BaseType.FreeIsland;
            // Random.Range with int arguments leaves out the maximum, so this draws 1 to 4 and
            // about half the islands become attackable.
            item.CanAttack = UnityEngine.Random.Range(1, 5) <= 2;
            // The level limit is drawn from 1 to 49, and the resource line below from 100 to 1499
            // per hour; both upper bounds are left out.
            item.LimitLevel = UnityEngine.Random.Range(1, 50);
            item.BaseOnIsland.BaseDetail = string.Empty;
            item.BaseOnIsland.OwnerType = OwnerType.NormalAI;
            item.BaseOnIsland.ResourcePerHour = UnityEngine.Random.Range(100, 1500);
        }
    }

    /// <summary>
    /// Asks for 12 islands each of gold, wood, stone and iron, then 5 special ones. A resource
    /// request that finds no free island just returns, so fewer islands may be placed.
    /// </summary>
    public void OnButtonClick() {
        for (int i = 0; i < 12; i++) {
            GetGoldIsland();
        }

        for (int i = 0; i < 12; i++) {
            GetWoodIsland();
        }

        for (int i = 0; i < 12; i++) {
            GetStoneIsland();
        }

        for (int i = 0; i < 12; i++) {
            GetIronIsland();
        }

        for (int i = 0; i < 5; i++) {
            GetRandomIsland();
        }
    }

    private void GetRandomIsland() {
        // Unlike the resource picks, this filter also rejects the free skin and any island that
        // already has a BaseDetail, and it leaves BaseType as FreeIsland.
        var canPlaceIslands = NetworkDataAcquisition.MapIslandsConfig.MapIslands.Where(c => c.BaseOnIsland.BaseType == BaseType.FreeIsland && c.IslandSkin.ToLower() != "free" && c.IslandSkin.ToLower() != "playerbase" && c.IslandSkin.ToLower() != "enemybase" && c.BaseOnIsland.BaseDetail == string.Empty).ToList();
        randomindex = UnityEngine.Random.Range(0, canPlaceIslands.Count);
        // IndexOf turns the pick from the filtered copy back into a position in the full
        // MapIslands list.
        randomindex = NetworkDataAcquisition.MapIslandsConfig.MapIslands.IndexOf(canPlaceIslands[randomindex]);
        // Example: a skin named Rock with a roll of 7 gives the BaseDetail rock_7. Setting
        // LimitLevel to 0 then replaces the level that Start gave.
        NetworkDataAcquisition.MapIslandsConfig.MapIslands[randomindex].BaseOnIsland.BaseDetail = NetworkDataAcquisition.MapIslandsConfig.MapIslands[randomindex].IslandSkin.ToLower() + "_" + UnityEngine.Random.Range(1, 50);
        NetworkDataAcquisition.MapIslandsConfig.MapIslands[randomindex].LimitLevel = 0;
    }

    private void GetGoldIsland() {
        // Changing BaseType below removes the island from this filter, so no island is picked
        // twice across the resource loops.
        var canPlaceIslands = NetworkDataAcquisition.MapIslandsConfig.MapIslands.Where(c => c.BaseOnIsland.BaseType == BaseType.FreeIsland && c.IslandSkin.ToLower() != "playerbase" && c.IslandSkin.ToLower() != "enemybase").ToList();
        if (canPlaceIslands.Count == 0) {
            return;
        }
        randomindex = UnityEngine.Random.Range(0, canPlaceIslands.Count);
        randomindex = NetworkDataAcquisition.MapIslandsConfig.MapIslands.IndexOf(canPlaceIslands[randomindex]);
        NetworkDataAcquisition.MapIslandsConfig.MapIslands[randomindex].BaseOnIsland.BaseType = BaseType.Gold;
        // The number after the underscore is drawn from 1 to 49.
        NetworkDataAcquisition.MapIslandsConfig.MapIslands[randomindex].BaseOnIsland.BaseDetail = NetworkDataAcquisition.MapIslandsConfig.MapIslands[randomindex].IslandSkin.ToLower() + "_" + UnityEngine.Random.Range(1, 50);
    }

    private void GetWoodIsland() {
        var canPlaceIslands = NetworkDataAcquisition.MapIslandsConfig.MapIslands.Where(c => c.BaseOnIsland.BaseType == BaseType.FreeIsland && c.IslandSkin.ToLower() != "playerbase" && c.IslandSkin.ToLower() != "enemybase").ToList();
        if (canPlaceIslands.Count == 0) {
            return;
        }
        randomindex = UnityEngine.Random.Range(0, canPlaceIslands.Count);
        randomindex = NetworkDataAcquisition.MapIslandsConfig.MapIslands.IndexOf(canPlaceIslands[randomindex]);
        NetworkDataAcquisition.MapIslandsConfig.MapIslands[randomindex].BaseOnIsland.BaseType = BaseType.Wood;
        NetworkDataAcquisition.MapIslandsConfig.MapIslands[randomindex].BaseOnIsland.BaseDetail = NetworkDataAcquisition.MapIslandsConfig.MapIslands[randomindex].IslandSkin.ToLower() + "_" + UnityEngine.Random.Range(1, 50);
    }

    private void GetStoneIsland() {
        var canPlaceIslands = NetworkDataAcquisition.MapIslandsConfig.MapIslands.Where(c => c.BaseOnIsland.BaseType == BaseType.FreeIsland && c.IslandSkin.ToLower() != "playerbase" && c.IslandSkin.ToLower() != "enemybase").ToList();
        if (canPlaceIslands.Count == 0) {
            return;
        }
        randomindex = UnityEngine.Random.Range(0, canPlaceIslands.Count);
        randomindex = NetworkDataAcquisition.MapIslandsConfig.MapIslands.IndexOf(canPlaceIslands[randomindex]);
        NetworkDataAcquisition.MapIslandsConfig.MapIslands[randomindex].BaseOnIsland.BaseType = BaseType.Stone;
        NetworkDataAcquisition.MapIslandsConfig.MapIslands[randomindex].BaseOnIsland.BaseDetail = NetworkDataAcquisition.MapIslandsConfig.MapIslands[randomindex].IslandSkin.ToLower() + "_" + UnityEngine.Random.Range(1, 50);
    }

    private void GetIronIsland() {
        var canPlaceIslands = NetworkDataAcquisition.MapIslandsConfig.MapIslands.Where(c => c.BaseOnIsland.BaseType == BaseType.FreeIsland && c.IslandSkin.ToLower() != "playerbase" && c.IslandSkin.ToLower() != "enemybase").ToList();
        if (canPlaceIslands.Count == 0) {
            return;
        }
        randomindex = UnityEngine.Random.Range(0, canPlaceIslands.Count);
        randomindex = NetworkDataAcquisition.MapIslandsConfig.MapIslands.IndexOf(canPlaceIslands[randomindex]);
        NetworkDataAcquisition.MapIslandsConfig.MapIslands[randomindex].BaseOnIsland.BaseType = BaseType.Iron;
        NetworkDataAcquisition.MapIslandsConfig.MapIslands[randomindex].BaseOnIsland.BaseDetail = NetworkDataAcquisition.MapIslandsConfig.MapIslands[randomindex].IslandSkin.ToLower() + "_" + UnityEngine.Random.Range(1, 50);
    }

    /// <summary>
    /// Turns the whole config into JSON and sends it to AEDebugger.Info.
    /// </summary>
    public void Save() {
        var json = JsonHelper.ToString(NetworkDataAcquisition.MapIslandsConfig);
        AEDebugger.Info(json);
    }
}
