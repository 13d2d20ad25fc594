// Stands in for the online version check and the store page it leads to. There is never a newer
// version, so ShowPopup is not raised; GoToMarket (a popup's callback) only logs.
using System;
using UnityEngine;

namespace RRPlugin
{
    public class RRVersionCheck : MonoBehaviour
    {
        public static event Action ShowPopup;

        public void CheckVersion(string aPlatform, string aVersionType, string aUrl)
        {
            Debug.Log("RRVersionCheck: " + aPlatform + " " + aVersionType + " at " + aUrl + ": no newer version");
        }

        public void GoToMarket()
        {
            Debug.Log("RRVersionCheck: no store page on this machine");
        }
    }
}
