/*
 * Reads a poker board snapshot from the rest of the message and applies it to the game logic of
 * the table connection this handler belongs to.
 */
using Messages;
using System.IO;
using UnityEngine;

public class BoardDataMessageHandler : TableConnectionMessageHandler
{
    public BoardDataMessageHandler(TableConnection tableConnection) : base(tableConnection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);
        var message = new PokerBoardData();
        message.Deserialize(reader);

        GameTableLogic.UpdateFromPokerBoardData(message);
    }
}
