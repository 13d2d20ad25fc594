// Stands in for the online crash-report service: enabling it is logged.
using UnityEngine;

namespace RRPlugin
{
    public static class RRCrashReporting
    {
        public static void Enable(string aProjectId, string aGameVersion, string aDeviceId)
        {
            Debug.Log("RRCrashReporting: enabled for " + aProjectId + ", version " + aGameVersion + ", device " + aDeviceId);
        }
    }
}
