using System.Linq;
using UnityEngine;
using VelveNo.DDay.DataModels;

namespace DDay.Tests
{
    /// <summary>What the user touches on the screen and what the game shows there: taps, drags, warnings, dialogs.</summary>
    public sealed partial class Game
    {
        /// <summary>Where the main camera shows the world position on the screen.</summary>
        public Vector3 ScreenPoint(Vector3 world)
        {
            Vector3 point = Camera.main.WorldToScreenPoint(world);
            // The depth the camera gives is dropped, so points compare as screen positions and
            // Vector3.Distance between two of them is a distance in pixels.
            point.z = 0f;
            return point;
        }

        /// <summary>Where the object of the island is shown on the screen.</summary>
        public Vector3 ScreenPoint(InteractController item)
        {
            return ScreenPoint(item.transform.position);
        }

        /// <summary>Where a grid cell of the island is shown on the screen.</summary>
        public Vector3 ScreenPoint(Point cell)
        {
            // Half a unit along x and z aims at the middle of the cell rather than at the position
            // ConvertPointToPosition gives for it.
            return ScreenPoint(Helper.ConvertPointToPosition(cell) + new Vector3(0.5f, 0f, 0.5f));
        }

        /// <summary>The user taps the screen where the world position is shown: pressed one frame, released the next.</summary>
        public void Tap(Vector3 world)
        {
            Vector3 screen = ScreenPoint(world);
            // Press and release fall in separate frames, so the game sees a down and then an up.
            Input.SetMouseButton(0, true, screen);
            Engine.Step();
            Input.SetMouseButton(0, false, screen);
            Engine.Step();
        }

        /// <summary>The user drags from one screen point to another.</summary>
        public void Drag(Vector3 from, Vector3 to)
        {
            Input.SetMouseButton(0, true, from);
            // The pauses let the game register the press before the move, and the drop after the
            // release.
            Wait(0.1);
            Input.mousePosition = to;
            Wait(0.1);
            Input.SetMouseButton(0, false, to);
            Wait(0.2);
        }

        /// <summary>The messages the game's warning canvas has shown so far.</summary>
        public string[] Warnings
        {
            // Inactive texts are included, so messages already hidden again still count.
            get { return GlobalContext.WaringMessager.GetComponentsInChildren<UnityEngine.UI.Text>(true).Select(t => t.text).ToArray(); }
        }

        /// <summary>Runs frames until the warning canvas has shown that message.</summary>
        public bool Warned(string text, double seconds = 10)
        {
            return Run(() => Warnings.Contains(text), seconds);
        }

        /// <summary>The confirmation dialog, when it is shown.</summary>
        public ConfirmCanvasController Confirmation
        {
            get
            {
                ConfirmCanvasController confirm = ConfirmCanvasController._controller;
                // The controller outlives its dialog; an inactive one counts as not shown.
                return confirm != null && confirm.gameObject.activeSelf ? confirm : null;
            }
        }

        /// <summary>Clicks the button of a canvas the game showed (Prefabs/New/...Canvas: Frame/Button).</summary>
        public void ClickCanvasButton(GameObject canvas)
        {
            // Transform.Find gives null for a missing path, so a canvas without Frame/Button
            // throws here.
            canvas.transform.Find("Frame/Button").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }
    }
}
