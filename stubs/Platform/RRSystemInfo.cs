// Stands in for the platform's device id query.
using UnityEngine;

namespace RRPlugin
{
    public static class RRSystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return SystemInfo.deviceUniqueIdentifier; }
        }
    }
}
