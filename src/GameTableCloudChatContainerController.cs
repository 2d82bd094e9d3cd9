/// <summary>
/// Turns cloud chat actions into effects on one table. Sending looks up the table connection for
/// Model.TableGID and sends the chosen message's key string from our player to
/// Model.MessageToPlayerID. It then reports the same string to analytics and closes the panel.
/// Hiding asks the table logic for Model.TableGID to update its cloud chat slot with -1, -1.
/// </summary>
public class GameTableCloudChatContainerController<TModel> : Controller<TModel> where TModel : GameTableCloudChatContainerModel
{
    public void HideCloudChatPanel()
    {
        // Both arguments are -1; the view treats a negative ActiveSlotID as no seat selected.
        Singleton<TableManager>.Instance.GetGameTableLogic(Model.TableGID).UpdateTableCloudChatSlot(-1, -1);
    }

    public void SendCloudChatMessage(CloudChatMessage messageType)
    {
        Singleton<ConnectionManager>.Instance.GetTableConnection(Model.TableGID).SendCloudChatMessage(Singleton<PlayerManager>.Instance.OurPlayerID.Value, Model.MessageToPlayerID, GetMessage(messageType));
        Singleton<AnalyticsManager>.Instance.Send(Singleton<EFSocial>.Instance.CreateSocialTableChatEvent(GetMessage(messageType)));
        // Closing comes last, after the send and analytics calls have been made.
        HideCloudChatPanel();
    }

    /// <summary>
    /// Gives the key string for a message type. Any type not listed gives an empty string, and that
    /// empty string is still sent and reported.
    /// </summary>
    private string GetMessage(CloudChatMessage messageType)
    {
        switch (messageType)
        {
            case CloudChatMessage.CLOUD_CHAT_HERO_NICE_HAND:
                return "NiceHand";
            case CloudChatMessage.CLOUD_CHAT_HERO_NEVER_LUCKY:
                return "NeverLucky";
            case CloudChatMessage.CLOUD_CHAT_HERO_EASY_MONEY:
                return "EasyMoney";
            case CloudChatMessage.CLOUD_CHAT_HERO_I_BLUFFED:
                return "IBluffed";
            case CloudChatMessage.CLOUD_CHAT_HERO_GOOD_FOLD:
                return "GoodFold";
            case CloudChatMessage.CLOUD_CHAT_HERO_SO_SICK:
                return "SoSick";
            case CloudChatMessage.CLOUD_CHAT_PLAYER_THANKS_FOR_THE_CHIPS:
                return "ThanksForTheChips";
            case CloudChatMessage.CLOUD_CHAT_PLAYER_I_WILL_GET_YOU:
                return "IWillGetYou";
            case CloudChatMessage.CLOUD_CHAT_PLAYER_SO_LUCKY:
                return "SoLucky";
            case CloudChatMessage.CLOUD_CHAT_PLAYER_MOVE_IT:
                return "MoveIt";
            default:
                return string.Empty;
        }
    }
}
