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
                    new GameObject("AndroidManager").AddComponent<AndroidManager>();
                    break;
                case "LoadingCloud":
                    var cloudRoot = new GameObject("LoadingCloudRoot");
                    GameObject cloud = Child(cloudRoot, "LoadingCloud");
                    cloud.AddComponent<LoadingCloud>().Root = cloudRoot;
                    // The progress bar's tank runs from tank_start to tank_end while the next scene loads.
                    Child(cloud, "tank_start").transform.localPosition = new Vector3(-300f, 0f, 0f);
                    Child(cloud, "tank_end").transform.localPosition = new Vector3(300f, 0f, 0f);
                    Child(cloud, "tank").AddComponent<UnityEngine.UI.Image>().rectTransform.localPosition = new Vector3(-300f, 0f, 0f);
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
                    break;
                case "newplayerbase":
                case "newnpcbase":
                    Island(name);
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
