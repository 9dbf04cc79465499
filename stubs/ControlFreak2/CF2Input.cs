// Stand-in for Control Freak 2 (ControlFreak2): the touch-input front end the player and menus read;
// the host presses buttons and sets axes instead of a touch screen.
using System.Collections.Generic;
using UnityEngine;

namespace ControlFreak2
{
    public static class CF2Input
    {
        static readonly Dictionary<string, int> pressedFrames = new Dictionary<string, int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        static CF2Input()
        {
            activeRig = new InputRig();
            EngineHost.Resetting += () =>
            {
                pressedFrames.Clear();
                axes.Clear();
                activeRig = new InputRig();
            };
        }

        public static InputRig activeRig { get; private set; }

        public static bool GetButtonDown(string name)
        {
            return pressedFrames.TryGetValue(name, out int frame) && frame == Time.frameCount;
        }

        public static float GetAxis(string name)
        {
            return axes.TryGetValue(name, out float value) ? value : 0f;
        }

        // Host side: the button reads as pressed during the next frame only.
        public static void Press(string button)
        {
            pressedFrames[button] = Time.frameCount + 1;
        }

        // Host side: the axis keeps its value until set again.
        public static void SetAxis(string name, float value)
        {
            axes[name] = value;
        }
    }

    public class InputRig
    {
        public bool touchControlsShown = true;

        public void ShowOrHideTouchControls(bool show, bool skipAnim = false)
        {
            touchControlsShown = show;
        }
    }
}
