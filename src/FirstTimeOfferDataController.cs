/*
 * Tracks three loading flags and raises two callbacks. OnCompletedFTOData is raised when the Crm
 * or FirstTimeOffer flag is set while the offer data is ready under CRM, active or finished.
 * OnCompletedShopData is raised whenever any setter runs with all three flags true.
 */
using UnityEngine;
using System;

public class FirstTimeOfferDataController 
{
	public Action OnCompletedFTOData;
	public Action OnCompletedShopData;

	private bool _crm;
	private bool _firstTimeOffer;
	private bool _shopItemDetails;

	public bool Crm {
		set 
		{ 
			_crm = value;
			CheckFTOComplete();
			CheckShopComplete();
		}
	}

	public bool FirstTimeOffer {
		set 
		{ 
			_firstTimeOffer = value; 
			CheckFTOComplete();
			CheckShopComplete();
		}
	}

	public bool ShopItemDetails {
		set 
		{ 
			_shopItemDetails = value; 
			CheckShopComplete();
		}
	}

	/// <summary>
	/// Runs on every Crm or FirstTimeOffer assignment, so the callback can fire more than once; the
	/// active and finished check ignores the flags.
	/// </summary>
	private void CheckFTOComplete() 
	{
		if (IsCRM () || IsFTOActive ()) 
		{
			if (OnCompletedFTOData != null) 
			{
				OnCompletedFTOData ();
			}
		}
	}
		
	private void CheckShopComplete() {
		if (_crm && _firstTimeOffer && _shopItemDetails) 
		{
			if (OnCompletedShopData != null) 
			{
				OnCompletedShopData ();
			} 
		}
	}

	private bool IsCRM() 
	{
		return _crm && Singleton<DashboardModelsContainer>.Instance.FirstTimeOfferModel.FirstTimeOfferData != null
			&& Singleton<DashboardModelsContainer>.Instance.FirstTimeOfferModel.FirstTimeOfferData.status == "ready";
	}

	private bool IsFTOActive()
	{
		return Singleton<DashboardModelsContainer>.Instance.FirstTimeOfferModel.FirstTimeOfferData != null 
			&& (Singleton<DashboardModelsContainer>.Instance.FirstTimeOfferModel.FirstTimeOfferData.status == "active"
			|| Singleton<DashboardModelsContainer>.Instance.FirstTimeOfferModel.FirstTimeOfferData.status == "finished");
	}
}
