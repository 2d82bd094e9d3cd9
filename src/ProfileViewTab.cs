/// <summary>
/// Page indices of the career view, passed to ViewsManager.ShowProfileView(int).
/// </summary>
public static class ProfileViewTab
{
    public const int COLLECTIONS = 1;
    public const int VIP_BENEFITS = 2;
}
