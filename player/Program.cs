using System;
using System.Globalization;
using UnityEngine;

namespace DDay.Player
{
    /// <summary>Starts the game at its first scene and runs the player loop until it quits or the given seconds pass.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            double seconds = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : double.MaxValue / 2;
            Engine.SceneLoader = Scenes.Load;
            Engine.Start("Loading");
            Engine.RunUntil(null, TimeSpan.FromSeconds(Math.Min(seconds, TimeSpan.MaxValue.TotalSeconds / 2)));
            return 0;
        }
    }
}
