// Replacement for the standard assets' CrossPlatformInputManager: the axes that the on-screen
// joystick sets.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static float GetAxis(string name)
        {
            float value;
            return axes.TryGetValue(name, out value) ? value : 0f;
        }

        // Called by the on-screen joystick; here, by the host.
        public static void SetAxis(string name, float value)
        {
            axes[name] = value;
        }
    }
}
