/// <summary>
/// Holds a login together with a hashed password string.
/// </summary>
public struct LoginData
{
    public string Login;
    public string HashedPassword;
}
