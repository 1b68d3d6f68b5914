using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace DDay.Player
{
    /// <summary>
    /// Starts the game at its first scene and runs the player loop until it quits or the given seconds pass.
    /// Usage: DDay.Player [seconds] [--guest]; with --guest the user takes the guest login when the game offers it.
    /// As Unity does when its player stops, the process ends with the loop, whatever threads the game left running.
    /// There is no screen: when the home island is first shown, its buildings are written to the log instead.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            double seconds = args.Length > 0 && args[0] != "--guest" ? double.Parse(args[0], CultureInfo.InvariantCulture) : 1e9;
            bool guest = Array.IndexOf(args, "--guest") >= 0;
            Engine.SceneLoader = Scenes.Load;
            Engine.Start("Loading");
            bool shown = false;
            Engine.RunUntil(() =>
            {
                GameObject guestButton = guest ? GameObject.Find("UI Root/GuestBtn") : null;
                if (guestButton != null) guestButton.GetComponent<UIButton>().OnClick();
                if (!shown && Application.loadedLevelName == "HomeIslands" && NetworkDataAcquisition.Progress >= 1f)
                {
                    shown = true;
                    ShowHomeIsland();
                }
                return false;
            }, TimeSpan.FromSeconds(seconds));
            Environment.Exit(0);
            return 0;
        }

        private static void ShowHomeIsland()
        {
            UserBase user = NetworkDataAcquisition.LogonUserJson.UserBase;
            Debug.Log(string.Format(CultureInfo.InvariantCulture, "Home island of {0} (level {1}): gold {2}, wood {3}, stone {4}, iron {5}, diamonds {6}",
                user.UserName, user.Level, user.Gold, user.Wood, user.Stone, user.Iron, user.Diamonds));
            foreach (InteractController item in Islands.buildingList.Where(b => b != null))
            {
                Debug.Log(string.Format(CultureInfo.InvariantCulture, "  {0}, level {1}, at {2},{3}",
                    item.name, item.Properties.CoreJson.Level, item.GridPoint.X, item.GridPoint.Y));
            }
        }
    }
}
