/*
 * Hosts the four settings pages (main, notifications, social, game) in a vertical ScrollSnap and
 * keeps the four tab toggles, the visible page and Model.SelectedPage in step. Awake clones each
 * page prefab, chains the pages in order and wires the toggles. A toggle click goes through
 * UpdatePage, which writes the model. Changes coming from the model (OnPageSelect, Bind, OnEnable)
 * go through SelectionChanged, which sets the toggles. Page indices are 0, 1, 2 and
 * SettingsModel.GAME_SETTINGS_INDEX. Bind also writes the build-info footer.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class SettingsView : View<SettingsModel, SettingsController>
	{
		#region Inspector Variables

		[SerializeField]
		private	Toggle						_mainSettingsButton						= null;
		[SerializeField]
		private	Toggle						_notificationsSettingsButton			= null;
		[SerializeField]
		private	Toggle						_socialSettingsButton					= null;
		[SerializeField]
		private	Toggle						_gameSettingsButton						= null;

		[SerializeField]
		private ScrollSnap					_scrollSnap								= null;
		[SerializeField]
		private	SwipeableView				_mainSettingsPage						= null;
		[SerializeField]
		private	SwipeableView 				_notificationsSettingsPage				= null;	
		[SerializeField]
		private	SwipeableView				_socialSettingsPage						= null;
		[SerializeField]
		private	SwipeableView				_gameSettingsPage						= null;

		[SerializeField]
		private	Color 						_selected 								= Color.white;
		[SerializeField]
		private	Color 						_deselected 							= Color.white;
		[SerializeField]
		private	Color 						_disabled 								= Color.white;

		[SerializeField]
		private Text 						_buildInfo 								= null;

		#endregion

		#region Unity API

		protected override void Awake()
		{
			base.Awake();

			// Pages are stacked vertically, with sideways swipes and backing out of the first page
			// turned off.
			_scrollSnap.PrimaryDirection = ScrollDirection.VERTICAL;
			_scrollSnap.HorizontalSwipeEnabled = false;
			_scrollSnap.CanBackFromRootView = false;
			_scrollSnap.UseFade = true;

			// Instantiate replaces each serialized prefab reference with a new copy, so these
			// fields point at the live instances for every later call.
			_mainSettingsPage = Instantiate(_mainSettingsPage);
			_mainSettingsPage.ViewName = "mainSettings";

			_notificationsSettingsPage = Instantiate(_notificationsSettingsPage);
			_notificationsSettingsPage.ViewName = "notification";

			_socialSettingsPage = Instantiate(_socialSettingsPage);
			_socialSettingsPage.ViewName = "socialSettings";

			_gameSettingsPage = Instantiate(_gameSettingsPage);
			_gameSettingsPage.ViewName = "gameSettings";

			// Each page is registered with the page before and after it, giving the chain main,
			// notifications, social, game; the first has no previous page and the last has no next
			// page.
			_scrollSnap.AddView(_mainSettingsPage, null, _notificationsSettingsPage);
			_scrollSnap.AddView(_notificationsSettingsPage, _mainSettingsPage, _socialSettingsPage);
			_scrollSnap.AddView(_socialSettingsPage, _notificationsSettingsPage, _gameSettingsPage);
			_scrollSnap.AddView(_gameSettingsPage, _socialSettingsPage);

			_scrollSnap.GoToViewImmediately(_mainSettingsPage);

			// Each toggle passes its own fixed page index. UpdatePage ignores the false event
			// raised when a toggle is switched off.
			_mainSettingsButton.onValueChanged.AddListener(delegate(bool value) { UpdatePage(value, 0); });
			_notificationsSettingsButton.onValueChanged.AddListener(delegate(bool value) { UpdatePage(value, 1); });
			_socialSettingsButton.onValueChanged.AddListener(delegate(bool value) { UpdatePage(value, 2); });
			_gameSettingsButton.onValueChanged.AddListener(delegate(bool value) { UpdatePage(value, SettingsModel.GAME_SETTINGS_INDEX); });

			_scrollSnap.Initialize();
		}

		#endregion

		#region Protected Methods

		protected override void Bind()
		{
			// The footer joins the player ID, app version, device type, model and OS with " | ",
			// for example "ID: 42 | 1.0 | Handheld | ...".
			string playerId		= Singleton<MobileAppParams>.Instance.GetSessionParams().PlayerID.ToString();
			string version 		= Application.version; // Sets version number in Unity under Player/Other/Version
			string deviceType	= SystemInfo.deviceType.ToString();
			string deviceModel	= SystemInfo.deviceModel;
			string deviceOS		= SystemInfo.operatingSystem;
			_buildInfo.text = 	"ID: " + playerId + " | " + version + " | " + deviceType + " | " + deviceModel + " | " + deviceOS;

			// The subscription lasts until Unbind removes it. The immediate call makes the UI
			// match the page already selected, without animation.
			Model.OnPageSelect += SelectionChanged;

			SelectionChanged(Model.SelectedPage, false);
		}

		protected override void Unbind()
		{
			Model.OnPageSelect -= SelectionChanged;
		}

		protected override void OnEnable()
		{
			// The null check skips syncing while no model is bound. Re-enabling after Bind resyncs
			// without animation.
			if(Model != null)
            {
				SelectionChanged(Model.SelectedPage, false);
			}
		}

		#endregion

		#region Private Methods

		private void UpdatePage(bool active, int togglePage)
		{
			// The handler acts only when a toggle turns on for a different page. This also ends
			// the loop when SelectionChanged sets isOn, because the model already holds that page.
			if(active && Model.SelectedPage != togglePage)
            {
				Model.SelectedPage = togglePage;
				UpdateButtons(Model.SelectedPage);
				// Toggle clicks always animate. SelectionChanged passes its own animate flag
				// instead.
				SelectPage(Model.SelectedPage, true);
            }
		}

		private void SelectionChanged(int select, bool animate)
		{
			// A known index turns exactly one toggle on. The switch labels prove
			// GAME_SETTINGS_INDEX differs from 0–2. Any other value turns all four off, and
			// SelectPage then does nothing.
			_mainSettingsButton.isOn			= (select == 0);
			_notificationsSettingsButton.isOn	= (select == 1);
			_socialSettingsButton.isOn			= (select == 2);
			_gameSettingsButton.isOn			= (select == SettingsModel.GAME_SETTINGS_INDEX);

			SelectPage(select, animate);
			UpdateButtons(select);
		}

		private void SelectPage(int select, bool animate)
		{
			switch(select)
			{
				case 0:
					_scrollSnap.GoToView(_mainSettingsPage, false, false, !animate);
					break;
				case 1:
					_scrollSnap.GoToView(_notificationsSettingsPage, false, false, !animate);
					break;
				case 2:
					_scrollSnap.GoToView(_socialSettingsPage, false, false, !animate);
					break;
				case SettingsModel.GAME_SETTINGS_INDEX:
					// The game page is rebuilt on every selection. A new model carries the current
					// table GID and that table's data from Model.GetTable, and it is assigned
					// after the page's model is reset to null.
					SettingsViewGamePageModel model = new SettingsViewGamePageModel();
					model.TableGID = Model.CurrentTableGID;
					model.Data = Model.GetTable(Model.CurrentTableGID);
					SettingsViewGamePage page = _gameSettingsPage.GetComponent<SettingsViewGamePage>();
					page.Model = null;
					page.Model = model;
					_scrollSnap.GoToView(_gameSettingsPage, false, false, !animate);
					// The analytic is sent after navigation, each time the game page is selected,
					// whether animated or not.
					page.SendAnalytic();
					break;
			}
		}

		private void UpdateButtons(int select)
        {
			UpdateColors(_mainSettingsButton, select == 0, false);
			UpdateColors(_notificationsSettingsButton, select == 1, false);
			UpdateColors(_socialSettingsButton, select == 2, false);
			// The game tab is greyed out and made non-interactive whenever the current view is not
			// the tables view; UpdateButtons never disables the other three tabs.
			UpdateColors(_gameSettingsButton, select == SettingsModel.GAME_SETTINGS_INDEX, Singleton<ViewsManager>.Instance.CurrentViewType != ViewsManager.ViewType.TABLES);
		}

		private void UpdateColors(Toggle toggle, bool selected, bool disabled)
        {
            // Disabled takes priority over selected, so a selected but disabled game tab still
            // shows _disabled.
            Color textColor = disabled ? _disabled : selected ? _selected : _deselected;

            // Only the first Text and the first Image found on the toggle's object or its children
            // are recoloured; either may be missing.
            Text text = toggle.gameObject.GetComponentInChildren<Text>();
            if(text != null)
            {
                text.color = textColor;
            }

            Image image = toggle.gameObject.GetComponentInChildren<Image>();
            if(image != null)
            {
                image.color = textColor;
            }

			toggle.interactable = !disabled;
        }

		#endregion
	}
