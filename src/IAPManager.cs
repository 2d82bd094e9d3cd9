/*
 * Wraps Unity IAP for the shop. Initialize loads the item list from IAPItemsFeed, registers every
 * item as a consumable and starts UnityPurchasing with this object as listener. Status moves from
 * INITIALIZING to READY or NOT_AVAILABLE and raises OnStatusChange. A purchase is kept pending
 * until IAPReceiptFeed accepts its receipt, and only then is it confirmed. Results reach
 * OnPurchaseResult through CallOnPurchaseResult, which also hides the buy overlay that Purchase
 * shows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : Singleton<IAPManager>, IStoreListener
{
    public System.Action<IAPStatus> OnStatusChange;
    public System.Action<string, IAPPurchaseResult> OnPurchaseResult;

    public IAPStatus Status { get { return _status; } }
    /// <summary>
    /// True only after OnInitialized has obtained the Apple extensions, which is also the only case
    /// where RestoreTransactions does anything.
    /// </summary>
    public bool explicitRestoreTransaction { get { return _appleExtensions != null; } }

    private IStoreController _controller;
    private IExtensionProvider _extensions;
    private IAppleExtensions _appleExtensions;
    private List<IAPItem> _items;
    /// <summary>
    /// Starts as INITIALIZING and changes only through SetStatus.
    /// </summary>
    private IAPStatus _status = IAPStatus.INITIALIZING;
    private string _xmlHost;
    private int _playerId;
    private int _gameNumber;
    private int _affiliateId;

    /// <summary>
    /// The ids are stored for the receipt validation done later. The store is not started here but
    /// in the feed's success callback, and a feed failure sets NOT_AVAILABLE.
    /// </summary>
    public void Initialize(string xmlHost, int gameNumber, int playerId, int affiliateId, string localeChain)
    {
        _xmlHost = xmlHost;
        _playerId = playerId;
        _gameNumber = gameNumber;
        _affiliateId = affiliateId;
        IAPItemsFeed feed = new IAPItemsFeed(xmlHost, gameNumber, affiliateId, playerId, localeChain);
		feed.RequestFeedDataAsync((items) => { InitializePurchasing(items); }, () => { IAPFeedFailed(); });
    }

    /// <summary>
    /// Goes through GetItems, so an id that is unknown or not available to purchase gives null.
    /// </summary>
    public IAPItemDetails GetItem(string id)
    {
        return GetItems().Find((x) => { return x.ID == id; });
    }

    /// <summary>
    /// The match filter is tested on the feed item before the store lookup. Items with no store
    /// product, or whose product is not available to purchase, are left out. _items and _controller
    /// must already be set, which happens once the feed and the store initialization have both
    /// completed.
    /// </summary>
    public List<IAPItemDetails> GetItems(Predicate<IAPItem> match = null)
    {
        List<IAPItemDetails> itemDetails = new List<IAPItemDetails>();

        foreach(IAPItem item in _items)
        {
            if (match != null && !match(item)) continue;
            var product = _controller.products.WithID(item.ID);
            if (product == null || !product.availableToPurchase) continue;
            itemDetails.Add(IAPItemDetails.Make(item, product));
        }

        return itemDetails;
    }

    public void Purchase(string id)
    {
        // When not READY, PURCHASING_UNAVAILABLE is reported from a coroutine after the end of the
        // frame. The caller therefore gets it later, like a store result, and not during its own
        // Purchase call.
        if (_status != IAPStatus.READY)
        {
            StartCoroutine(DefferedPurchaseResult(id));
            return;
        }
        
        Singleton<ShopBuyOverlay>.Instance.SetState(true);
        var product = _controller.products.WithID(id);
        // The payload joins player id, localized price and currency code with '|'. For example,
        // player 42 buying at 4.99 USD gives "42|4.99|USD".
        var developerPayload = _playerId.ToString() + "|" + product.metadata.localizedPrice + "|" + product.metadata.isoCurrencyCode;
        IAPItemDetails item = GetItem(id);
        Singleton<AnalyticsManager>.Instance.Send(Singleton<EFShop>.Instance.CreateTransactionStartEvent(id, (float)item.PriceValue, item.PriceCurrency, item.BonusPercent, Singleton<VIPManager>.Instance.VipStatus.CurrentLevel + 1));
        Singleton<AppsFlyerManager>.Instance.TrackTransactionStartEvent(id, (float)item.PriceValue, item.PriceCurrency, item.BonusPercent, Singleton<VIPManager>.Instance.VipStatus.CurrentLevel + 1);
        
        _controller.InitiatePurchase(id, developerPayload);
    }

    /// <summary>
    /// Where the Apple extensions are absent, nothing happens and onComplete is not called.
    /// </summary>
    public void RestoreTransactions(Action<bool> onComplete)
    {
        if (_appleExtensions != null)
        {
            _appleExtensions.RestoreTransactions(onComplete);
        }
    }

    #region IStoreListener implementation

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _controller = controller;
        _extensions = extensions;
        _appleExtensions = _extensions.GetExtension<IAppleExtensions>(); // returns null if Platform is not iOS

		if (_appleExtensions != null)
        {
            // Deferred purchases are reported as DEFFERED; the overlay is hidden like for any
            // other result.
            _appleExtensions.RegisterPurchaseDeferredListener(OnPurchaseDeffered);
        }
		SetStatus (IAPStatus.READY);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        SetStatus(IAPStatus.NOT_AVAILABLE);
    }

    /// <summary>
    /// Returning Pending leaves the transaction unfinished in the store. ConfirmPendingPurchase is
    /// called only after the server accepts the receipt.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
		ValidateReceipt (e.purchasedProduct);
        return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason error)
    {
        // A duplicate or already-pending failure that carries a receipt is handled as a purchase
        // that already happened and goes to receipt validation. Without a receipt it falls through
        // to the switch and is reported as a failure.
        if (error == PurchaseFailureReason.DuplicateTransaction || error == PurchaseFailureReason.ExistingPurchasePending)
        {
            if (product.hasReceipt)
            {
                ValidateReceipt(product);
                return;
            }
        }

        switch (error)
        {
            case PurchaseFailureReason.PurchasingUnavailable:
                CallOnPurchaseResult(product.definition.id, IAPPurchaseResult.PURCHASING_UNAVAILABLE);
                break;
            case PurchaseFailureReason.ExistingPurchasePending:
                CallOnPurchaseResult(product.definition.id, IAPPurchaseResult.EXISTING_PURCHASE_PENDING);
                break;
            case PurchaseFailureReason.ProductUnavailable:
                CallOnPurchaseResult(product.definition.id, IAPPurchaseResult.PRODUCT_UNAVAILABLE);
                break;
            case PurchaseFailureReason.SignatureInvalid:
                CallOnPurchaseResult(product.definition.id, IAPPurchaseResult.SIGNATURE_INVALID);
                break;
            case PurchaseFailureReason.UserCancelled:
                CallOnPurchaseResult(product.definition.id, IAPPurchaseResult.USER_CANCELLED);
                break;
            case PurchaseFailureReason.PaymentDeclined:
                CallOnPurchaseResult(product.definition.id, IAPPurchaseResult.PAYMENT_DECLINED);
                break;
            case PurchaseFailureReason.DuplicateTransaction:
                CallOnPurchaseResult(product.definition.id, IAPPurchaseResult.DUPLICATED_TRANSACTION);
                break;
            case PurchaseFailureReason.Unknown:
                CallOnPurchaseResult(product.definition.id, IAPPurchaseResult.UNKNOWN_ERROR);
                break;
        }
    }

    private void OnPurchaseDeffered(Product product)
    {
        // Method will be called only on iOS platform
        CallOnPurchaseResult(product.definition.id, IAPPurchaseResult.DEFFERED);
    }

    #endregion

    /// <summary>
    /// Every feed item is registered as Consumable whatever its Type. The store then calls back
    /// OnInitialized or OnInitializeFailed.
    /// </summary>
    private void InitializePurchasing(List<IAPItem> items)
    {
        _items = items;
        StandardPurchasingModule module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(module);

        foreach(IAPItem item in items)
        {
            builder.AddProduct(item.ID, ProductType.Consumable);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    private void IAPFeedFailed()
    {
        SetStatus(IAPStatus.NOT_AVAILABLE);
    }
    
    /// <summary>
    /// Listeners are called on every call, even if the status did not change.
    /// </summary>
    private void SetStatus(IAPStatus status)
    {
        _status = status;
        if (OnStatusChange != null) OnStatusChange(_status);
    }

	private void ValidateReceipt(Product product)
	{
        // The feed item is looked up to pass its Service to the receipt feed.
        IAPItem item = _items.Find((obj) => { return obj.ID == product.definition.id; });
        IAPReceiptFeed feed = new IAPReceiptFeed(_xmlHost, _gameNumber, _affiliateId, _playerId);
        feed.RequestFeedDataAsync(product, item.Service, (p) => { ValidateReceiptSuccess(p); }, (p, c) => { ValidateReceiptFailure(p, c); });
	}

	private void ValidateReceiptSuccess(Product product)
	{
		// Confirming only after the server accepts the receipt means the store finishes the
		// transaction once, after validation succeeded.
		_controller.ConfirmPendingPurchase(product);
		CallOnPurchaseResult(product.definition.id, IAPPurchaseResult.OK);
	}

	private void ValidateReceiptFailure(Product product, string comment)
	{
		// The purchase is not confirmed here, so it stays pending in the store; the caller sees
		// RECEIPT_INVALID.
		CallOnPurchaseResult(product.definition.id, IAPPurchaseResult.RECEIPT_INVALID);
	}

    private IEnumerator DefferedPurchaseResult(string id)
    {
        yield return new WaitForEndOfFrame();
        CallOnPurchaseResult(id, IAPPurchaseResult.PURCHASING_UNAVAILABLE);
    }
    
    private void CallOnPurchaseResult(string id, IAPPurchaseResult result)
    {
        // The overlay is hidden after the listeners run and even when there is no listener.
        if (OnPurchaseResult != null) OnPurchaseResult(id, result);
        DisableShopBuyOverlay();
    }

    private void DisableShopBuyOverlay()
    {
        Singleton<ShopBuyOverlay>.Instance.SetState (false);
    }
}
