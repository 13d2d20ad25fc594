// Stands in for Prime31's REST kit namespace, which the leaderboards screen imports but uses
// nothing from (a namespace reaches other assemblies only with a type in it).
namespace P31RestKit
{
	internal static class Empty
	{
	}
}
