/// <summary>
/// Lists preset chat phrases; the first six carry a HERO prefix and the last four a PLAYER prefix.
/// </summary>
public enum CloudChatMessage
{
    CLOUD_CHAT_HERO_NICE_HAND,
    CLOUD_CHAT_HERO_NEVER_LUCKY,
    CLOUD_CHAT_HERO_EASY_MONEY,
    CLOUD_CHAT_HERO_I_BLUFFED,
    CLOUD_CHAT_HERO_GOOD_FOLD,
    CLOUD_CHAT_HERO_SO_SICK,
    CLOUD_CHAT_PLAYER_THANKS_FOR_THE_CHIPS,
    CLOUD_CHAT_PLAYER_I_WILL_GET_YOU,
    CLOUD_CHAT_PLAYER_SO_LUCKY,
    CLOUD_CHAT_PLAYER_MOVE_IT
}
