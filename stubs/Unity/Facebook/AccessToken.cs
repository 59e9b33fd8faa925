// Stand-in for the Facebook SDK's AccessToken.
using System;

namespace Facebook.Unity
{
	/// <summary>
	/// Holds only the token, user id and expiry.
	/// </summary>
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; set; }

		public AccessToken(string tokenString, string userId, DateTime expirationTime)
		{
			TokenString = tokenString;
			UserId = userId;
			ExpirationTime = expirationTime;
		}

		public string TokenString { get; }
		public string UserId { get; }
		public DateTime ExpirationTime { get; }
	}
}
