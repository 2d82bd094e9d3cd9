/*
 * Holds news items in a snapping scroll panel and reports which promotion is on screen. _viewList
 * runs parallel to the panel's items, so AddItem and RemoveItem keep both in step. Each page
 * change or swipe movement sends an analytics "open" event for the current item while the
 * dashboard shows the news page.
 */
using System.Collections.Generic;
using UnityEngine;

public class NewsView : MonoBehaviour
{
	[SerializeField]
	private ScrollSnapRect _scrollSnapPanel;
	[SerializeField]
	private UnityEngine.UI.ScrollRect _scrollRect;

	[SerializeField]
	private List<INewsItemView> _viewList = new List<INewsItemView>();

	public void AddItem(INewsItemView itemView)
	{
		_viewList.Add(itemView);
		_scrollSnapPanel.AddItem(itemView.GetTransform());
	}

	public void RemoveItem(INewsItemView itemView)
	{
		_viewList.Remove(itemView);
		_scrollSnapPanel.RemoveItem(itemView.GetTransform());
	}

	private void Start()
	{
		SwipeableView view = GetComponent<SwipeableView>();
		view.OnMove += OnMove;
		_scrollSnapPanel.OnViewChanged += NewsViewChanged;
	}

	private void OnDestroy()
	{
		SwipeableView view = GetComponent<SwipeableView>();
		view.OnMove -= OnMove;

		if (_scrollSnapPanel != null)
		{
			_scrollSnapPanel.OnViewChanged -= NewsViewChanged;
		}
	}

	private void OnMove(bool move)
	{
		// Vertical scrolling stops while a swipe is moving, and the current item is reported
		// again.
		_scrollRect.vertical = !move;
		NewsViewChanged();
	}

	private void NewsViewChanged()
	{
		int currentIndex = _scrollSnapPanel.GetCurrentView();

		// currentIndex is checked against the list size, so an index beyond the list sends
		// nothing.
		if (Singleton<ViewsManager>.Instance.CurrentViewType == ViewsManager.ViewType.DASHBOARD &&
			Singleton<ViewsManager>.Instance.GetDashboardScrollSnap().GetCurrentView() == Singleton<ViewsManager>.Instance.Configurator.NewsView &&
			_viewList.Count > currentIndex)
		{
			Singleton<AnalyticsManager>.Instance.Send(
				Singleton<EFView>.Instance.CreateCrmEvent("open", _viewList[currentIndex].GetPromotionID(), "mobile"));
		}
	}
}
