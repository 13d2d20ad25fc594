// Stands in for the DeltaDNA analytics SDK. The game imports its namespace and calls nothing in it;
// its analytics go through the plugin layer (stubs/Platform/RRAnalytics).
namespace DeltaDNA
{
    public class DDNA
    {
    }
}
