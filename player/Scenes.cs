using UnityEngine;
using UnityEngine.EventSystems;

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
                    MainCamera().AddComponent<Islands>();
                    new GameObject("Initializer").AddComponent<HomeIslands>();
                    GameObject homeRoot = UIRoot();
                    homeRoot.AddComponent<CommonRoot>();
                    homeRoot.AddComponent<DynamicPanelController>();
                    new GameObject("EventSystem").AddComponent<EventSystem>();
                    new GameObject("NewerGuideManager").AddComponent<NewerGuideManager>();
                    new GameObject("AndroidManager").AddComponent<AndroidManager>();
                    break;
                case "newplayerbase":
                case "newnpcbase":
                    Island(name);
                    if (Islands.CurrentLanding != LandingType.Home) Landing();
                    break;
                case "WorldMap2D":
                    WorldMap();
                    new GameObject("AndroidManager").AddComponent<AndroidManager>();
                    break;
            }
        }

        /// <summary>The island terrain: its root, named as the scene, with the landing points.</summary>
        private static void Island(string name)
        {
            var island = new GameObject(name);
            GameObject startPoint = Child(island, "StartPoint");
            for (int i = 0; i < 3; i++)
            {
                Child(Child(startPoint, "Point" + i), "Sand").AddComponent<SpriteRenderer>();
            }
        }

        /// <summary>
        /// An island shown on its own (not the home island loaded under HomeIslands): the camera that draws it, "Main" with
        /// the scene script of the landing (scouting and visits: DetectScene, the own resource island: ResourceIslandScene,
        /// fights and replays: AttackScene) and the NGUI root for its panels.
        /// </summary>
        private static void Landing()
        {
            MainCamera().AddComponent<Islands>();
            var main = new GameObject("Main");
            switch (Islands.CurrentLanding)
            {
                case LandingType.Detect:
                case LandingType.VisitPlayer:
                    main.AddComponent("DetectScene");
                    break;
                case LandingType.Resource:
                    main.AddComponent<ResourceIslandScene>();
                    break;
                default:
                    main.AddComponent<AttackScene>();
                    break;
            }
            GameObject root = UIRoot();
            root.AddComponent<CommonRoot>();
            root.AddComponent<DynamicPanelController>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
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
