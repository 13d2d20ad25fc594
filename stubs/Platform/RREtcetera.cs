// Stands in for the device-kind queries of the platform (TV boxes, tablets): this machine is
// none of them, but a Fire TV when the engine stand-in's device model is one of Amazon's (AFT...).
namespace RRPlugin
{
    public static class RREtcetera
    {
        public static bool IsAmazonFireTV()
        {
            return UnityEngine.SystemInfo.deviceModel.StartsWith("AFT");
        }

        public static bool IsGoogleTV()
        {
            return false;
        }

        public static bool IsLargeDevice()
        {
            return false;
        }
    }
}
