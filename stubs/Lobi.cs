// Stand-in for the Lobi SDK (community and play-recording service): it records what was asked of it.
using System;
using System.Collections.Generic;

namespace Kayac.Lobi.SDK
{
    public static class LobiCoreBridge
    {
        public static readonly List<string> Asked = new List<string>();

        public static void OpenLobi() { Ask("OpenLobi"); }

        internal static void Ask(string call)
        {
            Asked.Add(call);
            Console.WriteLine("[lobi] " + call);
        }
    }

    public static class LobiRecBridge
    {
        public static void PresentLobiPlay() { LobiCoreBridge.Ask("PresentLobiPlay"); }
    }
}
