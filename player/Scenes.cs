using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DDay.Player
{
    /// <summary>
    /// The scenes the game loads by name, as their root objects and scripts. Each script's other serialized
    /// references are left to the engine, which fills them with blank objects as the scene's wiring would.
    /// </summary>
    public static class Scenes
    {
        public static void Load(string name)
        {
            switch (name)
            {
                case "Loading":
                    GameObject loadingRoot = UIRoot();
                    loadingRoot.AddComponent<DynamicPanelController>();
                    var loading = Child(loadingRoot, "Loading").AddComponent<Loading>();
                    loading.GuestBtn = Button(loadingRoot, "GuestBtn", loading.OnGuestBtnClick);
                    loading.FBBtn = Button(loadingRoot, "FBBtn", loading.OnFBBtnClick);
                    loading.AEBtn = Button(loadingRoot, "AEBtn", loading.OnAEBtnClick);
                    loading.ProgressBar = Child(Child(loadingRoot, "Progress"), "ProgressBar").AddComponent<UISprite>();
                    loading.BeAttackObj = Child(loadingRoot, "BeAttackObj");
                    loading.BeAttackObj.SetActive(false);
                    new GameObject("AndroidManager").AddComponent<AndroidManager>();
                    break;
                case "LoadingCloud":
                    var cloudRoot = new GameObject("LoadingCloudRoot");
                    GameObject cloud = Child(cloudRoot, "LoadingCloud");
                    cloud.AddComponent<LoadingCloud>().Root = cloudRoot;
                    CloudTank(cloud);
                    break;
                case "HomeIslands":
                    // The main camera looks down on the island's grid, which lies on the ground (x, z).
                    GameObject homeCamera = MainCamera();
                    homeCamera.transform.position = new Vector3(Islands.TableSize / 2f, 40f, Islands.TableSize / 2f);
                    homeCamera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
                    homeCamera.AddComponent<Islands>().BuildingLayer = new GameObject("BuildingLayer");
                    HomeInitializer();
                    GameObject homeRoot = UIRoot();
                    homeRoot.AddComponent<CommonRoot>();
                    homeRoot.AddComponent<DynamicPanelController>();
                    new GameObject("EventSystem").AddComponent<EventSystem>();
                    new GameObject("NewerGuideManager").AddComponent<NewerGuideManager>();
                    new GameObject("AndroidManager").AddComponent<AndroidManager>();
                    break;
                case "newplayerbase":
                case "newnpcbase":
                    GameObject island = Island(name);
                    if (Islands.CurrentLanding != LandingType.Home) Battle(island);
                    break;
                case "WorldMap2D":
                    WorldMap();
                    new GameObject("AndroidManager").AddComponent<AndroidManager>();
                    break;
            }
        }

        /// <summary>
        /// The home scene's initializer: HomeIslands with its legacy build lists (each holds the content its boards go
        /// into) and the count of buildings left to build.
        /// </summary>
        private static void HomeInitializer()
        {
            var initializer = new GameObject("Initializer");
            foreach (string list in new[] { "EconomyList", "DefensiveList", "SupportList" })
            {
                Child(Child(initializer, list), "Content").AddComponent<RectTransform>();
            }
            Child(Child(initializer, "BuildingsLeftCount"), "Text").AddComponent<UnityEngine.UI.Text>();
            initializer.AddComponent<HomeIslands>();
        }

        /// <summary>The island terrain: its root, named as the scene, with the landing points on its south shore.</summary>
        private static GameObject Island(string name)
        {
            var island = new GameObject(name);
            GameObject startPoint = Child(island, "StartPoint");
            for (int i = 0; i < 3; i++)
            {
                GameObject point = Child(startPoint, "StartPoint" + (i + 1));
                point.transform.position = new Vector3(10f + 15f * i, 0f, 4f);
                Child(point, "Sand").AddComponent<SpriteRenderer>();
            }
            return island;
        }

        /// <summary>
        /// Where the battle grid starts (GridCoordinate: 130 x 105 cells of half a unit, x from 0 up, z from 0 down): its
        /// frame is also the one of the island's BuildingLayer and of the troops and bullets, so that the buildings of
        /// the island table (0..50 on x and z) fall inside it.
        /// </summary>
        private static readonly Vector3 GridOrigin = new Vector3(-7.5f, 0f, 51.25f);

        /// <summary>
        /// An attack, replay, scout or visit on the island (Islands.CurrentLanding): the shores and the island ground
        /// take the taps, the island's BuildingLayer holds the buildings and the gunboat's berths, the camera above
        /// shows it all, the battle's managers and "Main" with the scene's script (DetectScene, ResourceIslandScene
        /// or AttackScene) and its battle UI.
        /// </summary>
        private static void Battle(GameObject island)
        {
            foreach (Transform point in island.transform.Find("StartPoint"))
            {
                point.gameObject.AddComponent<BoxCollider>().size = new Vector3(12f, 1f, 2f);
            }
            GameObject ground = Child(island, "IslandCollider");
            ground.transform.position = new Vector3(25f, -0.5f, 27f);
            ground.AddComponent<BoxCollider>().size = new Vector3(50f, 1f, 46f);
            GameObject buildingLayer = Child(island, "BuildingLayer");
            buildingLayer.transform.position = GridOrigin;
            GameObject shipPoint = Child(buildingLayer, "ShipPoint");
            Child(shipPoint, "WarPlayerShipPoint").transform.position = new Vector3(5f, 0f, 2f);
            Child(shipPoint, "WarNpcShipPoint").transform.position = new Vector3(45f, 0f, 2f);

            GameObject camera = MainCamera();
            camera.transform.position = new Vector3(25f, 60f, 25f);
            camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            camera.AddComponent<Islands>().BuildingLayer = buildingLayer;
            new GameObject("TroopRoot").transform.position = GridOrigin;
            new GameObject("BulletRoot").transform.position = GridOrigin;
            var grid = new GameObject("GridCoordinate");
            grid.transform.position = GridOrigin;
            grid.AddComponent<GridCoordinate>();

            new GameObject("FrameManager").AddComponent<FrameManager>();
            new GameObject("BattleManager").AddComponent<BattleManager>();
            new GameObject("ReplayCommondFactory").AddComponent<ReplayCommondFactory>();
            new GameObject("SpecialGameObjects").AddComponent<SpecialGameObjects>();
            new GameObject("BuildingManager").AddComponent<BuildingManager>();
            new GameObject("BoundManager").AddComponent<BoundManager>();
            new GameObject("PathMatrixGenerator").AddComponent<PathMatrixGenerator>();
            new GameObject("NavPathFinder").AddComponent<NavPathFinder>();
            new GameObject("MathManager").AddComponent<MathManager>();
            new GameObject("TroopFactory").AddComponent<TroopFactory>();
            new GameObject("BulletFactory").AddComponent<BulletFactory>();
            new GameObject("TroopDeadEffectFactory").AddComponent<TroopDeadEffectFactory>();

            GameObject uiRoot = UIRoot();
            uiRoot.AddComponent<CommonRoot>();
            uiRoot.AddComponent<DynamicPanelController>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            BattleMain();
        }

        /// <summary>"Main": the scene's script with the battle UI it is wired to.</summary>
        private static void BattleMain()
        {
            var main = new GameObject("Main");
            AttackScene scene;
            switch (Islands.CurrentLanding)
            {
                case LandingType.Detect:
                case LandingType.VisitPlayer:
                    scene = main.AddComponent<DetectScene>();
                    DetectUI((DetectScene)scene);
                    break;
                case LandingType.Resource:
                    scene = main.AddComponent<ResourceIslandScene>();
                    break;
                default:
                    scene = main.AddComponent<AttackScene>();
                    break;
            }
            GameObject attackLayer = Child(main, "AttackScene");
            scene.AttackLayer = attackLayer.AddComponent<Canvas>();
            attackLayer.AddComponent<GraphicRaycaster>();
            scene.BtnRetreat = UguiButton(attackLayer, "BtnRetreat", "T");
            scene.ArmyButtons = new List<Button>();
            for (int i = 0; i < 8; i++)
            {
                scene.ArmyButtons.Add(UguiButton(attackLayer, "ArmyButton" + i, "ITIT"));
            }
            scene.WeaponButtons = new List<Button>();
            for (int i = 0; i < 6; i++)
            {
                scene.WeaponButtons.Add(UguiButton(attackLayer, i == 0 ? "MissileButton" : "WeaponButton" + i, "IIT"));
            }
            scene.TotalEnergyBackground = new List<Image>();
            for (int i = 0; i < 2; i++)
            {
                GameObject energy = Child(attackLayer, "TotalEnergyBackground" + i);
                scene.TotalEnergyBackground.Add(energy.AddComponent<Image>());
                Child(energy, "Text").AddComponent<Text>();
            }
            scene.ArmyIcons = new List<Sprite>();
            for (int i = 0; i < 6; i++)
            {
                scene.ArmyIcons.Add(new Sprite { name = "ArmyIcon" + i });
            }
            GameObject ripple = Child(main, "EffectRipple");
            ripple.AddComponent<NcSpriteAnimation>();
            ripple.SetActive(false);
            scene.EffectRipple = ripple;

            GameObject gameOver = Child(main, "GameOverLayer");
            gameOver.SetActive(false);
            scene.GameOverLayer = gameOver.AddComponent<Canvas>();
            var result = gameOver.AddComponent<GameOverScene>();
            result.Btn_Return = UguiButton(gameOver, "Btn_Return", "T");
            result.ResourcesList = new List<Image>();
            result.ResourceLabeList = new List<Text>();
            for (int i = 0; i < 15; i++)
            {
                GameObject resource = Child(gameOver, "Resource" + i);
                result.ResourcesList.Add(resource.AddComponent<Image>());
                result.ResourceLabeList.Add(Child(resource, "Text").AddComponent<Text>());
            }
            result.TroopsList = new List<Image>();
            result.TroopsLabeList = new List<Text>();
            for (int i = 0; i < 6; i++)
            {
                GameObject troop = Child(gameOver, "Troop" + i);
                result.TroopsList.Add(troop.AddComponent<Image>());
                result.TroopsLabeList.Add(Child(troop, "Text").AddComponent<Text>());
            }
        }

        /// <summary>
        /// The scout's and visit's canvas as DetectScene reads it: the Attack button (its image, then its cost label), the
        /// loot icons (count and bonus labels), the army cards (troop icon, count), the gem bonuses named by their ids (icon
        /// with its count label) and the high-score button, which goes back to the rank list.
        /// </summary>
        private static void DetectUI(DetectScene scene)
        {
            GameObject layer = Child(scene.gameObject, "DetectLayer");
            UguiButton(layer, "BtnAttack", "IT");
            UguiButton(layer, "ButtonHighScore", "").onClick.AddListener(scene.OnButtonHighScoreBoard);
            GameObject icons = Child(layer, "Icons");
            foreach (string icon in new[] { "IconGold", "IconWood", "IconStone", "IconSteel", "IconMedal" }) UguiImage(icons, icon, "TT");
            GameObject army = Child(layer, "ArmyInfo");
            Child(army, "TextNoArmy").AddComponent<Text>();
            scene.ArmyCards = new List<Image>();
            for (int i = 0; i < 8; i++) scene.ArmyCards.Add(UguiImage(army, "ArmyCard" + i, "IT"));
            GameObject bonus = Child(layer, "BonusObjects");
            scene.GemStoneObjects = new List<GameObject>();
            foreach (int gem in new[] { 1000000, 4000001, 4000002, 4000011, 4000021, 4000031, 4000041, 4000012, 4000022, 4000032, 4000042 })
            {
                GameObject gemObject = Child(bonus, gem.ToString());
                UguiImage(gemObject, "Icon", "T");
                gemObject.SetActive(false);
                scene.GemStoneObjects.Add(gemObject);
            }
        }

        /// <summary>A UGUI button with its image and children, one for each letter: I an image, T a label.</summary>
        private static Button UguiButton(GameObject parent, string name, string children)
        {
            return UguiImage(parent, name, children).gameObject.AddComponent<Button>();
        }

        /// <summary>A UGUI image with children, one for each letter: I an image, T a label.</summary>
        private static Image UguiImage(GameObject parent, string name, string children)
        {
            GameObject go = Child(parent, name);
            Image image = go.AddComponent<Image>();
            for (int i = 0; i < children.Length; i++)
            {
                if (children[i] == 'I') Child(go, "Image" + i).AddComponent<Image>();
                else Child(go, "Text" + i).AddComponent<Text>();
            }
            return image;
        }

        /// <summary>The progress bar's tank, which runs from tank_start to tank_end while the next scene loads.</summary>
        private static void CloudTank(GameObject cloud)
        {
            Child(cloud, "tank_start").transform.localPosition = new Vector3(-300f, 0f, 0f);
            Child(cloud, "tank_end").transform.localPosition = new Vector3(300f, 0f, 0f);
            Child(cloud, "tank").AddComponent<UnityEngine.UI.Image>().rectTransform.localPosition = new Vector3(-300f, 0f, 0f);
        }

        /// <summary>
        /// The world map: the camera that shows it (WorldSceneController, CameraOperation), the islands under AllBaseID
        /// (the player's at PlayerBase/Island_1, the others by their map ids) and the NGUI root whose IslandRoot holds
        /// the islands' labels; InputManager takes the touches.
        /// </summary>
        private static void WorldMap()
        {
            GameObject camera = MainCamera();
            camera.GetComponent<Camera>().orthographic = true;
            camera.GetComponent<Camera>().orthographicSize = 2f;
            var world = camera.AddComponent<WorldSceneController>();
            world.ArmyIcon = new Sprite[6];
            for (int i = 0; i < world.ArmyIcon.Length; i++) world.ArmyIcon[i] = new Sprite { name = "ArmyIcon" + i };
            var cameraOperation = camera.AddComponent<CameraOperation>();
            cameraOperation.bound = new Bounds(new Vector3(0f, 1.1f, 0f), new Vector3(24f, 21.2f, 0f));
            cameraOperation.scaleMin = 0.8f;
            cameraOperation.scaleMax = 2f;
            var islands = new GameObject("AllBaseID");
            MapIsland(Child(islands, "PlayerBase"), "Island_1", Vector3.zero);
            int n = 0;
            foreach (IslandConfig config in NetworkDataAcquisition.MapIslandsConfig.MapIslands)
            {
                n++;
                MapIsland(islands, config.Id, new Vector3(2f * (n % 9) - 8f, 2f * (n / 9) + 2f * (n % 2) - 6f, 0f));
            }
            GameObject root = UIRoot();
            root.AddComponent<CommonRoot>();
            root.AddComponent<DynamicPanelController>();
            Child(root, "IslandRoot").AddComponent<IslandRoot>();
            new GameObject("InputManager").AddComponent<InputManager>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
        }

        /// <summary>An island of the map: a collider on layer Island for the touch ray, and the bases DrawMap shows.</summary>
        private static void MapIsland(GameObject parent, string id, Vector3 position)
        {
            GameObject island = Child(parent, id);
            island.transform.localPosition = position;
            island.layer = LayerMask.NameToLayer("Island");
            island.AddComponent<BoxCollider>();
            Child(Child(island, "Body"), "Icon_Ring").SetActive(false);
            foreach (string child in new[] { "EnemyBase", "NpcBase", "BossBase" }) Child(island, child);
            GameObject resourceBase = Child(island, "ResourceBase");
            GameObject user = Child(resourceBase, "User");
            GameObject enemy = Child(resourceBase, "Enemy");
            foreach (string type in new[] { "Gold", "Wood", "Stone", "Iron" })
            {
                Child(user, type + "Resource");
                Child(enemy, type + "Resource2");
            }
        }

        private static GameObject MainCamera()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            return camera;
        }

        /// <summary>NGUI's root with its camera.</summary>
        private static GameObject UIRoot()
        {
            var root = new GameObject("UI Root");
            GameObject camera = Child(root, "Camera");
            camera.AddComponent<Camera>().orthographic = true;
            camera.AddComponent<UICamera>();
            return root;
        }

        /// <summary>A button of the scene, hidden until the script shows it, wired to its handler.</summary>
        private static UIButton Button(GameObject parent, string name, EventDelegate.Callback onClick)
        {
            GameObject go = Child(parent, name);
            go.SetActive(false);
            var button = go.AddComponent<UIButton>();
            EventDelegate.Add(button.onClick, onClick);
            return button;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
