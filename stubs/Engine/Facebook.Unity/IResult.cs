// Stand-in for the Facebook SDK's Facebook.Unity.IResult: the outcome of a call.
namespace Facebook.Unity
{
	public interface IResult
	{
		bool Cancelled { get; }

		string Error { get; }
	}
}
