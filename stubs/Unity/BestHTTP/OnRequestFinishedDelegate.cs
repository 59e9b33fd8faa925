// Stand-in for BestHTTP's OnRequestFinishedDelegate: response is null when the request failed.
namespace BestHTTP
{
	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
}
