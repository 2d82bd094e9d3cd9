/*
 * After base handling, deserializes the bonus details from the message body and passes them to the
 * bonus manager.
 */
using System.IO;

public class BonusReceivedMessageHandler : MessageHandler
{
    public BonusReceivedMessageHandler(Connection connection) : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);
        BonusInfo bonusInfo = new BonusInfo();
        bonusInfo.Deserialize(reader);
        Singleton<BonusManager>.Instance.HandleBonus(bonusInfo);
    }
}
