/// <summary>
/// Forwards the raw payload unparsed to the A/B test manager; the connection and command arguments
/// are ignored.
/// </summary>
public class ABTestsMessageHandler
{
	public static void Execute(Connection connection, string command, string payload)
	{
		Singleton<ABTestManager>.Instance.UpdateMobileABtests(payload);
	}
}
