/*
 * Hosts four vertically snapping pages (profile, collections, VIP program and buddies), each
 * driven by a toggle and by the model's selected page index. Awake copies the page prefabs, links
 * them in a fixed order and wires the toggles, and Bind then follows the model's page-select
 * event. Indexes 0 and 3 are literal and the middle two come from ProfileViewTab. Every selection
 * method compares against these same four values. The buddies page's players panel gets a fresh
 * model whenever it switches between buddies and table players.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CareerView : View<CareerModel, EmptyController<CareerModel>>
{
	[SerializeField] private Toggle _profileButton = null;
	[SerializeField] private Toggle _collectionsButton = null;
	[SerializeField] private Toggle _vipProgramButton = null;
	[SerializeField] private Toggle _buddiesButton = null;
	[SerializeField] private LocalizableText _buddiesButtonText = null;
	[SerializeField] private ScrollSnap _scrollSnap = null;
	[SerializeField] private SwipeableView _profilePage = null;
	[SerializeField] private SwipeableView _collectionsPage = null;
	[SerializeField] private SwipeableView _vipProgramPage = null;
	[SerializeField] private SwipeableView _buddiesPage = null;
	[SerializeField] private Color _selected = Color.white;
	[SerializeField] private Color _deselected = Color.white;

	/// <summary>
	/// Swaps the buddies page to the given list and panel type and jumps to page 3 without
	/// animation; a player ID equal to our own is passed on as 0.
	/// </summary>
	public void OpenPlayersPanel(ObservableList<Buddy> BuddiesList, PlayersPanelType panelType, int playerID)
	{
		if (playerID == Singleton<PlayerManager>.Instance.OurPlayerID.Value)
		{
			playerID = 0;
		}
		SetPlayersPanelModel(BuddiesList, panelType, playerID);
		// Table player panels get the players label, and every other type gets the buddies label.
		_buddiesButtonText.IDS = panelType == PlayersPanelType.TABLE_PLAYERS_PANEL ? "IDS_MOBILE_PLAYERS" : "IDS_MOBILE_BUDDIES";

		SelectionChanged(3, false);
	}

	protected override void Awake()
	{
		base.Awake();

		_scrollSnap.PrimaryDirection = ScrollDirection.VERTICAL;
		_scrollSnap.HorizontalSwipeEnabled = false;
		_scrollSnap.CanBackFromRootView = false;
		_scrollSnap.UseFade = true;

		// Each page field is replaced by its instance, so all later calls, including
		// SetPlayersPanelModel below, act on the copies rather than the prefabs.
		_profilePage = Instantiate(_profilePage);
		_profilePage.ViewName = "profile";

		_collectionsPage = Instantiate(_collectionsPage);
		_collectionsPage.ViewName = "collection";

		_vipProgramPage = Instantiate(_vipProgramPage);
		_vipProgramPage.ViewName = "vip";

		_buddiesPage = Instantiate(_buddiesPage);
		_buddiesPage.ViewName = "buddies";

		SetPlayersPanelModel(Singleton<BuddiesManager>.Instance.BuddiesList, PlayersPanelType.BUDDIES_PANEL);

		// Each page is linked to its previous and next neighbour, with null at the ends, fixing
		// the order profile, collections, VIP, buddies.
		_scrollSnap.AddView(_profilePage, null, _collectionsPage);
		_scrollSnap.AddView(_collectionsPage, _profilePage, _vipProgramPage);
		_scrollSnap.AddView(_vipProgramPage, _collectionsPage, _buddiesPage);
		_scrollSnap.AddView(_buddiesPage, _vipProgramPage, null);

		_scrollSnap.GoToViewImmediately(_profilePage);

		_profileButton.onValueChanged.AddListener(delegate (bool value)
		{
			UpdatePage(value, 0);
		});

		_collectionsButton.onValueChanged.AddListener(delegate (bool value)
		{
			UpdatePage(value, ProfileViewTab.COLLECTIONS);
		});

		_vipProgramButton.onValueChanged.AddListener(delegate (bool value)
		{
			UpdatePage(value, ProfileViewTab.VIP_BENEFITS);
		});

		_buddiesButton.onValueChanged.AddListener(delegate (bool value)
		{
			UpdatePage(value, 3);
		});

		// Runs only after all views are added and the start view is chosen.
		_scrollSnap.Initialize();
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		// Skipped while the app closes; otherwise the next opening starts from the plain buddies
		// list.
		if (!AppLifeCycle.IsAppClosed)
		{
			_buddiesButtonText.IDS = "IDS_MOBILE_BUDDIES";
			SetPlayersPanelModel(Singleton<BuddiesManager>.Instance.BuddiesList, PlayersPanelType.BUDDIES_PANEL);
		}
	}

	protected override void Bind()
	{
		Model.OnPageSelect += SelectionChanged;

		SelectionChanged(Model.SelectedPage, false);
	}

	protected override void Unbind()
	{
		Model.OnPageSelect -= SelectionChanged;
	}

	private void UpdatePage(bool active, int togglePage)
	{
		// A toggle turning off is ignored, as is the page already stored, so only a real change
		// writes Model.SelectedPage and scrolls with animation.
		if (active && Model.SelectedPage != togglePage)
		{
			Model.SelectedPage = togglePage;

			UpdateButtons(Model.SelectedPage);
			SelectPage(Model.SelectedPage, true);
		}
	}

	/// <summary>
	/// Builds a new PlayersPanelModel each time and assigns it to the PlayersPanel on the buddies
	/// page instance.
	/// </summary>
	private void SetPlayersPanelModel(ObservableList<Buddy> playersList, PlayersPanelType panelType, int selectedPlayerID = 0)
	{
		PlayersPanelModel model = new PlayersPanelModel();
		model.PanelType = panelType;
		model.BuddiesList = playersList;
		model.SelectedPlayerID = selectedPlayerID;

		_buddiesPage.GetComponent<PlayersPanel>().Model = model;
	}

	private void SelectionChanged(int select, bool animate)
	{
		// Setting isOn raises onValueChanged when the value changes, so a toggle newly turned on
		// here also passes through UpdatePage.
		_profileButton.isOn = select == 0;
		_collectionsButton.isOn = select == ProfileViewTab.COLLECTIONS;
		_vipProgramButton.isOn = select == ProfileViewTab.VIP_BENEFITS;
		_buddiesButton.isOn = select == 3;

		SelectPage(select, animate);
		UpdateButtons(select);
	}

	private void SelectPage(int select, bool animate)
	{
		switch (select)
		{
			case 0:
				_scrollSnap.GoToView(_profilePage, false, false, !animate);
				break;
			case ProfileViewTab.COLLECTIONS:
				_scrollSnap.GoToView(_collectionsPage, false, false, !animate);

				// The flag is set only from the window's button callback, so the tutorial appears
				// on each visit to this page until that button is pressed.
				if (!Singleton<ClientSettingsService>.Instance.OpenedGrindCollectionTutorial.Value)
				{
					MessageWindowView messageWindow = Singleton<WindowViewFactory>.Instance.CreateCollectoinTutorialWindow();
					messageWindow.AddButton(LocalizationManager.GetText("IDS_MOBILE_GOT_IT"), MessageWindowView.ButtonColor.BLUE, 
						() =>
						{
							Singleton<ClientSettingsService>.Instance.OpenedGrindCollectionTutorial.Value = true;
						});
					Singleton<WindowsManager>.Instance.ShowWindow(messageWindow);
				}
				break;
			case ProfileViewTab.VIP_BENEFITS:
				_scrollSnap.GoToView(_vipProgramPage, false, false, !animate);

				if (!Singleton<ClientSettingsService>.Instance.OpenedVIPTutorial.Value)
				{
					MessageWindowView messageWindow = Singleton<WindowViewFactory>.Instance.CreateMessageWindow(
						LocalizationManager.GetText("IDS_MOBILE_VIP_TUTORIAL_HEADER"), LocalizationManager.GetText("IDS_MOBILE_VIP_TUTORIAL_DESCRIPTION"));
					messageWindow.AddButton(LocalizationManager.GetText("IDS_MOBILE_GOT_IT"), MessageWindowView.ButtonColor.BLUE,
						() =>
						{
							Singleton<ClientSettingsService>.Instance.OpenedVIPTutorial.Value = true;
						});
					Singleton<WindowsManager>.Instance.ShowWindow(messageWindow);
				}
				break;
			case 3:
				_scrollSnap.GoToView(_buddiesPage, false, false, !animate);
				break;
			// Indexes other than the four pages leave the view where it is.
			default:
				break;
		}
	}

	private void UpdateButtons(int select)
	{
		UpdateColors(_profileButton, select == 0);
		UpdateColors(_collectionsButton, select == ProfileViewTab.COLLECTIONS);
		UpdateColors(_vipProgramButton, select == ProfileViewTab.VIP_BENEFITS);
		UpdateColors(_buddiesButton, select == 3);
	}

	private void UpdateColors(Toggle toggle, bool selected)
	{
		// GetComponentInChildren also searches the toggle's own object, so the first Text and
		// first Image found take the selected or deselected color.
		Text text = toggle.gameObject.GetComponentInChildren<Text>();
		if (text != null)
		{
			text.color = selected ? _selected : _deselected;
		}
		Image image = toggle.gameObject.GetComponentInChildren<Image>();
		if (image != null)
		{
			image.color = selected ? _selected : _deselected;
		}
	}
}
