// Stand-in for the Standard Assets' cross-platform input: virtual axes that the host sets.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0;

        public static void SetAxis(string name, float value) => axes[name] = value;
    }
}
