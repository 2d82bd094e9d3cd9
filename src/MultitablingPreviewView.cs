/*
 * Shows the multitable preview strip. It mirrors the model's MiniTables into a MiniTableList,
 * forwards the current table GID to that list, and keeps placeholder open-table buttons filling
 * the free places up to _maxButtonsCount. Awake registers the view with TableManager and turns
 * auto switching on. Removing the last table shows the dashboard.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MultitablingPreviewView : View<MultitablingPreviewModel, MultitablingPreviewController<MultitablingPreviewModel>>
{
	[SerializeField]
	private MiniTableList _miniTableList;

	[SerializeField]
	private Transform _openTableList;

	[SerializeField]
	private Button _openTableButtonPrefab;

	[SerializeField]
	private Button _openNewTableButton;

	[SerializeField]
	private int _maxButtonsCount = 4;

	protected override void Bind()
	{
		base.Bind();
		Model.MiniTables.ItemAdded += AddItem;
		Model.MiniTables.ItemRemoved += RemoveItem;
		Model.CurrentTableGID.AddListener(delegate(string value)
		{
			_miniTableList.CurrentTableGID = value;
		}, t: true);
		// Clears the list and rebuilds it from the model, so binding again adds no duplicate
		// views.
		_miniTableList.Clear();
		foreach (MiniGameTableModel miniTable in Model.MiniTables)
		{
			_miniTableList.AddItem(miniTable);
		}
		UpdateOpenTableButtons();
	}

	protected override void Unbind()
	{
		base.Unbind();
		Model.MiniTables.ItemAdded -= AddItem;
		Model.MiniTables.ItemRemoved -= RemoveItem;
		Model.CurrentTableGID.RemoveAllListeners(this);
	}

	protected override void Awake()
	{
		base.Awake();
		Singleton<TableManager>.Instance.SetMultitablingPreviewView(this);
		Singleton<TableManager>.Instance.AutoSwitchActive = true;
		_openNewTableButton.onClick.AddListener(OnOpenNewTableClick);
	}

	private void OnOpenNewTableClick()
	{
		Controller.OpenNewTable();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		_openNewTableButton.onClick.RemoveListener(OnOpenNewTableClick);
	}

	private void AddItem(MiniGameTableModel item)
	{
		_miniTableList.AddItem(item);
		UpdateOpenTableButtons();
	}

	private void RemoveItem(MiniGameTableModel item)
	{
		_miniTableList.RemoveItem(item);
		UpdateOpenTableButtons();
		if (Model.MiniTables.Count == 0)
		{
			Singleton<ViewsManager>.Instance.ShowDashboard();
		}
	}

	private void UpdateOpenTableButtons()
	{
		// Free places, for example: a maximum of 4 with 1 table gives 3; 5 tables clamp to 0.
		int placeholderCount = Mathf.Clamp(_maxButtonsCount - _miniTableList.GetItemsCount(), 0, _maxButtonsCount);
		int childCount = _openTableList.childCount;
		// Only one of the two loops runs; for example, 1 existing child and 3 needed creates 2
		// buttons.
		for (int i = 0; i < placeholderCount - childCount; i++)
		{
			Button button = Object.Instantiate(_openTableButtonPrefab, _openTableList);
			button.onClick.AddListener(OnOpenNewTableClick);
		}
		// Surplus buttons are removed from the front. Unity defers Destroy to the end of the
		// frame, so the children stay in place while the loop indexes them.
		for (int j = 0; j < childCount - placeholderCount; j++)
		{
			Button openTableButton = _openTableList.GetChild(j).GetComponent<Button>();
			openTableButton.onClick.RemoveAllListeners();
			Object.Destroy(openTableButton.gameObject);
		}
		// With zero or one table, only the single open-new-table button shows and the placeholder
		// row is hidden.
		bool atMostOneTable = _miniTableList.GetItemsCount() <= 1;
		_openNewTableButton.gameObject.SetActive(atMostOneTable);
		_openTableList.gameObject.SetActive(!atMostOneTable);
	}
}
