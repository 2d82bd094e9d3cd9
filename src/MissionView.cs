/*
 * Mirrors the dashboard mission list as cards inside a scroll view, keyed by slot number. On Start
 * it subscribes to the list's add, update and remove events, then builds a card for each mission
 * already present; OnDestroy undoes those subscriptions. Each card gets its own MissionModel copy,
 * so later updates are copied field by field into that copy before the card is told to refresh.
 * Horizontal scrolling is also locked while the attached SwipeableView reports movement.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionView : MonoBehaviour
{
	[SerializeField]
	private MissionCardView _missionCardViewPrefab;
	[SerializeField]
	private ScrollRect _scrollRect;

	/// <summary>
	/// Slot number to card; one card per slot, so a second mission on an occupied slot is dropped
	/// by CreateSlot.
	/// </summary>
	private System.Collections.Generic.Dictionary<int, MissionCardView> _missionList = new System.Collections.Generic.Dictionary<int, MissionCardView>();

	public void Start()
	{
		// Clears the left and right offsets while keeping the vertical ones.
		SetOffests();

		// Subscribing before the initial build lets changes that arrive later still reach the
		// cards; slots already built are skipped if added again.
		Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList.ItemAdded    += OnMissionAdded;
		Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList.ItemUpdated  += OnMissionUpdated;
		Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList.ItemRemoved  += OnMissionRemoved;
		InitMissionList();
		SwipeableView view = GetComponent<SwipeableView>();
		view.OnMove += OnMove;
	}

	public void OnDestroy()
	{
		// Unsubscribes only when the container and its missions model still exist.
		if (Singleton<DashboardModelsContainer>.Instance != null && Singleton<DashboardModelsContainer>.Instance.MissionsModel != null)
		{
			Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList.ItemAdded   -= OnMissionAdded;
			Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList.ItemUpdated -= OnMissionUpdated;
			Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList.ItemRemoved -= OnMissionRemoved;
		}

		SwipeableView view = GetComponent<SwipeableView>();
		view.OnMove -= OnMove;
	}

	private void OnMove(bool move)
	{
		// While a swipe is moving, horizontal scrolling is off; it returns when movement stops.
		_scrollRect.horizontal = !move;
	}

	private void SetOffests()
	{
		var rectTransform = gameObject.GetComponent<RectTransform>();
		rectTransform.offsetMin = new Vector2(0, rectTransform.offsetMin.y);
		rectTransform.offsetMax = new Vector2(0, rectTransform.offsetMax.y);
	}

	private void InitMissionList()
	{
		foreach (MissionModel missionModel in Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList)
		{
			CreateSlot(missionModel);
		}
	}

	private void OnMissionAdded(MissionModel missionModel)
	{
		CreateSlot(missionModel);
	}

	private void CreateSlot(MissionModel missionModel)
	{
		if (!_missionList.ContainsKey(missionModel.Slot))
		{
			GameObject instance = Instantiate(_missionCardViewPrefab.gameObject);
			MissionCardView missionCardView = instance.GetComponent<MissionCardView>();

			// A fresh copy, so the card never shares the list's MissionModel instance; any new
			// field must be copied here and in OnMissionUpdated.
			MissionModel model = new MissionModel();
			model.ID = missionModel.ID;
			model.Group = missionModel.Group;
			model.Counter = missionModel.Counter;
			model.Target = missionModel.Target;
            model.Slot = missionModel.Slot;
			model.PrizeType = missionModel.PrizeType;
			model.PrizeValue = missionModel.PrizeValue;
			model.Description = missionModel.Description;
			model.Abortable = missionModel.Abortable;
			model.VipPoints = missionModel.VipPoints;
            model.DeadlineTimestamp = missionModel.DeadlineTimestamp;

			_missionList.Add(model.Slot, missionCardView);

			missionCardView.Model = model;
			// Passing false keeps the card's local layout values instead of its world position.
			missionCardView.transform.SetParent(_scrollRect.content, false);
		}
	}

	private void OnMissionUpdated(int index, MissionModel model)
	{
		// An update for a slot with no card is treated as an add.
		if (!_missionList.ContainsKey(model.Slot))
		{
			OnMissionAdded(model);
			return;
		}

		MissionCardView missionCardView = _missionList[model.Slot];

		// A change of ID or Group marks the card as showing a different mission; counter or
		// deadline changes alone pass false.
		bool isNew = missionCardView.Model.ID != model.ID || missionCardView.Model.Group != model.Group;

		missionCardView.Model.ID = model.ID;
		missionCardView.Model.Group = model.Group;
		missionCardView.Model.Counter = model.Counter;
		missionCardView.Model.Target = model.Target;
		missionCardView.Model.Slot = model.Slot;
		missionCardView.Model.PrizeType = model.PrizeType;
		missionCardView.Model.PrizeValue = model.PrizeValue;
		missionCardView.Model.Description = model.Description;
		missionCardView.Model.Abortable = model.Abortable;
		missionCardView.Model.VipPoints = model.VipPoints;
        missionCardView.Model.DeadlineTimestamp = model.DeadlineTimestamp;
		missionCardView.ModelUpdate(isNew);
	}

	private void OnMissionRemoved(MissionModel model)
	{
		if (_missionList.ContainsKey(model.Slot))
		{
			MissionCardView missionCardView = _missionList[model.Slot];
			// The entry is removed before the destroy, so a later event for this slot builds a new
			// card.
			_missionList.Remove(model.Slot);
			Destroy(missionCardView.gameObject);
		}
	}
}
