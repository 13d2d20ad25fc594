// Stands in for the device-kind queries of the platform (TV boxes, tablets): this machine is
// none of them.
namespace RRPlugin
{
    public static class RREtcetera
    {
        public static bool IsAmazonFireTV()
        {
            return false;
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
