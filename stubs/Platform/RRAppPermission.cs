// Stands in for the device's permission prompts: every permission is granted.
using UnityEngine;

namespace RRPlugin
{
    public enum RRAppPermissionType
    {
        PERMISSION_READ_PHONE_STATE,
        PERMISSION_WRITE_EXTERNAL_STORAGE,
        LocationAccess
    }

    public static class RRAndroidAppPermission
    {
        public static void StartPermissionCheck()
        {
        }
    }

    public class RRAppPermission
    {
        public bool IsPermitted(RRAppPermissionType aPermission)
        {
            return true;
        }

        public void AskPermission(RRAppPermissionType aPermission)
        {
            Debug.Log("RRAppPermission: " + aPermission + " granted");
        }
    }
}
