// Stand-in for the Facebook SDK's ILoginResult and the result object the login hands back.
namespace Facebook.Unity
{
	public interface ILoginResult
	{
		AccessToken AccessToken { get; }
		bool Cancelled { get; }
	}

	class LoginResult : ILoginResult
	{
		public LoginResult(AccessToken token)
		{
			AccessToken = token;
		}

		public AccessToken AccessToken { get; }

		public bool Cancelled
		{
			get { return AccessToken == null; }
		}
	}
}
