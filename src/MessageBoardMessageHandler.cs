using System.IO;
using UnityEngine;

/// <summary>
/// IGM_MESSAGE_BOARD: a dealer's text for the table (who won, what was shown). Payload: string.
/// </summary>
public class MessageBoardMessageHandler : TableConnectionMessageHandler
{
    public MessageBoardMessageHandler(TableConnection tableConnection)
        : base(tableConnection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        string message = reader.ReadUTFString();
        Debug.Log("Table " + GameTableLogic.TableGID + ": " + message);
    }
}
