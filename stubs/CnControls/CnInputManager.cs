// Stand-in for the CN Controls plug-in's input manager (CnControls): virtual axes and buttons.
// SetAxis and SetButton are the stand-in's own: the host feeds input through them.
using System.Collections.Generic;
using UnityEngine;

namespace CnControls
{
    public static class CnInputManager
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly Dictionary<string, (bool pressed, int frame)> buttons = new Dictionary<string, (bool, int)>();

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        /// <summary>A press or release shows as down or up during the next frame.</summary>
        public static void SetButton(string buttonName, bool pressed)
        {
            if (buttons.TryGetValue(buttonName, out var state) && state.pressed == pressed) return;
            buttons[buttonName] = (pressed, Time.frameCount + 1);
        }

        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0;

        public static bool GetButtonDown(string buttonName) =>
            buttons.TryGetValue(buttonName, out var s) && s.pressed && s.frame == Time.frameCount;

        public static bool GetButtonUp(string buttonName) =>
            buttons.TryGetValue(buttonName, out var s) && !s.pressed && s.frame == Time.frameCount;
    }
}
