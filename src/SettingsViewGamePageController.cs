/*
 * Handles the game settings page buttons for the table named by Model.TableGID, working through
 * table and connection singletons. Leaving opens a close-table window or disconnects, then
 * navigates back. Stand-up or sit-out sends a toggle message and flips the stored toggle flag. The
 * HSM button writes the client setting and forwards it to the table. Rebuy sends an add-money
 * action.
 */
using UnityEngine;

public class SettingsViewGamePageController : Controller<SettingsViewGamePageModel>
	{
		#region Public Methods

		public void LeaveTable(bool active)
		{
			string tableGid = Model.TableGID;
			GameTableLogic logic = Singleton<TableManager>.Instance.GetGameTableLogic(tableGid);
			if (logic != null)
            {
				HeroTournamentState heroTournamentState = Singleton<TournamentsManager>.Instance.GetHeroTournamentState(logic.TournamentID);
				// A confirmation window is shown only when the hero is seated and not in a
				// finished tournament; a null tournament state counts as not finished. Otherwise
				// the table connection is dropped.
				if (logic.IsHeroOnTable() && (heroTournamentState == null || heroTournamentState.Status != TournamentPlayerStatus.FINISHED))
				{
					ShowCloseTable(tableGid);
				}
				else
				{
					Singleton<ConnectionManager>.Instance.DisconnectFromTable(tableGid);
				}
			}

			// The view navigates back in every case, even when no table logic is found.
			Singleton<ViewsManager>.Instance.GoBack();
		}

		public void StandUpNextHand(bool active)
		{
			LeaveTableActionType	actionType	= Model.Data.ActionType;
			TablePlayerActionType		buttonType;
			// Any action type other than SIT_OUT_NEXT_HAND maps to the stand-up message.
			if(actionType != LeaveTableActionType.SIT_OUT_NEXT_HAND)
			{
				buttonType					= TablePlayerActionType.STAND_UP_NEXT_HAND;
			}
			else
			{
				buttonType					= TablePlayerActionType.SIT_OUT_NEXT_HAND;
			}

			// Sends 1 when turned on and 0 when turned off, when the table is still connected.
			Singleton<ConnectionManager>.Instance.GetTableConnection(Model.TableGID)?.SendButtonClickedMessage(TablePlayerActionSourceType.GAME, buttonType, active ? 1 : 0);

			Model.Data.LeaveTableNextHandToggledOn = !Model.Data.LeaveTableNextHandToggledOn;

			Singleton<EFGameStop>.Instance.UpdateSourceData(Singleton<TableManager>.Instance.TableIDFromTableGID(Model.TableGID), buttonType, active);
		}

		public void UpdateHSMStatus(bool active)
		{
			Singleton<ClientSettingsService>.Instance.HSMActive.Value = active;

			TableConnection tableConnection = Singleton<ConnectionManager>.Instance.GetTableConnection(Model.TableGID);
			if(tableConnection != null)
			{
				tableConnection.SetHandStrengthMeter(active);
			}
		}

		public void Rebuy(bool active)
		{
			TableConnection tableConnection = Singleton<ConnectionManager>.Instance.GetTableConnection(Model.TableGID);
			if(tableConnection != null)
			{
				// When the table has no connection, rebuy does nothing, not even navigating back.
				Singleton<ConnectionManager>.Instance.GetTableConnection(Model.TableGID).SendButtonClickedMessage(TablePlayerActionSourceType.GAME, TablePlayerActionType.ADD_MONEY, 0);

				Singleton<ViewsManager>.Instance.GoBack();
			}
		}

		#endregion

		#region Private Methods

		private void ShowCloseTable(string tableGID)
		{
			IWindow window = Singleton<WindowViewFactory>.Instance.CreateCloseTableWindow(tableGID);
			Singleton<WindowsManager>.Instance.ShowWindow(window, tableGID);
		}

		#endregion
	}
