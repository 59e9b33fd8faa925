// Stand-in for BestHTTP's HTTPCacheService: there is no cache to clear.
namespace BestHTTP.Caching
{
	public static class HTTPCacheService
	{
		public static void BeginClear()
		{
		}
	}
}
