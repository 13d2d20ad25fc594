/*
 * The application calls that the plugin layer routes: scene loading and network reachability.
 */
using UnityEngine;

namespace RRPlugin
{
    public static class RRApplication
    {
        public static NetworkReachability internetReachability
        {
            get { return Application.internetReachability; }
        }

        public static void LoadScene(string aSceneName)
        {
            Application.LoadLevel(aSceneName);
        }
    }
}
