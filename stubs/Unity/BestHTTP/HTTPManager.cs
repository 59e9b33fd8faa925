// Stand-in for BestHTTP's HTTPManager.
using System;

namespace BestHTTP
{
	public static class HTTPManager
	{
		public static HTTPRequest SendRequest(string url, OnRequestFinishedDelegate callback)
		{
			return new HTTPRequest(new Uri(url), HTTPMethods.Get, callback).Send();
		}
	}
}
