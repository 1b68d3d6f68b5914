using System;
using System.Globalization;
using UnityEngine;

namespace DDay.Player
{
    /// <summary>
    /// Starts the game at its first scene and runs the player loop until it quits or the given seconds pass.
    /// Usage: DDay.Player [seconds] [--guest]; with --guest the user takes the guest login when the game offers it.
    /// As Unity does when its player stops, the process ends with the loop, whatever threads the game left running.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            double seconds = args.Length > 0 && args[0] != "--guest" ? double.Parse(args[0], CultureInfo.InvariantCulture) : 1e9;
            bool guest = Array.IndexOf(args, "--guest") >= 0;
            Engine.SceneLoader = Scenes.Load;
            Engine.Start("Loading");
            Engine.RunUntil(() =>
            {
                GameObject guestButton = guest ? GameObject.Find("UI Root/GuestBtn") : null;
                if (guestButton != null) guestButton.GetComponent<UIButton>().OnClick();
                return false;
            }, TimeSpan.FromSeconds(seconds));
            Environment.Exit(0);
            return 0;
        }
    }
}
