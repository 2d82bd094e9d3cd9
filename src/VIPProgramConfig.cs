/// <summary>
/// One level of the VIP program config. The client only counts the levels (VIPManager.Configs).
/// </summary>
public class VIPProgramConfig
{
}
