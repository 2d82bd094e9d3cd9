/*
 * Runs the shop's horizontal tile strip. When ShopService is ready, reported either by event or
 * already at Start, it builds the gamechip, bundle and gold tiles once. It then hides empty panels
 * with their indicators and scrolls to the model's active category, scrolling again on later
 * category changes. Tiles for the first-time offer, its sub-offer and the progressive bonus come
 * and go on manager events. Clicks on gamechip, bundle, gold and first-time offer tiles go to
 * IAPManager.Purchase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ShopView : View<ShopModel, EmptyController<ShopModel>>
{
    [SerializeField]
    private int _gamechipsItemsCount = 6;
    [SerializeField]
    private int _goldItemsCount = 6;
    [SerializeField]
    private RectTransform _specialOfferItems;
    [SerializeField]
    private RectTransform _firstTimeOfferParent;
    [SerializeField]
    private RectTransform _progressiveBonusParent;
    [SerializeField]
    private RectTransform _grinderCaseParent;
    [SerializeField]
    private RectTransform _gamechipsItems;
    [SerializeField]
    private RectTransform _bundleItems;
    [SerializeField]
    private RectTransform _goldItems;
    [SerializeField]
    private ShopTile _gamechipsTilePrefab;
    [SerializeField]
    private BundleShopTile _bundleTilePrefab;
    [SerializeField]
    private ShopTile _goldTilePrefab;
    [SerializeField]
    private ProgressiveBonusShopTile _progressiveBonusTilePrefab;
    [SerializeField]
    private FirstTimeOfferShopTile _firstTimeOfferView;
    [SerializeField]
    private FirstTimeSubOfferShopTile _firstTimeSubOfferView;
    [SerializeField]
    private ShopCategoryIndicators _shopCategoryIndicators;
    [SerializeField]
    private ScrollRect _scrollRect;
    [SerializeField]
    private RectTransform _content;

    private List<ShopTile> _shopTiles = new List<ShopTile>();
    /// <summary>
    /// This makes OnShopReady build tiles once, whether it is reached through the Start check or
    /// through the ready event.
    /// </summary>
    bool _tilesCreated = false;
    /// <summary>
    /// Holds the current sub-offer tile, or null once the first-time offer parent has been cleared.
    /// </summary>
    FirstTimeSubOfferShopTile _firstTimeSubOfferTile;

    protected override void Bind()
    {
        base.Bind();
        // OnActiveCategory ignores calls until tiles exist, and OnShopReady calls it again once
        // they are built.
        Model.ActiveShopType.AddListener(OnActiveCategory, true);
    }

    protected override void Unbind()
    {
        base.Unbind();
        Model.ActiveShopType.RemoveListener(OnActiveCategory);
    }

    protected override void Awake()
    {
        base.Awake();
        if (Model == null)
        {
            Model = DashboardModelsContainer.Instance.ShopModel;
        }
    }

    protected override void Start()
    {
        base.Start();
        // These parents start hidden so SpecialOfferCount ignores them until a tile arrives.
        _firstTimeOfferParent.gameObject.SetActive(false);
        _progressiveBonusParent.gameObject.SetActive(false);
        _grinderCaseParent.gameObject.SetActive(false);
        SetOffests();
        ShopService.Instance.OnShopReady += OnShopReady;
        IAPManager.Instance.OnPurchaseResult += UpdatePurchaseResult;
        SpecialOfferManager.Instance.OnFirstTimeOfferReady += CreateFirstTimeOfferView;
        SpecialOfferManager.Instance.OnFirstTimeSubOfferReady += CreateFirstTimeSubOfferView;
        SpecialOfferManager.Instance.OnFirstTimeOfferRemove += RemoveFirstTimeOfferView;
        SpecialOfferManager.Instance.OnFirstTimeSubOfferRemove += RemoveFirstTimeOfferView;

        // This covers a shop that was already ready before the subscription above.
        if (ShopService.Instance.IsShopReadyToShow())
        {
            OnShopReady();
        }

        DashboardModelsContainer.Instance.ProgressiveBonusModel.BonusStatusReady += CreateProgressiveBonusTile;
        SwipeableView sw = GetComponent<SwipeableView>();
        sw.OnMove += OnMove;
    }


    protected override void OnDestroy()
    {
        // Each singleton is checked before unsubscribing. SpecialOfferManager uses Unity's object
        // truth test rather than a null comparison.
        if (ShopService.Instance != null)
        {
            ShopService.Instance.OnShopReady -= OnShopReady;
        }

        if (SpecialOfferManager.Instance)
        {
            SpecialOfferManager.Instance.OnFirstTimeOfferReady -= CreateFirstTimeOfferView;
            SpecialOfferManager.Instance.OnFirstTimeSubOfferReady -= CreateFirstTimeSubOfferView;
            SpecialOfferManager.Instance.OnFirstTimeOfferRemove -= RemoveFirstTimeOfferView;
            SpecialOfferManager.Instance.OnFirstTimeSubOfferRemove -= RemoveFirstTimeOfferView;
        }

        if (IAPManager.Instance != null)
        {
            IAPManager.Instance.OnPurchaseResult -= UpdatePurchaseResult;
        }

        foreach (ShopTile tile in _shopTiles)
        {
            tile.OnClick -= Purchase;
        }

        if (DashboardModelsContainer.Instance != null)
        {
            DashboardModelsContainer.Instance.ProgressiveBonusModel.BonusStatusReady -= CreateProgressiveBonusTile;
        }
        
        SwipeableView sw = GetComponent<SwipeableView>();
        sw.OnMove -= OnMove;
        
        base.OnDestroy();
    }

    private void OnMove(bool move)
    {
        // The ScrollRect scrolls horizontally only while the SwipeableView reports no move.
        _scrollRect.horizontal = !move;
    }


    private void CreateFirstTimeOfferView()
    {
        _firstTimeOfferParent.gameObject.SetActive(true);
        FirstTimeOfferShopTile firstTimeOfferViewTile = Instantiate(_firstTimeOfferView.gameObject).GetComponent<FirstTimeOfferShopTile>();
        firstTimeOfferViewTile.UpdateData();
        firstTimeOfferViewTile.transform.SetParent(_firstTimeOfferParent);
        // SetParent keeps world scale by changing local scale, so local scale is reset to match
        // the parent.
        firstTimeOfferViewTile.transform.localScale = Vector3.one;
        firstTimeOfferViewTile.OnClick += Purchase;
    }

    private void RemoveFirstTimeOfferView()
    {
        // Destroy takes effect at the end of the frame, so childCount still counts these tiles
        // until then. Both the offer remove event and the sub-offer remove event use this method.
        foreach (Transform child in _firstTimeOfferParent)
        {
            Destroy(child.gameObject);
        }

        _firstTimeSubOfferTile = null;
        _firstTimeOfferParent.gameObject.SetActive(false);
    }

    private void CreateFirstTimeSubOfferView()
    {
        // This clears any earlier tile and the sub-offer reference first, so the parent ends up
        // holding only the new sub-offer tile.
        RemoveFirstTimeOfferView();
        _firstTimeOfferParent.gameObject.SetActive(true);

        if(_firstTimeSubOfferTile == null)
        {
            _firstTimeSubOfferTile = Instantiate(_firstTimeSubOfferView.gameObject).GetComponent<FirstTimeSubOfferShopTile>();
            _firstTimeSubOfferTile.transform.SetParent(_firstTimeOfferParent);
            _firstTimeSubOfferTile.transform.localScale = Vector3.one;
        }
        else
        {
            _firstTimeSubOfferTile.UnsubscribeTimer();
        }

        _firstTimeSubOfferTile.UpdateData();
    }

    private void SetOffests()
    {
        // Zeroing only the horizontal offsets makes the rect span its horizontal anchors while its
        // vertical offsets stay as they are.
        var rt = gameObject.GetComponent<RectTransform>();
        rt.offsetMin = new Vector2(0, rt.offsetMin.y);
        rt.offsetMax = new Vector2(0, rt.offsetMax.y);
    }

    private void OnActiveCategory(ShopModel.ShopCategory value)
    {
        if (_shopTiles.Count > 0)
        {
            // Running on the global runner ties the coroutine to that object rather than to this
            // view.
            GlobalCoroutineRunner.Instance.StartCoroutine(ScrollToCategory(value));
        }
    }

    private IEnumerator ScrollToCategory(ShopModel.ShopCategory category)
    {
        // Waiting one frame lets the newly built tiles be laid out before their widths are read.
        yield return null;
        int index = 0;
        // The index is the number of tile columns before the category. Gamechips start after the
        // special offers, gold also after the gamechip and bundle tiles, and any other category
        // stays at 0.
        switch (category)
        {
            case ShopModel.ShopCategory.GAMECHIPS:
                {
                    index = SpecialOfferCount();
                    break;
                }
            case ShopModel.ShopCategory.GOLD:
                {
                    index = SpecialOfferCount() + _gamechipsItems.childCount + _bundleItems.childCount;
                    break;
                }
        }

        float contentWidth = _content.rect.width;
        float viewWidth = _content.parent.GetComponent<RectTransform>().rect.width;
        float columnWidth = _shopTiles[0].GetComponent<RectTransform>().rect.width;
        float spacing = _content.GetComponent<HorizontalLayoutGroup>().spacing;

        // Each column moves the normalized position by column width plus spacing over the
        // scrollable width. Example: columns 200 wide with spacing 20, content 2000 and view 900
        // give 220 / 1100 = 0.2 per column, so index 3 scrolls to 0.6. All columns are taken as
        // wide as the first tile.
        _scrollRect.horizontalNormalizedPosition = index * ((columnWidth + spacing) / (contentWidth - viewWidth));
    }

    private int SpecialOfferCount()
    {
        int specialOffersCount = 0;
        // Only parents shown at the time are counted, so a parent hidden by
        // RemoveFirstTimeOfferView adds nothing even before its children are destroyed.
        if (_firstTimeOfferParent.gameObject.activeSelf)
        {
            specialOffersCount += _firstTimeOfferParent.childCount;
        }
        if (_progressiveBonusParent.gameObject.activeSelf)
        {
            specialOffersCount += _progressiveBonusParent.childCount;
        }
        if (_grinderCaseParent.gameObject.activeSelf)
        {
            specialOffersCount += _grinderCaseParent.childCount;
        }
        return specialOffersCount;
    }

    private void OnShopReady()
    {
        if (!_tilesCreated)
        {
            _tilesCreated = true;
            // Index 1 is the most-popular position in every list. Bundles count it after the
            // gamechip items, as traced in CreateBundleTiles.
            CreateGamechipsTiles(1);
            CreateBundleTiles(1);
            CreateGoldTiles(1);

            UpdatePanels();
            OnActiveCategory(Model.ActiveShopType.Value);
        }
    }

    private void UpdatePurchaseResult(string id, IAPPurchaseResult result)
    {

    }

    private void UpdatePanels()
    {
        UpdatePanel(_specialOfferItems);
        UpdatePanel(_gamechipsItems);
        // Bundles show whenever they have any child, active or not, and no indicator is toggled
        // for them.
        _bundleItems.gameObject.SetActive(_bundleItems.childCount > 0);
        UpdatePanel(_goldItems);
    }

    /// <summary>
    /// Every panel passed here must have a registered indicator tracking it, because the lookup
    /// result is dereferenced.
    /// </summary>
    private void UpdatePanel(RectTransform panel)
    {
        int activeChilds = 0;
        for (int i = 0; i < panel.childCount; i++)
        {
            if (panel.GetChild(i).gameObject.activeSelf)
            {
                activeChilds++;
            }
        }
        bool active = activeChilds > 0;
        panel.gameObject.SetActive(active);
        ShopCategoryIndicator indicator = _shopCategoryIndicators.GetIndicatorForTransform(panel);
        indicator.gameObject.SetActive(active);
    }

    private void CreateProgressiveBonusTile()
    {
        ProgressiveBonusShopTile progressiveBonusTile = Instantiate(_progressiveBonusTilePrefab.gameObject).GetComponent<ProgressiveBonusShopTile>();
        progressiveBonusTile.transform.SetParent(_progressiveBonusParent);
        progressiveBonusTile.transform.localScale = Vector3.one;
        progressiveBonusTile.Model = DashboardModelsContainer.Instance.ProgressiveBonusModel;

        // Removing its own subscription stops later BonusStatusReady events from adding more
        // tiles.
        DashboardModelsContainer.Instance.ProgressiveBonusModel.BonusStatusReady -= CreateProgressiveBonusTile;

        _progressiveBonusParent.gameObject.SetActive(true);

    }

    private void CreateGamechipsTiles(int mostPopularIndex)
    {
        var gameChips = ShopService.Instance.GetItems(IAPItem.ItemType.GAME_CHIPS, -1);
        var bundles = ShopService.Instance.GetItems(IAPItem.ItemType.BUNDLE, -1);
        int i = 0;
        // j only reaches gameChips.Count - 1, so a gamechip tile is marked best value only when
        // there are no bundles. With 5 chips and 0 bundles tile 4 is marked. With 5 chips and 2
        // bundles the index is 6 and no tile is marked.
        int bestValueIndex = gameChips.Count + bundles.Count - 1;
        for (int j = 0; j < gameChips.Count; j++)
        {
            var item = gameChips[j];
            var bundle = GetBundle(item);

            ShopTile tile = Instantiate(_gamechipsTilePrefab).gameObject.GetComponent<ShopTile>();
            tile.SetData(item.ID, item.BonusPercent, bundle.vip_points, item.Price, item.ValueWithoutBonus, item.ValueWithBonus, j == mostPopularIndex, j == bestValueIndex, i);
            tile.OnClick += Purchase;
            tile.transform.SetParent(_gamechipsItems);
            tile.transform.localScale = Vector3.one;
            _shopTiles.Add(tile);
            i++;
        }
    }

    private void CreateBundleTiles(int mostPopularIndex)
    {
        var gameChips = ShopService.Instance.GetItems(IAPItem.ItemType.GAME_CHIPS, -1);
        var bundles = ShopService.Instance.GetItems(IAPItem.ItemType.BUNDLE, -1);
        int i = 0;
        for (int j = 0; j < bundles.Count; j++)
        {
            var item = bundles[j];
            var bundle = GetBundle(item);
            // Bundles without a VIP bundle or without prizes are skipped, and i counts only the
            // tiles built, so sprite indexes stay consecutive.
            if (bundle == null || bundle.prizes == null || bundle.prizes.Count == 0)
            {
                continue;
            }

            BundleShopTile tile = Instantiate(_bundleTilePrefab).gameObject.GetComponent<BundleShopTile>();
            // For most popular, bundle positions continue after the gamechips: with
            // mostPopularIndex 1 and one gamechip, bundle 0 is marked, and with two or more
            // gamechips no bundle is. Best value follows j, so a skipped last bundle leaves none
            // marked. The extra value is the sum of all gift_points prizes.
            tile.SetData(item.ID, item.BonusPercent, bundle.vip_points, item.Price, item.ValueWithoutBonus, item.ValueWithBonus, bundle.prizes.FindAll(x => x.type == "gift_points").Sum(x => x.value), j + gameChips.Count == mostPopularIndex, j == bundles.Count - 1, i);
            tile.OnClick += Purchase;
            tile.transform.SetParent(_bundleItems);
            tile.transform.localScale = Vector3.one;
            _shopTiles.Add(tile);
            i++;
        }
    }

    private void CreateGoldTiles(int mostPopularIndex)
    {
        // Gold items are capped at _goldItemsCount, and the last one built is marked best value.
        var golds = ShopService.Instance.GetItems(IAPItem.ItemType.GOLD, _goldItemsCount);

        for (int i = 0; i < golds.Count; i++)
        {
            var item = golds[i];
            var bundle = GetBundle(item);

            ShopTile tile = Instantiate(_goldTilePrefab.gameObject).GetComponent<ShopTile>();
            // The boosted amount is computed in float and then truncated, so value 1000 with bonus
            // 25 gives 1000 * 1.25 = 1250.
            tile.SetData(item.ID, item.BonusPercent, bundle.vip_points, item.Price, item.Value, (long)(item.Value * (1.0f + item.BonusPercent / 100.0f)), i == mostPopularIndex, i == golds.Count - 1, i);
            tile.OnClick += Purchase;
            tile.transform.SetParent(_goldItems);
            tile.transform.localScale = Vector3.one;
            _shopTiles.Add(tile);
        }
    }

    private VipBundle GetBundle(IAPItemDetails item)
    {
        // The VIP bundle is looked up by the item's value, under the gift_points key for gold and
        // the gc key for every other type.
        return ShopService.Instance.GetBundle(item.Value, item.Type != IAPItem.ItemType.GOLD ? "gc" : "gift_points");
    }

    private void Purchase(string id)
    {
        IAPManager.Instance.Purchase(id);
    }
}
