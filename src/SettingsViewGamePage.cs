using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game page: leave table, rebuy, leave or sit out next hand, and hand strength meter, plus a
/// contextual offer showing the current table's buy-in.
/// </summary>
public class SettingsViewGamePage : SettingViewPageBase<SettingsViewGamePageModel, SettingsViewGamePageController>
	{
		#region Inspector Variables

		[SerializeField]
		private ContextualOffer _contextualOffer 							= null;

		[SerializeField]
		private	Sprite						_leaveTableIcon							= null;
		[SerializeField]
		private	Sprite						_rebuyIcon								= null;
		[SerializeField]
		private	Sprite						_standUpNextHandeIcon					= null;
		[SerializeField]
		private Sprite						_hsmIcon								= null;

		#endregion

		/// <summary>
		/// Kept as fields because Bind restyles them on each new model; the leave table button
		/// never changes, so it stays local.
		/// </summary>
		private	SettingButton				LeaveNextHandButton						= null;
		private	SettingButton				RebuyButton								= null;
		private	SettingButton				HSMButton								= null;

		public void SendAnalytic()
		{
			_contextualOffer.SendAnalytic();
		}

		protected override void InitializeContent()
		{
			SettingButton leaveTableButton	= Instantiate(_settingButtonPrefab, _anchor2);
			// Leave and rebuy are one-shot actions, so they are not toggles and always start ON.
			leaveTableButton.Initialize(false, Controller.LeaveTable, _leaveTableIcon, SettingButtonState.ON, "IDS_MOBILE_SETTINGS_GAME_LEAVE_TABLE");

			RebuyButton				= Instantiate(_settingButtonPrefab, _anchor3);
			RebuyButton.Initialize(false, Controller.Rebuy, _rebuyIcon, SettingButtonState.ON, "IDS_MOBILE_SETTINGS_GAME_REBUY");
			
			LeaveNextHandButton		= Instantiate(_settingButtonPrefab, _anchor5);
			LeaveNextHandButton.Initialize(true, Controller.StandUpNextHand, _standUpNextHandeIcon, SettingButtonState.ON, "IDS_MOBILE_SETTINGS_GAME_STAND_UP_NEXT_HAND");

			HSMButton				= Instantiate(_settingButtonPrefab, _anchor6);
			HSMButton.Initialize(true, Controller.UpdateHSMStatus, _hsmIcon, Singleton<ClientSettingsService>.Instance.HSMActive.Value ? SettingButtonState.ON : SettingButtonState.OFF, "IDS_MOBILE_SETTINGS_GAME_HSM");
		}

		/// <summary>
		/// Bind runs each time SettingsView assigns a new model, so every button state here comes
		/// from that table's data.
		/// </summary>
		protected override void Bind()
		{
			if(Model.Data.ActionType == LeaveTableActionType.SIT_OUT_NEXT_HAND)
			{
				LeaveNextHandButton.UpdateTranslation("IDS_MOBILE_SETTINGS_GAME_SIT_OUT_NEXT_HAND");
			}
			else
			{
				LeaveNextHandButton.UpdateTranslation("IDS_MOBILE_SETTINGS_GAME_STAND_UP_NEXT_HAND");
			}
			
			// When suspended, the toggle state is not written at all.
			if(Model.Data.LeaveTableNextHandSuspended)
			{
				LeaveNextHandButton.SetButtonSuspended(true);
			}
			else
			{
				// Shown ON only when leaving next hand is both allowed and already requested.
				LeaveNextHandButton.SetState((Model.Data.CanLeaveTableNextHand && Model.Data.LeaveTableNextHandToggledOn) ? SettingButtonState.ON : SettingButtonState.OFF);
			}
			
			RebuyButton.SetButtonSuspended(!Model.Data.RebuyAvailable);
			
			// The stored setting is shown only while the meter is available at this table.
			if(!Model.Data.HSMAvailable)
			{
				HSMButton.SetButtonSuspended(true);
			}
			else
			{
				HSMButton.SetState(Singleton<ClientSettingsService>.Instance.HSMActive.Value ? SettingButtonState.ON : SettingButtonState.OFF);
			}
		}

		#region Protected Methods

		protected override void Awake()
		{
			base.Awake();
			
			Singleton<ViewsManager>.Instance.OnViewChanged += OnViewChanged;
			Singleton<TableManager>.Instance.OnCurrentTableGIDChanged += OnCurrentTableGidChanged;
		}

		/// <summary>
		/// Singletons may already be gone during shutdown, so each one is checked before
		/// unsubscribing.
		/// </summary>
		protected override void OnDestroy()
		{
			if(Singleton<ViewsManager>.Instance)
			{
				Singleton<ViewsManager>.Instance.OnViewChanged -= OnViewChanged;
			}

			if(Singleton<TableManager>.Instance != null)
			{
			Singleton<TableManager>.Instance.OnCurrentTableGIDChanged -= OnCurrentTableGidChanged;
			}

			base.OnDestroy();
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// This function waits for an event when changing views to determine if this view is the Tables view.
		/// If we change to a new table view, we want to update the contextual offer's buyin amount ASAP. 
		/// </summary>
		/// <param name="viewType"> The type of view we're navigating to </param>
		private void OnViewChanged(ViewsManager.ViewType viewType)
        {
            if (viewType == ViewsManager.ViewType.TABLES)
            {
                UpdateView();
            }
            else
            {
				// Away from the tables view the offer is reset to zero.
				_contextualOffer.UpdateBuyIn(0);
            }
        }

		/// <summary>
		/// This function waits for the table manager to broadcast that our current table gid has changed. If so, we want to call update view.
		/// </summary>
		private void OnCurrentTableGidChanged(string gid)
		{
			UpdateView();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Peek into our current table game logic, and update the contextual offer to display the buyin prize amount.
		/// </summary>
		private void UpdateView()
        {
			GameTableLogic gameTableLogic = Singleton<TableManager>.Instance.GetGameTableLogic(Singleton<TableManager>.Instance.CurrentTableGID);
            if (gameTableLogic != null)
            {
				// The offer value is the table minimum buy-in plus the chips already on the table,
				// for example 500 minimum with 1200 on the table gives 1700.
				_contextualOffer.UpdateBuyIn(gameTableLogic.BuyInWindowModel.MinValue.Value + gameTableLogic.BuyInWindowModel.MoneyOnTable.Value);
			}
            else
            {
				_contextualOffer.UpdateBuyIn(0);
			}
        }
		#endregion
	}
