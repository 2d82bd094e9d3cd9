// Stand-in for the Facebook SDK's Facebook.Unity.ILoginResult: the outcome of a login, with its access token.
namespace Facebook.Unity
{
	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}
}
