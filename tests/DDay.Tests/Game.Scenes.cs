using System;
using GameServer;
using UnityEngine;

namespace DDay.Tests
{
    /// <summary>Where the game is and the ways it goes between its scenes: through Loading, through the cloud, over the map.</summary>
    public sealed partial class Game
    {
        /// <summary>The home island is shown with its HUD, logged in, with no loading screen and no cloud.</summary>
        public static bool AtHome
        {
            get
            {
                // Every part must hold at once: the scene name alone is already true while the
                // island is still loading, and a Loading object or the cloud still present means a
                // change of scene is under way.
                return Application.loadedLevelName == "HomeIslands" && Islands.IsLoad && MainUIPanel.Instance != null
                    && NetworkDataAcquisition.Progress >= 1f && GlobalContext.Current.LoginGame
                    && GlobalContext.DDayNetClient.ClientStatus == ClientStatus.Login
                    && UnityEngine.Object.FindObjectOfType<Loading>() == null && LoadingCloud.Instance == null;
            }
        }

        /// <summary>The world map is drawn, its panels are loaded and the cloud is gone.</summary>
        public static bool AtWorldMap
        {
            get
            {
                return Application.loadedLevelName == "WorldMap2D" && WorldMapUIPanel.Instance != null && WorldUIPanel.Instance != null
                    && WorldLogPanel.Instance != null && LoadingCloud.Instance == null;
            }
        }

        /// <summary>Runs frames until the game is at the home island.</summary>
        public bool RunUntilHome(double seconds = 30)
        {
            return Run(() => AtHome, seconds);
        }

        /// <summary>Runs frames until the game has loaded its Loading scene again and then shows the home island.</summary>
        public bool RunThroughLoadingToHome(double seconds = 30)
        {
            // The Loading scene is waited for first; otherwise the home island shown before the
            // reload began would satisfy AtHome at once. Each wait has its own limit, so the whole
            // can take twice the seconds.
            return Run(() => Application.loadedLevelName == "Loading", seconds) && RunUntilHome(seconds);
        }

        /// <summary>Starts loading the game anew from the server through its Loading scene, as the game's own recovery paths do (progress 0).</summary>
        public static void StartReload()
        {
            // With progress at 0, AtHome stays false until the Loading scene has fetched the
            // player again and brought progress back to 1.
            NetworkDataAcquisition.Progress = 0;
            Islands.CurrentLanding = LandingType.Home;
            Application.LoadLevel("Loading");
        }

        /// <summary>Loads the game anew through its Loading scene (StartReload) and waits for the home island with the rank lists it asks for.</summary>
        public bool ReloadHome()
        {
            StartReload();
            return RunThroughLoadingToHome()
                && Run(() => GlobalContext.Current.GlobalRankList != null && GlobalContext.Current.LocalRankList != null);
        }

        /// <summary>
        /// Loads the home island anew through the loading cloud, from wherever the game is, as the detect panel's way home
        /// does (no visit, no fight start left for the cloud), and waits for it.
        /// </summary>
        public bool HomeThroughCloud()
        {
            // Cleared so that nothing left from a fight or a visit runs when the cloud finishes.
            // IsLoad is set false so AtHome waits for the island to load anew rather than passing
            // on the island already shown.
            LoadingCloud.callback = null;
            AttackScene.IsVisitOtherUser = false;
            GlobalContext.Current.IsIsland = false;
            GlobalContext.Current.LoadName = string.Empty;
            Islands.CurrentLanding = LandingType.Home;
            Islands.IsLoad = false;
            LoadingCloud.NextScene = "HomeIslands";
            Application.LoadLevelAsync("LoadingCloud");
            return Travel(() => AtHome, 30);
        }

        /// <summary>
        /// Runs frames through a scene change until the condition holds. The cloud's tank takes five seconds to cross
        /// the screen, so the game's clock runs five times as fast meanwhile.
        /// </summary>
        public bool Travel(Func<bool> until, double seconds = 20)
        {
            // The old scale is put back in the finally, also when Run throws, so later waits are
            // not sped up.
            float scale = Time.timeScale;
            Time.timeScale = 5f;
            try
            {
                return Run(until, seconds);
            }
            finally
            {
                Time.timeScale = scale;
            }
        }

        /// <summary>Opens the world map from the home island with the HUD's map button.</summary>
        public bool OpenWorldMap()
        {
            if (AtWorldMap) return true;
            // The map button is on the home island's HUD, so the game must be home first.
            if (!GoHome()) return false;
            MainUIPanel.Instance.OnBtnMap();
            return Travel(() => AtWorldMap);
        }

        /// <summary>
        /// Goes back to the home island as the user does: from the map with its home button, from an island's view with
        /// its way back (to the map first when it leads there); from anywhere else (a fight) through the cloud.
        /// </summary>
        public bool GoHome()
        {
            if (AtHome) return true;
            if (!AtWorldMap)
            {
                if (DetectUIPanel.Instance != null) DetectUIPanel.Instance.OnBtnBackToWorld();
                else if (ResourceIslandUIPanel.Instance != null) ResourceIslandUIPanel.Instance.OnBtnBackToWorld();
                else return HomeThroughCloud();
                // A way back can lead straight home as well as to the map, so either ends the
                // wait.
                if (!Travel(() => AtWorldMap || AtHome)) return false;
                if (AtHome) return true;
            }
            WorldUIPanel.Instance.OnBtnMap();
            return Travel(() => AtHome);
        }
    }
}
