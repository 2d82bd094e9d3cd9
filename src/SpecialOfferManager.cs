using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The first-time offer: a pack bought once (status "ready", offered while a CRM promotion of
/// type FIRST_TIME_OFFER is active), then paid out in instalments (status "active", the
/// "sub-offer") until "finished". The state lives on the game server: requests go on the lobby's
/// game-logic channel as FIRST_TIME_OFFER_COMMAND ({"action":"info"} or {"action":"claim"}), and
/// each answer (FirstTimeOfferData as JSON) goes to UpdateFirstTimeOfferData.
/// </summary>
public class SpecialOfferManager : Singleton<SpecialOfferManager>
{
    public const string FIRST_TIME_OFFER_COMMAND = "first_time_offer_request";

    private const string STATUS_READY = "ready";
    private const string STATUS_ACTIVE = "active";
    private const string STATUS_FINISHED = "finished";

    /// <summary>
    /// The offer can be bought: its shop tile and special button appear.
    /// </summary>
    public Action OnFirstTimeOfferReady;
    public Action OnFirstTimeOfferRemove;
    /// <summary>
    /// The instalments data arrived or changed.
    /// </summary>
    public Action OnFirstTimeSubOfferReady;
    public Action OnFirstTimeSubOfferRemove;
    public Action OnFirstTimeSubOfferFinished;

    private readonly FirstTimeOfferDataController _dataController = new FirstTimeOfferDataController();
    private bool _crmActive;
    private bool _offerShown;
    private bool _subOfferShown;
    private bool _waitingForShop;
    private int _promotionId;
    private FirstTimeOfferView _newsView;

    /// <summary>
    /// While true the shop always opens on the special offers.
    /// </summary>
    public bool FirstTimeOfferAcive
    {
        get { return _crmActive && Status == STATUS_READY; }
    }

    private FirstTimeOfferModel OfferModel
    {
        get { return Singleton<DashboardModelsContainer>.Instance.FirstTimeOfferModel; }
    }

    private string Status
    {
        get
        {
            FirstTimeOfferData data = OfferModel.FirstTimeOfferData;
            return data != null ? data.status : null;
        }
    }

    private void Awake()
    {
        _dataController.OnCompletedShopData = ShowOffer;
    }

    /// <summary>
    /// A CRM promotion of the first-time offer is running: the offer may be shown; its state is
    /// asked for.
    /// </summary>
    public void ActivateFirstTimeOfferCRM(int promotionId)
    {
        _crmActive = true;
        _promotionId = promotionId;
        _dataController.Crm = true;
        GetFirstTimeOfferStatus();
    }

    public void GetFirstTimeOfferStatus()
    {
        Send(new { action = "info" });
    }

    /// <summary>
    /// Collects the current instalment.
    /// </summary>
    public void ClaimFirstTimeSubOfferPrize()
    {
        Send(new { action = "claim" });
    }

    /// <summary>
    /// True while the instalments run and the current one is not collected yet.
    /// </summary>
    public bool IsFirstTimeSubOfferActiveReadyToCollect()
    {
        FirstTimeOfferData data = OfferModel.FirstTimeOfferData;
        return data != null && data.status == STATUS_ACTIVE && data.installment_claimed != null &&
               data.current_installment >= 0 && data.current_installment < data.installment_claimed.Count &&
               !data.installment_claimed[data.current_installment];
    }

    /// <summary>
    /// The offer was taken to the purchase: its tiles and its news item go away.
    /// </summary>
    public void RemoveFirstTimeOfferViews()
    {
        _offerShown = false;
        if (_newsView != null)
        {
            Singleton<NewsItemFactory>.Instance.RemoveView(_newsView);
            _newsView = null;
        }
        if (OnFirstTimeOfferRemove != null)
        {
            OnFirstTimeOfferRemove();
        }
    }

    /// <summary>
    /// The server's state of the offer: FirstTimeOfferData as JSON ("null" or "{}" for none).
    /// </summary>
    public void UpdateFirstTimeOfferData(string json)
    {
        FirstTimeOfferData data = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<FirstTimeOfferData>(json);
        if (data != null && string.IsNullOrEmpty(data.status))
        {
            data = null;
        }
        OfferModel.FirstTimeOfferData = data;

        switch (data != null ? data.status : null)
        {
            case STATUS_READY:
                // Shown once the CRM flag, this data and the shop item are all in.
                _dataController.FirstTimeOffer = true;
                FillShopItem();
                break;

            case STATUS_ACTIVE:
                HideOffer();
                _subOfferShown = true;
                _dataController.FirstTimeOffer = true;
                if (OnFirstTimeSubOfferReady != null)
                {
                    OnFirstTimeSubOfferReady();
                }
                break;

            case STATUS_FINISHED:
                HideOffer();
                _dataController.FirstTimeOffer = true;
                if (OnFirstTimeSubOfferFinished != null)
                {
                    OnFirstTimeSubOfferFinished();
                }
                HideSubOffer();
                break;

            default:
                HideOffer();
                HideSubOffer();
                break;
        }
    }

    public override void OnDestroy()
    {
        if (_waitingForShop && Singleton<ShopService>.Instance != null)
        {
            Singleton<ShopService>.Instance.OnShopReady -= FillShopItem;
        }

        base.OnDestroy();
    }

    /// <summary>
    /// The offer's store item (promotion type subscribe_offer) and its VIP bundle; until the shop
    /// has them, tried again each time the shop gets ready.
    /// </summary>
    private void FillShopItem()
    {
        if (Status != STATUS_READY)
        {
            return;
        }

        // The store's items exist only once it is initialised.
        List<IAPItemDetails> items = Singleton<ShopService>.Instance.IsShopReadyToShow() ? Singleton<IAPManager>.Instance.GetItems(x => x.Type == IAPItem.ItemType.SUBSCRIBE_OFFER) : null;
        IAPItemDetails item = items != null && items.Count > 0 ? items[0] : null;
        VipBundle bundle = item != null ? Singleton<ShopService>.Instance.GetBundle(item.Value, ShopService.GAMECHIPS_CURRENCY) : null;

        if (item == null || bundle == null)
        {
            if (!_waitingForShop)
            {
                _waitingForShop = true;
                Singleton<ShopService>.Instance.OnShopReady += FillShopItem;
            }
            return;
        }

        if (_waitingForShop)
        {
            _waitingForShop = false;
            Singleton<ShopService>.Instance.OnShopReady -= FillShopItem;
        }

        OfferModel.ShopItemDetails = item;
        OfferModel.VipBundle = bundle;
        _dataController.ShopItemDetails = true;
    }

    private void ShowOffer()
    {
        if (_offerShown || !FirstTimeOfferAcive)
        {
            return;
        }

        _offerShown = true;
        if (OnFirstTimeOfferReady != null)
        {
            OnFirstTimeOfferReady();
        }

        // The offer's news item (its buy button opens the shop on the special offers).
        _newsView = Singleton<NewsItemFactory>.Instance.CreateFirstTimeOfferView(OfferModel);
        _newsView.SetPromotionID(_promotionId.ToString());
        Singleton<NewsItemFactory>.Instance.AddView(_newsView);
    }

    private void HideOffer()
    {
        if (_offerShown)
        {
            RemoveFirstTimeOfferViews();
        }
    }

    private void HideSubOffer()
    {
        if (!_subOfferShown)
        {
            return;
        }

        _subOfferShown = false;
        if (OnFirstTimeSubOfferRemove != null)
        {
            OnFirstTimeSubOfferRemove();
        }
    }

    private void Send(object request)
    {
        ConnectionManager connectionManager = Singleton<ConnectionManager>.Instance;
        if (connectionManager == null || connectionManager.VirtualLobbyConnection == null)
        {
            Debug.LogWarning("SpecialOfferManager: no lobby connection for the first-time offer");
            return;
        }

        connectionManager.VirtualLobbyConnection.SendGameLogicMessage(FIRST_TIME_OFFER_COMMAND, JsonConvert.SerializeObject(request));
    }
}
