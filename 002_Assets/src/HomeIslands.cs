/*
 * Runs the home-base screen. Start begins loading the "newplayerbase" scene additively and builds
 * the building-shop boards. Update waits for that load to finish, then finds the Islands component
 * on a camera and starts the first network fetches; until then _islands is null, so handlers that
 * use it depend on that step. Boards are kept in three groups by OrderType 1, 2 and 3, and
 * UpdateStatus rebuilds any board whose state changed and refreshes the remaining-count badges
 * from GlobalContext.Current.BuildingsLeftCount, which BuildBoardCreat fills. The one-key
 * reinforce actions read troop data from NetworkDataAcquisition.LogonUserJson, ask for
 * confirmation, and report what they did through OnlineActionHelper.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GameServer;
using GameServer.Requests;
using GameServer.Responses;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HomeIslands : MonoBehaviour
{
	private string _languageName = string.Empty;

	/// <summary>
	/// Set once, on the first frame where Async reports done, so the camera search and the network
	/// fetches in Update run only once.
	/// </summary>
	private bool _isLoaded;

	/// <summary>
	/// True while the building list is open; UpdateStatus refreshes the three per-category badges
	/// only while this is set.
	/// </summary>
	private bool _buildingListShown;

	/// <summary>
	/// Assigned in Start and polled in Update; it must not be null by the time Update runs.
	/// </summary>
	public AsyncOperation Async;

	private Islands _islands;

	/// <summary>
	/// Set to true again each time a confirmed one-key complete runs.
	/// </summary>
	public static bool ShowAction = true;

	public static Dictionary<string, int> WaitShowAchievements;

	public GameObject ButtonA;

	public GameObject ButtonB;

	public GameObject ButtonC;

	public GameObject ButtonD;

	public GameObject SettingCanvas;

	public Sprite _buttonSmallSettingsBackground;

	public Sprite _buttonSmallSettingsBackgroundOn;

	public GameObject PopupCanvas;

	public GameObject LanguageCanvas;

	public Button ButtonMusic;

	public Button ButtonSound;

	public Button ButtonShock;

	public Button ButtonLangue;

	public Button ButtonSendEmail;

	public Button BtnOnekeyReinforce;

	public Button BtnOneKeyReinforceSpeed;

	public Text OneKeyText;

	public Text VersionText;

	public Sprite ButtonBuildingGroupBackground;

	public Sprite ButtonBuildingGroupBackgroundOn;

	/// <summary>
	/// Every board made by CreateBuildingListFromJson. UpdateStatus swaps in a new controller when
	/// it rebuilds a board, so entries are not stable across calls.
	/// </summary>
	private List<BuildBoardController> _buildBoardControllerList;

	/// <summary>
	/// Staging list for boards above Lock while one group is built; SetInParent attaches these
	/// first and then empties both staging lists.
	/// </summary>
	private List<BuildBoardController> activeList = new List<BuildBoardController>();

	private List<BuildBoardController> unActiveList = new List<BuildBoardController>();

	public GameObject BuildingList;

	public Transform BuildingsLeftCount;

	public Transform EconomyBuildingsLeftCount;

	public Transform DefensiveBuildingsLeftCount;

	public Transform SupportBuildingsLeftCount;

	public Button ButtonEconomyFacility;

	public Button ButtonDefenseFacility;

	public Button ButtonSupportFacility;

	public GameObject EconomyList;

	public GameObject DefensiveList;

	public GameObject SupportList;

	public GameObject AchieveTip;

	private QuitConfirmCanvasController _quitConfirmCanvasController;

	/// <summary>
	/// Queue kept in step with _npcIds: RefreshIslandCommit appends one pair per command sent, and
	/// UpdateIslandsBuilding removes the front pair per response.
	/// </summary>
	private List<string> _islandIds;

	private List<string> _npcIds;

	private Button _buttonMap;

	private bool checkLeader;

	/// <summary>
	/// Group index last chosen with OnButtonBuildingGroupClick, restored when the building list is
	/// opened again.
	/// </summary>
	private int _clickedIndex;

	private bool _isSetting;

	private bool _isShowLanguage;

	/// <summary>
	/// Loaded in CreateBuildingListFromJson, passed to every board's SetInfo, and set back to null
	/// in OnDestroy.
	/// </summary>
	public static GameObject BuildImageList;

	/// <summary>
	/// When MainUIPanel exists, the choice is passed to it and the local buttons are left alone.
	/// Otherwise show=true shows the reinforce button if the island allows reinforcing, and the
	/// speed-up button only when the diamond cost is above zero and completing is allowed;
	/// show=false hides both. Nothing happens outside the Home landing or when BtnOnekeyReinforce
	/// is unset.
	/// </summary>
	private void ShowOneKey(bool show = false)
	{
		if (!(BtnOnekeyReinforce == null) && Islands.CurrentLanding == LandingType.Home)
		{
			if ((bool)MainUIPanel.Instance)
			{
				MainUIPanel.Instance.ShowOneKey(show);
				return;
			}
			if (show)
			{
				BtnOnekeyReinforce.gameObject.SetActive(_islands.CanReinforce);
				int num = OneKeyNeedDiamond(_islands);
				OneKeyText.text = num.ToString();
				BtnOneKeyReinforceSpeed.gameObject.SetActive(0 < num && _islands.CanReinforceComplete);
			}
			else
			{
				BtnOnekeyReinforce.gameObject.SetActive(false);
				BtnOneKeyReinforceSpeed.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Returns 10 when there is no island or no troop data. Otherwise it adds up a diamond cost for
	/// each landing craft that is reinforcing, not upgrading and has a training entry.
	/// </summary>
	public static int OneKeyNeedDiamond(Islands isLands)
	{
		if (isLands == null)
		{
			return 10;
		}
		if (NetworkDataAcquisition.LogonUserJson == null || NetworkDataAcquisition.LogonUserJson.Troops == null)
		{
			return 10;
		}
		int num = 0;
		for (int i = 0; i < isLands.LandingCraftList.Count; i++)
		{
			InteractController interactController = isLands.LandingCraftList[i];
			if (interactController == null)
			{
				continue;
			}
			// Remaining seconds are TotalTime minus the time elapsed since BeginTime. For example,
			// TotalTime 600, BeginTime 1000 and server time 1200 give 600 - 200 = 400 seconds,
			// which Expression.TimeExchangeDiamonds turns into diamonds.
			if (!interactController.Properties.CoreJson.IsUpgrading && interactController.IsReinforce && NetworkDataAcquisition.LogonUserJson.Troops.TrainingTroops.ContainsKey(interactController.Properties.LandingCraftIndex))
			{
				int totalTime = NetworkDataAcquisition.LogonUserJson.Troops.TrainingTroops[interactController.Properties.LandingCraftIndex].TotalTime;
				int num2 = totalTime - (GlobalContext.ServerTime.UtcTimestamp - NetworkDataAcquisition.LogonUserJson.Troops.TrainingTroops[interactController.Properties.LandingCraftIndex].BeginTime);
				num += Expression.TimeExchangeDiamonds(num2);
			}
		}
		return num;
	}

	/// <summary>
	/// The resource snapshot is taken before the confirm dialog, so the cost sent later is this
	/// snapshot minus the resources left after every craft has applied its reinforcement.
	/// </summary>
	public void OnKeyReinforce()
	{
		VelveNo.DDay.DataModels.ResourceExpress oldExpress = VelveNo.DDay.DataModels.ResourceExpress.CurrentResourceExpress;
		ConfirmCanvasController.Confirm(ConfirmAction.AllReinforce, delegate(string result)
		{
			// Whatever the result, the action canvas hidden below is shown again at the end of the
			// callback.
			if (result == "1")
			{
				// Null crafts are removed first because the loop below reads Properties on every
				// entry without a null check.
				_islands.RemoveNullLanding();
				List<string> list = new List<string>();
				List<string> list2 = new List<string>();
				List<int> list3 = new List<int>();
				foreach (InteractController landingCraft in _islands.LandingCraftList)
				{
					if (NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops.ContainsKey(landingCraft.Properties.LandingCraftIndex))
					{
						int num = NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops[landingCraft.Properties.LandingCraftIndex].Type;
						int num2 = NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops[landingCraft.Properties.LandingCraftIndex].Amount;
						// num3 is the number of troops missing from the craft: its current maximum
						// for this level and troop type, minus what it already holds. For example,
						// max 20 and 12 available give 8.
						int num3 = NetworkDataAcquisition.LogonUserJson.Troops.GetCurrentMax(landingCraft.Properties.Level, num) - num2;
						// If the amount already in training exactly covers the gap, nothing new is
						// queued. In the example, 8 in training sets num3 to 0.
						if (NetworkDataAcquisition.LogonUserJson.Troops.TrainingTroops.ContainsKey(landingCraft.Properties.LandingCraftIndex) && num3 == NetworkDataAcquisition.LogonUserJson.Troops.TrainingTroops[landingCraft.Properties.LandingCraftIndex].Amount)
						{
							num3 = 0;
						}
						// The three lists stay index-aligned: one id, troop name and count per
						// craft reinforced.
						if (!landingCraft.Properties.CoreJson.IsUpgrading && num3 > 0)
						{
							list.Add(landingCraft.Properties.CoreJson.Id);
							list2.Add(TypeManager.TroopName[num]);
							list3.Add(num3);
							landingCraft.OneKeyApplyReinfoce(landingCraft.Properties, num);
						}
					}
				}
				CreateForceAction(list.ToArray(), list2.ToArray(), list3.ToArray(), oldExpress - VelveNo.DDay.DataModels.ResourceExpress.CurrentResourceExpress, false);
				// The change is uploaded at once, and the one-key buttons and the menu are
				// refreshed to show the new state.
				GlobalContext.Current.UploadDataImmediately(null);
				ShowOneKey(true);
				Menu.Refresh();
				Islands.IslandsGestureDisabled = false;
			}
			_islands.ShowActionCanvas(true);
		});
		_islands.ShowActionCanvas(false);
	}

	/// <summary>
	/// Same confirm flow as OnKeyReinforce, but it completes reinforcements already under way. It
	/// reports only the crafts whose available troop count went up.
	/// </summary>
	public void OneKeyCompleteReinforce()
	{
		VelveNo.DDay.DataModels.ResourceExpress oldExpress = VelveNo.DDay.DataModels.ResourceExpress.CurrentResourceExpress;
		ConfirmCanvasController.Confirm(ConfirmAction.AllReinforceComplete, delegate(string result)
		{
			if (result == "1")
			{
				List<string> list = new List<string>();
				_islands.RemoveNullLanding();
				ShowAction = true;
				foreach (InteractController landingCraft in _islands.LandingCraftList)
				{
					if (landingCraft != null)
					{
						if (!NetworkDataAcquisition.LogonUserJson.Troops.IsReinforcing(landingCraft.Properties.LandingCraftIndex))
						{
							continue;
						}
						// num holds the available amount before completion, or 0 when the craft
						// has no available-troops entry yet.
						int num = 0;
						if (NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops.ContainsKey(landingCraft.Properties.LandingCraftIndex))
						{
							num = NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops[landingCraft.Properties.LandingCraftIndex].Amount;
						}
						int type = NetworkDataAcquisition.LogonUserJson.Troops.TrainingTroops[landingCraft.Properties.LandingCraftIndex].Type;
						landingCraft.OneKeyCompleteAllReinforce(type);
						// The gain is the amount after completion minus the amount before. For
						// example, 5 before and 12 after gives 7, so the craft's id is reported.
						num = NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops[landingCraft.Properties.LandingCraftIndex].Amount - num;
						if (num > 0)
						{
							list.Add(landingCraft.Properties.CoreJson.Id);
						}
					}
				}
				CompleteBuildImmediatelyAction(list.ToArray(), oldExpress - VelveNo.DDay.DataModels.ResourceExpress.CurrentResourceExpress);
				Menu.Refresh();
				ShowOneKey(false);
				Islands.IslandsGestureDisabled = false;
			}
			_islands.ShowActionCanvas(true);
		});
		_islands.ShowActionCanvas(false);
	}

	/// <summary>
	/// Starts the additive scene load that Update polls, builds the shop boards, and subscribes to
	/// the static InteractController events that OnDestroy later removes.
	/// </summary>
	private void Start()
	{
		Async = Application.LoadLevelAdditiveAsync("newplayerbase");
		CreateBuildingListFromJson();
		GlobalContext.Current.RefreshDrIsland();
		InteractController.OnBuildListRefreshEvent += InteractController_OnBuildListRefreshEvent;
		InteractController.OnSelectLandingCraftEvent += InteractController_OnSelectLandingCraftEvent;
		// Every DiamondPoint island is marked as owned by the user.
		for (int i = 0; i < NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.Count; i++)
		{
			MapIslandsInfo mapIslandsInfo = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos[i];
			if (mapIslandsInfo.BaseType == BaseType.DiamondPoint)
			{
				mapIslandsInfo.OwnerType = OwnerType.User;
			}
		}
		// The rest runs only while the tutorial is unfinished. It finishes the training in slots 0
		// and 1 if those steps have not been recorded yet.
		if (NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.FinishNewer)
		{
			return;
		}
		if (!NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.BuildArmy && NetworkDataAcquisition.LogonUserJson.Troops.TrainingTroops.ContainsKey(0))
		{
			OnlineActionHelper.Leader("BuildArmy");
			NetworkDataAcquisition.LogonUserJson.Troops.CompleteAll(0, 1);
		}
		if (!NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.LoadArmy && NetworkDataAcquisition.LogonUserJson.Troops.TrainingTroops.ContainsKey(1))
		{
			OnlineActionHelper.Leader("LoadArmy");
			NetworkDataAcquisition.LogonUserJson.Troops.CompleteAll(1, 1);
		}
	}

	/// <summary>
	/// Assigns owners to the resource islands the radar level reaches. An attackable island has a
	/// 50% chance (Random.Range(0,100) gives 0 to 99) of becoming the user's and being sent to the
	/// server; any other is set to NormalAI. Loot is cleared and the collect time is reset in both
	/// cases.
	/// </summary>
	private void InitUserMapIsland()
	{
		_islandIds = new List<string>();
		_npcIds = new List<string>();
		foreach (MapIslandsInfo mapIslandsInfo in NetworkDataAcquisition.LogonUserJson.MapIslandsInfos)
		{
			if (GlobalContext.IslandIsResource(mapIslandsInfo.BaseType) && mapIslandsInfo.LimitLevel <= NetworkDataAcquisition.LogonUserJson.Radar)
			{
				if (mapIslandsInfo.CanAttack && UnityEngine.Random.Range(0, 100) < 50)
				{
					mapIslandsInfo.UnLock = true;
					mapIslandsInfo.OwnerType = OwnerType.User;
					mapIslandsInfo.CurrentLoot = null;
					mapIslandsInfo.LastCollectTime = GlobalContext.ServerTime.UtcTimestamp;
					RefreshIslandCommit(mapIslandsInfo);
				}
				else
				{
					mapIslandsInfo.UnLock = true;
					mapIslandsInfo.OwnerType = OwnerType.NormalAI;
					mapIslandsInfo.LastCollectTime = GlobalContext.ServerTime.UtcTimestamp;
					mapIslandsInfo.CurrentLoot = null;
				}
			}
		}
		// Each fixed island ID is matched to the map entry with the paired InvadePlayerId, and its
		// owner is copied: a non-zero server OwnerType becomes 2 and zero stays 0. A missing entry
		// is skipped.
		if (NetworkDataAcquisition.LogonUserJson.UserMap != null && NetworkDataAcquisition.LogonUserJson.UserMap.MapZoneUserInfos != null)
		{
			foreach (MapZoneUser mapZoneUserInfo in NetworkDataAcquisition.LogonUserJson.UserMap.MapZoneUserInfos)
			{
				foreach (IslandUser mapIsland in mapZoneUserInfo.MapIslands)
				{
					if (mapIsland.BaseOnIsland.IslandID == "Island_50")
					{
						MapIslandsInfo mapIslandsInfo2 = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault((MapIslandsInfo c) => c.InvadePlayerId == "boss1");
						if (mapIslandsInfo2 == null)
						{
							continue;
						}
						mapIslandsInfo2.OwnerType = (OwnerType)((mapIsland.BaseOnIsland.OwnerType != 0) ? 2 : 0);
					}
					else if (mapIsland.BaseOnIsland.IslandID == "Island_66")
					{
						MapIslandsInfo mapIslandsInfo3 = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault((MapIslandsInfo c) => c.InvadePlayerId == "boss2");
						if (mapIslandsInfo3 == null)
						{
							continue;
						}
						mapIslandsInfo3.OwnerType = (OwnerType)((mapIsland.BaseOnIsland.OwnerType != 0) ? 2 : 0);
					}
					else if (mapIsland.BaseOnIsland.IslandID == "Island_91")
					{
						MapIslandsInfo mapIslandsInfo4 = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault((MapIslandsInfo c) => c.InvadePlayerId == "boss3");
						if (mapIslandsInfo4 == null)
						{
							continue;
						}
						mapIslandsInfo4.OwnerType = (OwnerType)((mapIsland.BaseOnIsland.OwnerType != 0) ? 2 : 0);
					}
					else if (mapIsland.BaseOnIsland.IslandID == "Island_116")
					{
						MapIslandsInfo mapIslandsInfo5 = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault((MapIslandsInfo c) => c.InvadePlayerId == "boss4");
						if (mapIslandsInfo5 == null)
						{
							continue;
						}
						mapIslandsInfo5.OwnerType = (OwnerType)((mapIsland.BaseOnIsland.OwnerType != 0) ? 2 : 0);
					}
					else if (mapIsland.BaseOnIsland.IslandID == "Island_147")
					{
						MapIslandsInfo mapIslandsInfo6 = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault((MapIslandsInfo c) => c.InvadePlayerId == "boss5");
						if (mapIslandsInfo6 == null)
						{
							continue;
						}
						mapIslandsInfo6.OwnerType = (OwnerType)((mapIsland.BaseOnIsland.OwnerType != 0) ? 2 : 0);
					}
					else if (mapIsland.BaseOnIsland.IslandID == "Island_176")
					{
						MapIslandsInfo mapIslandsInfo7 = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault((MapIslandsInfo c) => c.InvadePlayerId == "boss6");
						if (mapIslandsInfo7 == null)
						{
							continue;
						}
						mapIslandsInfo7.OwnerType = (OwnerType)((mapIsland.BaseOnIsland.OwnerType != 0) ? 2 : 0);
					}
					else if (mapIsland.BaseOnIsland.IslandID == "Island_209")
					{
						MapIslandsInfo mapIslandsInfo8 = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault((MapIslandsInfo c) => c.InvadePlayerId == "boss7");
						if (mapIslandsInfo8 == null)
						{
							continue;
						}
						mapIslandsInfo8.OwnerType = (OwnerType)((mapIsland.BaseOnIsland.OwnerType != 0) ? 2 : 0);
					}
					else if (mapIsland.BaseOnIsland.IslandID == "Island_235")
					{
						MapIslandsInfo mapIslandsInfo9 = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault((MapIslandsInfo c) => c.InvadePlayerId == "boss8");
						if (mapIslandsInfo9 == null)
						{
							continue;
						}
						mapIslandsInfo9.OwnerType = (OwnerType)((mapIsland.BaseOnIsland.OwnerType != 0) ? 2 : 0);
					}
					else if (mapIsland.BaseOnIsland.IslandID == "Island_256")
					{
						MapIslandsInfo mapIslandsInfo10 = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault((MapIslandsInfo c) => c.InvadePlayerId == "boss9");
						if (mapIslandsInfo10 == null)
						{
							continue;
						}
						mapIslandsInfo10.OwnerType = (OwnerType)((mapIsland.BaseOnIsland.OwnerType != 0) ? 2 : 0);
					}
					else if (mapIsland.BaseOnIsland.IslandID == "Island_280")
					{
						MapIslandsInfo mapIslandsInfo11 = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault((MapIslandsInfo c) => c.InvadePlayerId == "boss10");
						if (mapIslandsInfo11 == null)
						{
							continue;
						}
						mapIslandsInfo11.OwnerType = (OwnerType)((mapIsland.BaseOnIsland.OwnerType != 0) ? 2 : 0);
					}
				}
			}
			// The zone user list is emptied after it is copied, so a later call finds no entries
			// to apply.
			NetworkDataAcquisition.LogonUserJson.UserMap.MapZoneUserInfos.Clear();
		}
		NetworkDataAcquisition.LogonUserJson.Version++;
	}

	/// <summary>
	/// Pairs are queued only when a command is really sent, so every queued pair has a matching
	/// response.
	/// </summary>
	private void RefreshIslandCommit(MapIslandsInfo mii)
	{
		if (GlobalContext.DDayNetClient != null)
		{
			_islandIds.Add(mii.IslandId);
			_npcIds.Add(mii.InvadePlayerId);
			Debug.Log("初始化：更新资源岛信息");
			GlobalContext.DDayNetClient.SendCommand(DDayCommand.UpdateResourceIsland, new UpdateResourceIslandRequest
			{
				IslandId = mii.IslandId,
				PreOwner = string.Empty,
				Level = mii.ResourceStep,
				Type = (int)mii.BaseType,
				CanAttack = mii.CanAttack
			}, new Action<UpdatePlayerInfoResponse, Exception>(UpdateIslandsBuilding));
		}
	}

	/// <summary>
	/// The callback moves to the main thread through Loom before it touches Unity resources or the
	/// shared queues.
	/// </summary>
	private void UpdateIslandsBuilding(UpdatePlayerInfoResponse reponse, Exception e)
	{
		Loom.QueueOnMainThread(delegate
		{
			if (e == null)
			{
				// On success the front pair is consumed. The NPC id picks the map JSON under
				// Data/Maps, which is parsed and sent again as the buildings of the front island
				// id. The pairing relies on responses arriving in the order the commands were
				// sent.
				if (0 < _npcIds.Count)
				{
					TextAsset textAsset = Resources.Load<TextAsset>("Data/Maps/" + _npcIds[0]);
					UserBuildings buildings = JsonHelper.ToObjects<UserBuildings>(textAsset.text);
					NetworkDataAcquisition.UploadResourceData(_islandIds[0], JsonHelper.ToString(buildings), null);
					_islandIds.RemoveAt(0);
					_npcIds.RemoveAt(0);
					NetworkDataAcquisition.LogonUserJson.Version++;
				}
			}
			else
			{
				AEDebugger.Info("创建失败," + e.Message);
				// On failure the front pair is still dropped, so the two queues stay aligned with
				// the responses still to come.
				if (0 < _islandIds.Count)
				{
					_islandIds.RemoveAt(0);
				}
				if (0 < _npcIds.Count)
				{
					_npcIds.RemoveAt(0);
				}
			}
		});
	}

	/// <summary>
	/// The static events would otherwise keep a delegate to this destroyed component.
	/// </summary>
	private void OnDestroy()
	{
		BuildImageList = null;
		InteractController.OnBuildListRefreshEvent -= InteractController_OnBuildListRefreshEvent;
		InteractController.OnSelectLandingCraftEvent -= InteractController_OnSelectLandingCraftEvent;
		Resources.UnloadUnusedAssets();
	}

	private void InteractController_OnSelectLandingCraftEvent(object sender, EventAKeyArgs e)
	{
		ShowOneKey(e.CanShow);
		if ((bool)MainUIPanel.Instance)
		{
			MainUIPanel.Instance.ShowOneKey(e.CanShow);
		}
	}

	private void InteractController_OnBuildListRefreshEvent(object sender, EventArgs e)
	{
		UpdateStatus();
		BuildingShopPanel.Instance.ModifyGrid();
		BuildingShopPanel.Instance.CreateBuildingListFromJson();
	}

	/// <summary>
	/// Escape is handled only when no tutorial step is showing and the tutorial is finished.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && GlobalContext.Current.currentLeader == default(LeaderType) && NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.FinishNewer)
		{
			PanelCommon[] componentsInChildren = CommonRoot.Instance.gameObject.GetComponentsInChildren<PanelCommon>();
			bool flag = false;
			// Closes every active panel under CommonRoot except UserInfoPanel and MainUIPanel. If
			// any was closed, this press does nothing more; otherwise it opens the quit dialog, or
			// closes it when it is already open.
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				if (componentsInChildren[i].GetType() == typeof(UserInfoPanel) || componentsInChildren[i].GetType() == typeof(MainUIPanel))
				{
					continue;
				}
				if (componentsInChildren[i].gameObject.activeSelf)
				{
					flag = true;
					componentsInChildren[i].OnClose();
				}
			}
			if (flag)
			{
				Islands.IslandsGestureDisabled = false;
				return;
			}
			else if (_quitConfirmCanvasController == null)
			{
				GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/New/QuitConfirmCanvas"), Vector3.zero, Quaternion.identity);
				_quitConfirmCanvasController = gameObject.GetComponent<QuitConfirmCanvasController>();
				_quitConfirmCanvasController.Closed += _quitConfirmCanvasController_Closed;
				_quitConfirmCanvasController.QuitEvent += GlobalContext.Current.OnQuit;
			}
			else
			{
				_quitConfirmCanvasController.OnButtonCloseClick();
			}
		}
		// Camera.main may not have the Islands component, so all cameras are searched in turn.
		// _isLoaded is set even if none is found, so the search is not repeated.
		if (!_isLoaded && Async.isDone)
		{
			_islands = Camera.main.GetComponent<Islands>();
			if (_islands == null)
			{
				for (int j = 0; j < Camera.allCamerasCount; j++)
				{
					_islands = Camera.allCameras[j].GetComponent<Islands>();
					if (_islands != null)
					{
						break;
					}
				}
			}
			_isLoaded = true;
			GlobalContext.Current.InvadeIslands();
			GlobalContext.Current.Invade();
			GlobalContext.Current.GetResourceIslandFromNet();
			GlobalContext.Current.GetRank();
			GlobalContext.Current.GetCombatListAction();
		}
		// Tutorial checks run every frame once the island is found and the game is logged in.
		if (_islands != null && GlobalContext.Current.LoginGame)
		{
			if (!NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.FinishNewer)
			{
				GlobalContext.Current.CheckLeader(LeaderType.FirstLogin);
				GlobalContext.Current.CheckLeader(LeaderType.BuildTower);
				GlobalContext.Current.CheckLeader(LeaderType.BuildArmy);
				GlobalContext.Current.CheckLeader(LeaderType.BuildShip);
				GlobalContext.Current.CheckLeader(LeaderType.LoadArmy);
				GlobalContext.Current.CheckLeader(LeaderType.LeadWar);
				GlobalContext.Current.CheckBattleGuide(LeaderType.FinishNewer, 0);
				// LeadWar is checked again only when none of the army, ship or load steps returns
				// true.
				if (!GlobalContext.Current.CheckLeader(LeaderType.BuildArmy) && !GlobalContext.Current.CheckLeader(LeaderType.BuildShip) && !GlobalContext.Current.CheckLeader(LeaderType.LoadArmy))
				{
					GlobalContext.Current.CheckLeader(LeaderType.LeadWar);
				}
			}
			else if (string.IsNullOrEmpty(NetworkDataAcquisition.LogonUserJson.UserBase.UserName))
			{
				NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.FirtLogin = false;
				GlobalContext.Current.CheckLeader(LeaderType.FirstLogin);
			}
		}
		if ((bool)MainUIPanel.Instance)
		{
			MainUIPanel.Instance.ShowAchievementCount();
		}
	}

	/// <summary>
	/// Unsubscribes and clears the reference, so the next Escape creates a new dialog.
	/// </summary>
	private void _quitConfirmCanvasController_Closed(object sender, EventArgs e)
	{
		_quitConfirmCanvasController.Closed -= _quitConfirmCanvasController_Closed;
		_quitConfirmCanvasController.QuitEvent -= GlobalContext.Current.OnQuit;
		_quitConfirmCanvasController = null;
	}

	/// <summary>
	/// Acts only when the selected UI object is a Button. It cancels any pending placement,
	/// restores the last group, and refreshes boards and badges before showing the list. During the
	/// tower or ship tutorial steps it jumps to group 1 or 2 and moves the tutorial forward.
	/// </summary>
	public void OnButtonBuildingsClick()
	{
		Button component = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
		if (component != null)
		{
			Islands.IslandsGestureDisabled = true;
			_islands.CancelBuilding();
			OnButtonBuildingGroupClick(_clickedIndex);
			BuildingList.SetActive(true);
			_buildingListShown = true;
			UpdateStatus();
			BuildingShopPanel.Instance.ModifyGrid();
			BuildingShopPanel.Instance.CreateBuildingListFromJson();
			if (GlobalContext.Current.ShowLeaderType == LeaderType.BuildTower)
			{
				OnButtonBuildingGroupClick(1);
				GlobalContext.Current.GoonLeader();
			}
			if (GlobalContext.Current.ShowLeaderType == LeaderType.BuildShip)
			{
				OnButtonBuildingGroupClick(2);
				GlobalContext.Current.GoonLeader();
			}
			if ((bool)_buttonMap)
			{
				_buttonMap.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Within each group, boards above Lock are moved to the front of their parent in list order,
	/// so locked boards end up after them. For example, a group of A (locked), B and C gets B at
	/// index 0 and C at index 1, which pushes A behind them.
	/// </summary>
	private void OrderBuildBoard()
	{
		List<BuildBoardController> list = new List<BuildBoardController>();
		List<BuildBoardController> list2 = new List<BuildBoardController>();
		List<BuildBoardController> list3 = new List<BuildBoardController>();
		list = _buildBoardControllerList.Where((BuildBoardController a) => a.OrderType == 1).ToList();
		list2 = _buildBoardControllerList.Where((BuildBoardController a) => a.OrderType == 2).ToList();
		list3 = _buildBoardControllerList.Where((BuildBoardController a) => a.OrderType == 3).ToList();
		int num = 0;
		foreach (BuildBoardController item in list)
		{
			if (item.BoardType > BuildBoardType.Lock)
			{
				item.transform.SetSiblingIndex(num);
				num++;
			}
		}
		num = 0;
		foreach (BuildBoardController item2 in list2)
		{
			if (item2.BoardType > BuildBoardType.Lock)
			{
				item2.transform.SetSiblingIndex(num);
				num++;
			}
		}
		num = 0;
		foreach (BuildBoardController item3 in list3)
		{
			if (item3.BoardType > BuildBoardType.Lock)
			{
				item3.transform.SetSiblingIndex(num);
				num++;
			}
		}
	}

	/// <summary>
	/// Runs only on the Home landing. Boards whose recomputed type differs from the current one are
	/// collected first, because the list cannot be changed while it is being enumerated. They are
	/// then rebuilt, since BuildBoardCreat picks a different prefab for each state.
	/// </summary>
	private void UpdateStatus()
	{
		if (Islands.CurrentLanding != LandingType.Home)
		{
			return;
		}
		List<BuildBoardController> list = new List<BuildBoardController>();
		foreach (BuildBoardController buildBoardController in _buildBoardControllerList)
		{
			if (buildBoardController.RefreshBuildBoardType() != buildBoardController.BoardType)
			{
				list.Add(buildBoardController);
			}
			else
			{
				buildBoardController.UpdateStatus();
			}
		}
		if (list.Count != 0)
		{
			foreach (BuildBoardController item in list)
			{
				// The replacement keeps the old board's config, group, type, parent and sibling
				// position, and gets the click handler again.
				int siblingIndex = item.transform.GetSiblingIndex();
				BuildingsConfig config = item._config;
				int orderType = item.OrderType;
				int buildType = item.BuildType;
				Transform parent = item.transform.parent;
				_buildBoardControllerList.Remove(item);
				UnityEngine.Object.Destroy(item.gameObject);
				GameObject gameObject = BuildBoardCreat(config);
				BuildBoardController component = gameObject.GetComponent<BuildBoardController>();
				component.SetInfo(config, BuildImageList);
				component.BuildType = buildType;
				component.OrderType = orderType;
				_buildBoardControllerList.Add(component);
				gameObject.GetComponent<Button>().onClick.AddListener(OnCreateClick);
				gameObject.gameObject.transform.SetParent(parent);
				gameObject.transform.SetSiblingIndex(siblingIndex);
				gameObject.transform.localScale = Vector3.one;
			}
		}
		OrderBuildBoard();
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		int num4 = 0;
		// Sums the remaining counts overall and per category. A key found in none of the three
		// config maps counts only toward the total.
		foreach (KeyValuePair<int, int> item2 in GlobalContext.Current.BuildingsLeftCount)
		{
			num += item2.Value;
			if (NetworkDataAcquisition.EconomyBuildingsConfigs.ContainsKey(item2.Key))
			{
				num2 += item2.Value;
			}
			else if (NetworkDataAcquisition.DefensiveBuildingsConfigs.ContainsKey(item2.Key))
			{
				num3 += item2.Value;
			}
			else if (NetworkDataAcquisition.SupportBuildingsConfigs.ContainsKey(item2.Key))
			{
				num4 += item2.Value;
			}
		}
		if (BuildingsLeftCount != null)
		{
			if (num != 0)
			{
				BuildingsLeftCount.GetChild(0).GetComponent<Text>().text = num.ToString(CultureInfo.InvariantCulture);
				BuildingsLeftCount.gameObject.SetActive(true);
			}
			else
			{
				BuildingsLeftCount.gameObject.SetActive(false);
			}
		}
		// The total badge is always refreshed; the per-category badges only while the building
		// list is open.
		if (!_buildingListShown)
		{
			return;
		}
		if (num2 != 0)
		{
			EconomyBuildingsLeftCount.GetChild(0).GetComponent<Text>().text = num2.ToString(CultureInfo.InvariantCulture);
			EconomyBuildingsLeftCount.gameObject.SetActive(true);
		}
		else
		{
			EconomyBuildingsLeftCount.gameObject.SetActive(false);
		}
		if (num3 != 0)
		{
			DefensiveBuildingsLeftCount.GetChild(0).GetComponent<Text>().text = num3.ToString(CultureInfo.InvariantCulture);
			DefensiveBuildingsLeftCount.gameObject.SetActive(true);
		}
		else
		{
			DefensiveBuildingsLeftCount.gameObject.SetActive(false);
		}
		if (num4 != 0)
		{
			SupportBuildingsLeftCount.GetChild(0).GetComponent<Text>().text = num4.ToString(CultureInfo.InvariantCulture);
			SupportBuildingsLeftCount.gameObject.SetActive(true);
		}
		else
		{
			SupportBuildingsLeftCount.gameObject.SetActive(false);
		}
	}

	public void OnButtonBuildingsCloseClick()
	{
		Islands.IslandsGestureDisabled = false;
		BuildingList.SetActive(false);
		_buildingListShown = false;
		if ((bool)_buttonMap)
		{
			_buttonMap.gameObject.SetActive(true);
		}
	}

	public void OnButtonMapClick()
	{
		AEDebugger.Info("Map button clicked");
		if ((bool)_islands.OnPendingBuilding)
		{
			_islands.OnPendingBuilding.CancelBuild(true);
		}
	}

	/// <summary>
	/// Resets all three tabs, then highlights one: 1 for defensive, 2 for support, and any other
	/// value for economy.
	/// </summary>
	public void OnButtonBuildingGroupClick(int index)
	{
		ButtonEconomyFacility.image.sprite = ButtonBuildingGroupBackground;
		ButtonDefenseFacility.image.sprite = ButtonBuildingGroupBackground;
		ButtonSupportFacility.image.sprite = ButtonBuildingGroupBackground;
		EconomyList.SetActive(false);
		DefensiveList.SetActive(false);
		SupportList.SetActive(false);
		switch (index)
		{
		case 1:
			ButtonDefenseFacility.image.sprite = ButtonBuildingGroupBackgroundOn;
			DefensiveList.SetActive(true);
			break;
		case 2:
			ButtonSupportFacility.image.sprite = ButtonBuildingGroupBackgroundOn;
			SupportList.SetActive(true);
			break;
		default:
			ButtonEconomyFacility.image.sprite = ButtonBuildingGroupBackgroundOn;
			EconomyList.SetActive(true);
			break;
		}
		_clickedIndex = index;
	}

	public void OnSendEmail()
	{
		GlobalContext.Current.OnSendEmail();
	}

	/// <summary>
	/// Counts achievements whose GetStep is below FinishStep and shows that number on the badge, or
	/// hides the badge when the count is zero.
	/// </summary>
	public void RefreshAchieveButton()
	{
		if (NetworkDataAcquisition.LogonUserJson == null || NetworkDataAcquisition.LogonUserJson.UserAchievement == null || NetworkDataAcquisition.LogonUserJson.UserAchievement.AllUserAchievementInfos == null || AchieveTip == null)
		{
			return;
		}
		int num = 0;
		if (NetworkDataAcquisition.LogonUserJson != null && NetworkDataAcquisition.LogonUserJson.UserAchievement != null && NetworkDataAcquisition.LogonUserJson.UserAchievement.AllUserAchievementInfos != null && AchieveTip != null)
		{
			foreach (int key in NetworkDataAcquisition.LogonUserJson.UserAchievement.AllUserAchievementInfos.Keys)
			{
				if (NetworkDataAcquisition.LogonUserJson.UserAchievement.AllUserAchievementInfos[key].GetStep < NetworkDataAcquisition.LogonUserJson.UserAchievement.AllUserAchievementInfos[key].FinishStep)
				{
					num++;
				}
			}
		}
		if (num == 0)
		{
			AchieveTip.SetActive(false);
		}
		else
		{
			AchieveTip.SetActive(true);
			AchieveTip.transform.Find("Text").GetComponent<Text>().text = num.ToString();
		}
	}

	/// <summary>
	/// On first use this relies on the instantiated prefab setting AchieveCanvas.Instance, because
	/// Init is called on it right away.
	/// </summary>
	public void OnButtonAchievementsClick()
	{
		Islands.IslandsGestureDisabled = true;
		if (AchieveCanvas.Instance == null)
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Panel/AchievementCanvas") as GameObject);
			gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
			gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
			AchieveCanvas.Instance.Init();
		}
		else
		{
			AchieveCanvas.Instance.Load();
		}
	}

	public void OnButtonAchievementsOffClick()
	{
		Islands.IslandsGestureDisabled = false;
	}

	public void OnButtonHighScoreClick()
	{
		Islands.IslandsGestureDisabled = true;
		if (HighScoreCanvas.Instance == null)
		{
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/New/HighScoreCanvas") as GameObject);
			HighScoreCanvas.Instance.Load();
		}
		else
		{
			HighScoreCanvas.Instance.gameObject.SetActive(true);
		}
	}

	public void OnButtonHighScoreOffClick()
	{
		Islands.IslandsGestureDisabled = false;
	}

	/// <summary>
	/// The player id to visit is the name of the clicked button's parent object. The scene changes
	/// only after the user data has loaded.
	/// </summary>
	public void VisitOtherPlayer()
	{
		Button component = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
		if (component == null)
		{
			return;
		}
		string name = component.transform.parent.name;
		if (name == null)
		{
			return;
		}
		NetworkDataAcquisition.GetOtherUserInfo(name, delegate(bool result)
		{
			if (result)
			{
				GlobalContext.Current.IsIsland = true;
				GlobalContext.Current.LoadName = "Scout";
				AttackScene.IsVisitOtherUser = true;
				LoadingCloud.NextScene = "DetectScene";
				Application.LoadLevelAsync("LoadingCloud");
			}
		});
	}

	public void OnButtonSettingsClick()
	{
	}

	/// <summary>
	/// Each toggle inverts the stored flag and then redraws all setting buttons.
	/// </summary>
	public void OnButtonMusicClick()
	{
		bool flag = Persistence.Get<bool>("IsPlayMusic");
		flag = !flag;
		Persistence.Save("IsPlayMusic", flag);
		_changeButtonStatus();
	}

	public void OnButtonSoundClick()
	{
		bool flag = Persistence.Get<bool>("IsPlaySound");
		flag = !flag;
		Persistence.Save("IsPlaySound", flag);
		_changeButtonStatus();
	}

	public void OnButtonShockClick()
	{
		bool flag = Persistence.Get<bool>("IsShock");
		flag = !flag;
		Persistence.Save("IsShock", flag);
		_changeButtonStatus();
	}

	public void OnButtonLanguageClick()
	{
		LanguageCanvas.SetActive(!_isShowLanguage);
		_isShowLanguage = !_isShowLanguage;
		_changeButtonStatus();
	}

	/// <summary>
	/// Choosing a different language stores it and opens the confirm popup. Choosing the current
	/// one just runs the panel toggle again, which closes the language panel.
	/// </summary>
	public void OnButtonSelectLangueClick(string language)
	{
		_languageName = DDayLocalization.GetLanguage();
		if (_languageName != language)
		{
			PopupCanvas.SetActive(true);
			LanguageCanvas.SetActive(false);
			SettingCanvas.SetActive(false);
			_languageName = language;
		}
		else
		{
			OnButtonLanguageClick();
		}
	}

	/// <summary>
	/// Applies and saves the pending language, then reloads through the Loading scene with progress
	/// preset to 0.85.
	/// </summary>
	public void OnButtonOKClick()
	{
		DDayLocalization.SetLanguage(_languageName);
		Persistence.Save("LocalLanguague", _languageName);
		NetworkDataAcquisition.Progress = 0.85f;
		Application.LoadLevel("Loading");
	}

	public void OnButtonPopupClose()
	{
		_closeAllSettings();
	}

	private void _closeAllSettings()
	{
		PopupCanvas.SetActive(false);
		Islands.IslandsGestureDisabled = false;
		_isSetting = false;
		_isShowLanguage = false;
	}

	/// <summary>
	/// Missing flags are first saved as true, so on first run all three show as on. A true flag
	/// uses _buttonSmallSettingsBackground and false uses the On sprite.
	/// </summary>
	private void _changeButtonStatus()
	{
		if (!Persistence.ExistKey("IsPlayMusic"))
		{
			Persistence.Save("IsPlayMusic", true);
		}
		if (!Persistence.ExistKey("IsPlaySound"))
		{
			Persistence.Save("IsPlaySound", true);
		}
		if (!Persistence.ExistKey("IsShock"))
		{
			Persistence.Save("IsShock", true);
		}
		ButtonMusic.image.sprite = (Persistence.Get<bool>("IsPlayMusic") ? _buttonSmallSettingsBackground : _buttonSmallSettingsBackgroundOn);
		ButtonSound.image.sprite = (Persistence.Get<bool>("IsPlaySound") ? _buttonSmallSettingsBackground : _buttonSmallSettingsBackgroundOn);
		ButtonShock.image.sprite = (Persistence.Get<bool>("IsShock") ? _buttonSmallSettingsBackground : _buttonSmallSettingsBackgroundOn);
		ButtonMusic.transform.Find("TextOn").GetComponent<Text>().text = (Persistence.Get<bool>("IsPlayMusic") ? DDayLocalization.GetString("On") : DDayLocalization.GetString("Off"));
		ButtonSound.transform.Find("TextOn").GetComponent<Text>().text = (Persistence.Get<bool>("IsPlaySound") ? DDayLocalization.GetString("On") : DDayLocalization.GetString("Off"));
		ButtonShock.transform.Find("TextOn").GetComponent<Text>().text = (Persistence.Get<bool>("IsShock") ? DDayLocalization.GetString("On") : DDayLocalization.GetString("Off"));
		// Shows "English" when the localized string for the current language code equals "en-US";
		// otherwise it shows that localized string.
		ButtonLangue.transform.Find("TextOn").GetComponent<Text>().text = (("en-US".Equals(DDayLocalization.GetString(DDayLocalization.GetLanguage()))) ? "English" : DDayLocalization.GetString(DDayLocalization.GetLanguage()));
		ButtonSendEmail.transform.Find("TextOn").GetComponent<Text>().text = DDayLocalization.GetString("Contact Us");
		ButtonSendEmail.transform.Find("Text").GetComponent<Text>().text = DDayLocalization.GetString("Contact");
		VersionText.text = DDayLocalization.GetString("Version:") + "1.2.4.0";
	}

	/// <summary>
	/// Detaches whatever is under the group's first child, then attaches the active boards and
	/// after them the inactive ones, so unlocked boards come first. The container is 215 units wide
	/// per board: for example, 6 boards give 1290 by 253.
	/// </summary>
	private void SetInParent(GameObject parent, int count)
	{
		Transform child = parent.transform.GetChild(0);
		int childCount = child.childCount;
		for (int num = childCount - 1; num >= 0; num--)
		{
			Transform child2 = child.GetChild(num);
			child2.SetParent(null);
		}
		for (int i = 0; i < activeList.Count; i++)
		{
			activeList[i].gameObject.transform.SetParent(parent.transform.GetChild(0).transform);
			activeList[i].transform.localScale = Vector3.one;
		}
		for (int j = 0; j < unActiveList.Count; j++)
		{
			unActiveList[j].gameObject.transform.SetParent(parent.transform.GetChild(0).transform);
			unActiveList[j].transform.localScale = Vector3.one;
		}
		parent.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(215 * count, 253f);
		activeList.Clear();
		unActiveList.Clear();
	}

	/// <summary>
	/// Returns a bare GameObject with no components if the config or building data is missing. Each
	/// BuildBoard4 return happens before the left-count entry is written, so those types keep any
	/// earlier value.
	/// </summary>
	public GameObject BuildBoardCreat(BuildingsConfig _config)
	{
		if (_config == null || NetworkDataAcquisition.LogonUserJson == null || NetworkDataAcquisition.LogonUserJson.Buildings == null)
		{
			return new GameObject();
		}
		// The facility of type 1000000 must exist, or First throws. Its level is compared with the
		// level the config's first level requires.
		int level = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.First((FacilityJson p) => p.Type == 1000000).Level;
		if (level < _config.Levels[0].Headquarters)
		{
			return (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/New/BuildBoard4"), Vector3.zero, Quaternion.identity);
		}
		int num = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Count((FacilityJson f) => f.Type == _config.Type);
		int num2 = 1;
		// For types listed in limit row 0, the last row (one per level of config 1000000) gives
		// the absolute cap, and row level-1 gives the cap at the current level. Types not listed
		// keep a limit of 1.
		if (NetworkDataAcquisition.BuildingCountLimit[0].ContainsKey(_config.Type))
		{
			int num3 = NetworkDataAcquisition.BuildingCountLimit[NetworkDataAcquisition.BaseConfigs[1000000].Levels.Length - 1][_config.Type];
			if (num3 <= num)
			{
				return (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/New/BuildBoard4"), Vector3.zero, Quaternion.identity);
			}
			num2 = NetworkDataAcquisition.BuildingCountLimit[level - 1][_config.Type];
			if (num2 <= num)
			{
				return (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/New/BuildBoard4"), Vector3.zero, Quaternion.identity);
			}
		}
		if (GlobalContext.Current.BuildingsLeftCount == null)
		{
			GlobalContext.Current.BuildingsLeftCount = new Dictionary<int, int>();
		}
		// Stores the limit minus the number already built. For example, a limit of 3 with 1 built
		// stores 2.
		GlobalContext.Current.BuildingsLeftCount[_config.Type] = num2 - num;
		// The prefab is chosen by the first non-zero first-level cost, checked in the order iron,
		// stone, wood; with no such cost it falls back to BuildBoard1.
		if (_config.Levels[0].UpgradeCostIron != 0)
		{
			return (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/New/BuildBoard3"), Vector3.zero, Quaternion.identity);
		}
		if (_config.Levels[0].UpgradeCostStone != 0)
		{
			return (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/New/BuildBoard2"), Vector3.zero, Quaternion.identity);
		}
		if (_config.Levels[0].UpgradeCostWood != 0)
		{
			return (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/New/BuildBoard1"), Vector3.zero, Quaternion.identity);
		}
		return (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/New/BuildBoard1"), Vector3.zero, Quaternion.identity);
	}

	/// <summary>
	/// Builds the three groups in the order economy, defensive, support, skipping the listed keys
	/// in each. Each group counts its boards to size its container, and the economy list is made
	/// active as the default tab.
	/// </summary>
	private void CreateBuildingListFromJson()
	{
		int num = 0;
		_buildBoardControllerList = new List<BuildBoardController>();
		activeList.Clear();
		unActiveList.Clear();
		BuildImageList = Resources.Load<GameObject>("Prefabs/New/BuildImageList");
		if (NetworkDataAcquisition.EconomyBuildingsConfigs != null)
		{
			foreach (int key in NetworkDataAcquisition.EconomyBuildingsConfigs.Keys)
			{
				if (key == 1000002 || key == 7000001 || key == 7000002 || key == 7000003 || key == 7000004 || key == 7000005)
				{
					continue;
				}
				GameObject gameObject = BuildBoardCreat(NetworkDataAcquisition.BuildingsConfigs[key]);
				BuildBoardController component = gameObject.GetComponent<BuildBoardController>();
				component.SetInfo(NetworkDataAcquisition.BuildingsConfigs[key], BuildImageList);
				component.OrderType = 1;
				component.BuildType = key;
				_buildBoardControllerList.Add(component);
				gameObject.GetComponent<Button>().onClick.AddListener(OnCreateClick);
				if (component.BoardType > BuildBoardType.Lock)
				{
					activeList.Add(component);
				}
				else
				{
					unActiveList.Add(component);
				}
				num++;
			}
			SetInParent(EconomyList, num);
			EconomyList.SetActive(true);
		}
		if (NetworkDataAcquisition.DefensiveBuildingsConfigs != null)
		{
			num = 0;
			foreach (int key2 in NetworkDataAcquisition.DefensiveBuildingsConfigs.Keys)
			{
				if (key2 == 1000030 || key2 == 1000029)
				{
					continue;
				}
				GameObject gameObject2 = BuildBoardCreat(NetworkDataAcquisition.BuildingsConfigs[key2]);
				BuildBoardController component2 = gameObject2.GetComponent<BuildBoardController>();
				component2.SetInfo(NetworkDataAcquisition.BuildingsConfigs[key2], BuildImageList);
				component2.OrderType = 2;
				component2.BuildType = key2;
				_buildBoardControllerList.Add(component2);
				gameObject2.GetComponent<Button>().onClick.AddListener(OnCreateClick);
				num++;
				if (component2.BoardType > BuildBoardType.Lock)
				{
					activeList.Add(component2);
				}
				else
				{
					unActiveList.Add(component2);
				}
			}
			SetInParent(DefensiveList, num);
		}
		if (NetworkDataAcquisition.SupportBuildingsConfigs != null)
		{
			num = 0;
			{
				foreach (int key3 in NetworkDataAcquisition.SupportBuildingsConfigs.Keys)
				{
					if (key3 == 1000015 || key3 == 1000011)
					{
						continue;
					}
					GameObject gameObject3 = BuildBoardCreat(NetworkDataAcquisition.BuildingsConfigs[key3]);
					BuildBoardController component3 = gameObject3.GetComponent<BuildBoardController>();
					component3.SetInfo(NetworkDataAcquisition.BuildingsConfigs[key3], BuildImageList);
					component3.BuildType = key3;
					component3.OrderType = 3;
					_buildBoardControllerList.Add(component3);
					gameObject3.GetComponent<Button>().onClick.AddListener(OnCreateClick);
					num++;
					if (component3.BoardType > BuildBoardType.Lock)
					{
						activeList.Add(component3);
					}
					else
					{
						unActiveList.Add(component3);
					}
				}
			}
			SetInParent(SupportList, num);
		}
		UpdateStatus();
	}

	/// <summary>
	/// Clicking a locked board shows, as a warning, the text of the second child of its disabled
	/// layer. Any other board closes the list and starts placing its building type on the island.
	/// </summary>
	public void OnCreateClick()
	{
		Button component = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
		if (component == null)
		{
			return;
		}
		BuildBoardController component2 = component.GetComponent<BuildBoardController>();
		if (component2 == null)
		{
			return;
		}
		if (component2.BoardType <= BuildBoardType.Lock)
		{
			GlobalContext.WaringMessager.NewMessage(component2.DisabledLayer.transform.GetChild(1).GetComponent<Text>().text, false);
			return;
		}
		Islands.IslandsGestureDisabled = false;
		BuildingList.SetActive(false);
		_islands.CreateBuilding(component2.BuildType);
		if (GlobalContext.Current.ShowLeaderType == LeaderType.BuildTower || GlobalContext.Current.ShowLeaderType == LeaderType.BuildShip)
		{
			GlobalContext.Current.GoonLeader();
		}
		if ((bool)_buttonMap)
		{
			_buttonMap.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Passes the parallel id, troop-name and count arrays from OnKeyReinforce, along with the
	/// resources spent, to OnlineActionHelper.CreateForce.
	/// </summary>
	private void CreateForceAction(string[] buildIds, string[] troopNames, int[] counts, VelveNo.DDay.DataModels.ResourceExpress cost, bool quickly)
	{
		OnlineActionHelper.CreateForce(buildIds, troopNames, counts, cost, quickly, CreateForceActionCallback);
	}

	private void CreateForceActionCallback(string content)
	{
	}

	/// <summary>
	/// Reports the crafts whose troops went up, together with the resources spent, through
	/// OnlineActionHelper.CompleteBuildImmediately.
	/// </summary>
	private void CompleteBuildImmediatelyAction(string[] builds, VelveNo.DDay.DataModels.ResourceExpress cost)
	{
		OnlineActionHelper.CompleteBuildImmediately(builds, cost, new Action<string>(CompleteBuildImmediatelyActionCallback));
	}

	private void CompleteBuildImmediatelyActionCallback(string content)
	{
	}
}
