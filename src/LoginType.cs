/// <summary>
/// Login methods, with None as the default zero value.
/// </summary>
public enum LoginType
{
    None,
    GarvoTia,
    Facebook,
    Guest,
    Google,
}
