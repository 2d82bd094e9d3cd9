/// <summary>
/// Distinguishes inviting a player to a table from inviting an offline player.
/// </summary>
public enum PlayerInviteType
{
    INVITE_TO_TABLE,
    INVITE_OFFLINE_PLAYER
}
