// Stand-in for Unity Ads (UnityEngine.Advertisements): no network; showing an ad prints a line.
using System;

namespace UnityEngine.Advertisements {

    public static class Advertisement {
        static bool initialized;

        public static bool isSupported => true;

        public static void Initialize(string gameId, bool testMode) {
            initialized = true;
        }

        public static bool IsReady() {
            return initialized;
        }

        public static void Show() {
            Console.WriteLine("ad shown");
        }
    }
}
