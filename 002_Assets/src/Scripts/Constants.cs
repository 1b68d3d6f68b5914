/*
 * Holds shared static values: store product ids and a price table, asset path strings,
 * player-preference key names, camera, timing and draw-order numbers, map size and force class
 * names.
 */
using System.Collections.Generic;
using UnityEngine;

public class Constants
{
	/// <summary>
	/// Five store product identifier strings; as a public static List, it is shared and can be
	/// changed at runtime by any caller.
	/// </summary>
	public static List<string> Product_Diamonds = new List <string> {
		"com.drasavex.strategy.dday.gems.500",
		"com.drasavex.strategy.dday.gems.1200",
		"com.drasavex.strategy.dday.gems.2500",
		"com.drasavex.strategy.dday.gems.6500",
		"com.drasavex.strategy.dday.gems.14000"
	};

	/// <summary>
	/// Keys run from 1 to 12; keys 1 and 2 map to 0, then values rise by 50, from 100 at key 3 to
	/// 550 at key 12.
	/// </summary>
	public static Dictionary<int, int> GemProductPrice = new Dictionary<int, int>() { 
		{1, 0},
		{2, 0},
		{3, 100},
		{4, 150},
		{5, 200},
		{6, 250},
		{7, 300},
		{8, 350},
		{9, 400},
		{10,450},
		{11,500},
		{12,550}

	};

    //资源
    public const string HomeMusic = "Audio/home_music";
    public const string ButtonClickSound = "Audio/ButtonClick";
    public const string NPCTalkSound = "Audio/NPCTalk";
    public const string DragSound = "Audio/moving_07";
    public const string VersionManagerKey = "VersionManager_1_2_3_0";


    //配置文件
    public const string FontPath = "Fonts/";
    public const string DefaultPrefabPath = "Prefabs/New/";
    /// <summary>
    /// Holds a {0} placeholder, so it needs string.Format or similar with a value before use.
    /// </summary>
    public const string FencePath = "Animations/Fence{0}";
    public const string CloudPrefabPath = "Prefabs/Cloud/";

    public const string PortraitPath = "Images/New/";
    public const string IconPath = "Images/New/";
    public const string ProductIconPath = "Images/UI/Store/";
    public const string AchievementtarPath = "Images/UI/AchievementScene/star";


    //playerprefs keys
    public const string IsPlaySound = "IsPlaySound";
    /// <summary>
    /// These key strings are stored names; changing one leaves values saved under the old string
    /// unread.
    /// </summary>
    public const string IsPlayMusic = "IsPlayMusic";
    public const string IsShock = "IsShock";
    public const string LocalLanguague = "LocalLanguague";

    public const float MinFieldOfView = 6;
    public const float MaxFieldOfView = 30;

    public const int HomeIslandsUploadInterval = 10;
    public const int TrackUploadInterval = 60;

    public const float WeaponFlySpeed = 50.0f;

    //Draw Order
    public const int TreeDrawOrder = 4;
    public const int StoneDrawOrder = 4;
    public const int BuildingBodyDrawOrder = 4;
    public const int BuildingShadowDrawOrder = 2;
    public const int BuildingPlatformDrawOrder = 1;
    public const int MovingDraggedGridDrawOrder = 99;
    /// <summary>
    /// The moving building body and the dragged grid have the largest draw-order values in this
    /// list, 100 and 99.
    /// </summary>
    public const int MovingBuildingBodyDrawOrder = 100;
    public const int TroopDrawOrder = 4;

    public const int DaliyRewardBaseLevel = 5;
    public const int ResourceIslandRefreshHour = 70;
    public const int FreeIslandRefreshHour = 30;

    //WorldMap
    public const int WorldMapCameraXOffset = 47;
    public const int WorldMapCameraZOffset = -60;

    public const string LeaderWarIsland = "Island_124";
    public const int DoctorTotalLevel = 12;

    public const int MapSizeX = 130;
    public const int MapSizeY = 105;

    //force classname
    public const string RifleMan = "RifleMan";
    public const string Heavy = "Heavy";
    public const string Zooka = "Zooka";
    public const string Warrior = "Warrior";
    public const string Tank = "Tank";
    public const string Medic = "Medic";
}
