// Stand-in for the Facebook SDK's Facebook.Unity.AccessToken: the token of the signed-in user.
namespace Facebook.Unity
{
	public class AccessToken
	{
		internal AccessToken(string tokenString)
		{
			TokenString = tokenString;
		}

		/// <summary>The token of the current login, or null when nobody is logged in.</summary>
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
	}
}
