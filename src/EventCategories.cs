/// <summary>
/// Category strings attached to tracked events, one lowercase constant per area of the app. Because
/// they are const fields, their values are compiled into each caller, so changing a value needs
/// every user rebuilt.
/// </summary>
public static class EventCategories
{
    public const string PRELOADER = "preloader";
    public const string GAME_PREPARATION = "game_preparation";
    public const string SHOP = "shop";
    public const string GAME = "game";
    public const string SETTINGS = "settings";
    public const string VIEW = "view";
    public const string GAME_STOP = "game_stop";
    public const string DEBUG = "debug";
    public const string SOCIAL = "social";
    public const string BONUS = "bonus";
    public const string TUTORIAL = "tutorial";
    public const string LOGIN = "login";
    public const string NOTIFICATION = "notification";
}
