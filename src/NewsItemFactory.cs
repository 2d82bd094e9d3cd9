/*
 * Spawns news item views from inspector prefabs and keeps NewsCount in step with the items in the
 * NewsView panel. Each add may bring the news page forward from the play page. A remove that
 * leaves no items sends the dashboard back from an open news page to the play page.
 */
using UnityEngine;

public class NewsItemFactory : Singleton<NewsItemFactory>
{
	[SerializeField]
	private NewsView _newsView;
	[SerializeField]
	private CrmView _crmView;
	[SerializeField]
	private FirstTimeOfferView _firstTimeOfferView;

	/// <summary>
	/// Need for hide empty NewsView panel, when specified CRM is closed
	/// </summary>
	[HideInInspector]
	public ObservableField<int> NewsCount = new ObservableField<int>(0);

	public void AddView(INewsItemView itemView)
	{
		_newsView.AddItem(itemView);
		NewsCount.Value++;

		ShowNewsView();
	}

	public void RemoveView(INewsItemView itemView)
	{
		_newsView.RemoveItem(itemView);
		// Example: removing the only item takes the count from 1 to 0 and triggers HideNewsView.
		NewsCount.Value--;

		if (NewsCount.Value <= 0)
		{
			HideNewsView();
		}
	}

	public CrmView CreateCrmView()
	{
		// Returned without a model; the caller fills it through CrmView's setters.
		return Instantiate(_crmView);
	}

	public FirstTimeOfferView CreateFirstTimeOfferView(FirstTimeOfferModel model)
	{
		FirstTimeOfferView instance = Instantiate(_firstTimeOfferView);

		instance.Model = model;

		return instance;
	}

	private void ShowNewsView()
	{
		Player ourPlayer = Singleton<PlayerManager>.Instance.GetPlayer(Singleton<PlayerManager>.Instance.OurPlayerID.Value);
		// A missing player counts as not new, so the news page can still open.
		bool isNewUser = ourPlayer != null && ourPlayer.IsNewUser();

		// Switches only while the dashboard's play page is showing, so an add never pulls the user
		// away from another page.
		if (Singleton<ViewsManager>.Instance.CurrentViewType == ViewsManager.ViewType.DASHBOARD &&
			Singleton<ViewsManager>.Instance.GetDashboardScrollSnap().GetCurrentView() == Singleton<ViewsManager>.Instance.Configurator.PlayView && !isNewUser)
		{
			Singleton<ViewsManager>.Instance.ShowNewsView();
		}
	}

	private void HideNewsView()
	{
		if (Singleton<ViewsManager>.Instance.CurrentViewType == ViewsManager.ViewType.DASHBOARD &&
			Singleton<ViewsManager>.Instance.GetDashboardScrollSnap().GetCurrentView() == Singleton<ViewsManager>.Instance.Configurator.NewsView)
		{
			Singleton<ViewsManager>.Instance.ShowPlayView();
		}
	}
}
