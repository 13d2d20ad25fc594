/*
 * This build's identity, as the crash reports name it.
 */
namespace RR_BuildInfo
{
    public class RRBuildInfo
    {
        private static readonly RRBuildInfo s_info = new RRBuildInfo();

        public readonly string GameVersion = "1.0";

        public static RRBuildInfo GetInfo()
        {
            return s_info;
        }
    }
}
