public class GameController : Singleton<GameController>
{
	public static void Quit()
	{
		#if UNITY_EDITOR
		UnityEditor.EditorApplication.isPlaying = false;
        #else
        UnityEngine.Application.Quit();
		#endif
	}

	public void ReserveTable(int tableId)
	{
		Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendUserCommandMessage(UserCommandType.EUCMD_RESERVE_RANDOM_SEAT, tableId);
	}

	public void ReserveSeat(string tableGID,int seat)
	{
		Singleton<ConnectionManager>.Instance.GetTableConnection(tableGID).SendButtonClickedMessage(TablePlayerActionSourceType.GAME, TablePlayerActionType.SIT_DOWN, seat);
	}

	public void Exit()
	{
		Singleton<ConnectionManager>.Instance.Exit();
	}
}
