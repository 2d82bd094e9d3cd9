/// <summary>
/// Handles a seat's user actions, looking up the table logic by the model's TableGID on each call.
/// Sit reserves this slot. An avatar click moves the table's cloud chat onto this slot when the
/// hero is seated and the chat is on another slot; otherwise it opens a profile and resets the
/// chat. A profile for another player receives the IDs of every other occupied seat (PlayerID &gt;
/// 0), excluding our own.
/// </summary>
public class GameTablePlayerSlotController<TModel> : PlayerSlotController<TModel> where TModel : GameTablePlayerSlotModel
{
	public void Sit()
	{
		Singleton<GameController>.Instance.ReserveSeat(Model.TableGID.Value, Model.SlotID);
	}

	public void OnAvatarClick()
	{
		GameTableLogic gameTableLogic = Singleton<TableManager>.Instance.GetGameTableLogic(Model.TableGID.Value);
		if (gameTableLogic.IsHeroOnTable() && gameTableLogic.ActiveCloudChatSlotID() != Model.SlotID)
		{
			gameTableLogic.UpdateTableCloudChatSlot(Model.PlayerID, Model.SlotID);
			return;
		}
		GoToProfile(gameTableLogic);
		gameTableLogic.UpdateTableCloudChatSlot();
	}

	public void HideCloudChatPanel()
	{
		GameTableLogic gameTableLogic = Singleton<TableManager>.Instance.GetGameTableLogic(Model.TableGID.Value);
		if (gameTableLogic.ActiveCloudChatSlotID() == Model.SlotID)
		{
			gameTableLogic.UpdateTableCloudChatSlot();
		}
	}

	private void GoToProfile(GameTableLogic tableLogic)
	{
		if (Model.PlayerID == Singleton<PlayerManager>.Instance.OurPlayerID.Value)
		{
			Singleton<ViewsManager>.Instance.ShowProfileView();
			return;
		}
		ObservableList<Buddy> tablePlayers = new ObservableList<Buddy>();
		for (int i = 0; i < tableLogic.SlotCount; i++)
		{
			PlayerSlotLogic playerSlotLogic = tableLogic.GetPlayerSlotLogic(i);
			if (playerSlotLogic.PlayerID > 0 && playerSlotLogic.PlayerID != Singleton<PlayerManager>.Instance.OurPlayerID.Value)
			{
				tablePlayers.Add(new Buddy
				{
					ID = playerSlotLogic.PlayerID
				});
			}
		}
		Singleton<ViewsManager>.Instance.ShowProfileView(tablePlayers, PlayersPanelType.TABLE_PLAYERS_PANEL, Model.PlayerID);
	}
}
