// Stand-in for the Fyber ad SDK, not the real one: only its namespace, which AAManager imports.
namespace FyberPlugin
{
	internal static class FyberStandIn
	{
	}
}
