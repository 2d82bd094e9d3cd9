using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The shop's offers from the program's start against the server stand-in: the contextual offer of
/// the buy-in window, the VIP bundles of the shop, the first-time offer and its instalments.
/// </summary>
[Collection("Server")]
public class OfferTests : IDisposable
{
    private IAPPurchaseResult? _result;

    public OfferTests()
    {
        Lobby.NewDevice();
    }

    public void Dispose()
    {
        UnityEngine.Purchasing.UnityPurchasing.StandInPays = false;
        EngineLoop.Reset();
    }

    [Fact]
    public void TheBuyInWindowOffersTheChipsPackForTheBalanceAndBuysIt()
    {
        LobbyJobsTests.StartAsGuest();
        Assert.True(Lobby.Run(() => Lobby.Ready() && ShopService.Instance.IsShopReadyToShow()), "shop not ready");
        // The window prefab: its chip icons; its offer: the chips category, its tile's icons.
        BuyInWindowView window = Lobby.Field<BuyInWindowView>(WindowViewFactory.Instance, "_buyInWindowView");
        Lobby.SetField(window, "_gamechipsSprites", new Sprite[3]);
        ContextualOffer prefab = Lobby.Field<ContextualOffer>(window, "_contextualOffer");
        Lobby.SetField(Lobby.Field<ShopTile>(prefab, "_gamechipsTilePrefab"), "_indexSprites", new Sprite[1]);
        Lobby.SetField(prefab, "_offerCategory", ShopModel.ShopCategory.GAMECHIPS);

        Lobby.AddTablesScreen();
        Lobby.Click(ViewsManager.Instance.Configurator.PlayView.GetComponent<PlayView>(), "_quickPlay");
        Lobby.WaitForTable();
        ContextualOffer offer = Lobby.Field<ContextualOffer>(Lobby.WaitForWindow<BuyInWindowView>(), "_contextualOffer");

        // Twice the 10 000 chips is nearest the 50 000 pack.
        ShopTile tile = Lobby.Field<ShopTile>(offer, "_gamechipsTile");
        Assert.True(tile.gameObject.activeSelf);
        Assert.Equal(Utilities.FormatMoneyDelimiter(50000, "undefined"), Lobby.Find<Text>(tile, "_newValue").text);
        long chips = Chips();
        Buy(tile, "_button");
        Assert.True(Lobby.Run(() => _result == IAPPurchaseResult.OK && Chips() == chips + 50000), "not credited: " + _result);
    }

    [Fact]
    public void AnOfferTurnedToGoldKeepsNoChipsTile()
    {
        // An offer as a window's prefab holds it (chips), turned to gold as the win window does after a preliminary.
        GameObject holder = new GameObject("ContextualOffer");
        holder.SetActive(false);
        ContextualOffer offer = holder.AddComponent<ContextualOffer>();
        Lobby.SetField(offer, "_offerCategory", ShopModel.ShopCategory.GAMECHIPS);
        holder.SetActive(true);
        GameObject chipsTile = Lobby.Field<ShopTile>(offer, "_gamechipsTile").gameObject;
        GameObject bundleTile = Lobby.Field<BundleShopTile>(offer, "_bundleTile").gameObject;

        offer.SetOfferCategory(ShopModel.ShopCategory.GOLD);
        EngineLoop.RunFrame();
        Assert.True(chipsTile == null && bundleTile == null, "the chips tiles stay in the offer");
        Assert.NotNull(Lobby.Field<ShopTile>(offer, "_goldTile"));
    }

    [Fact]
    public void TheShopShowsTheVipBundleWithItsGoldAndThePurchasePaysIt()
    {
        LobbyJobsTests.StartAsGuest();
        Assert.True(Lobby.Run(() => ShopService.Instance.IsShopReadyToShow()), "shop not ready");
        ShopView shop = LobbyJobsTests.Shop();
        ViewsManager.Instance.ShowGamechipsShop("test");
        EngineLoop.RunFrame();

        BundleShopTile bundle = Lobby.Field<RectTransform>(shop, "_bundleItems").GetComponentsInChildren<BundleShopTile>().Single();
        Assert.Equal("100", Lobby.Find<Text>(bundle, "_goldValue").text);
        Assert.Equal("+1000", Lobby.Find<Text>(bundle, "_vipPoints").text);
        long chips = Chips();
        int gold = PlayerManager.Instance.OurPlayerInfoMoney.Gold.Value;
        Buy(bundle, "_button");
        Assert.True(Lobby.Run(() => Chips() == chips + 1000000 && PlayerManager.Instance.OurPlayerInfoMoney.Gold.Value == gold + 100), "bundle not paid");
    }

    [Fact]
    public void TheFirstTimeOfferComesBackOnTheNextVisitIsBoughtAndPaysAnInstalmentEachDay()
    {
        string login = LobbyJobsTests.StartAsGuest();

        // The next start: the shop (made from its prefab) and the news are in the scene before the lobby's promotions arrive.
        StartTests.Restart();
        LobbyJobsTests.NewsPalettes();
        LobbyJobsTests.Shop();
        EngineLoop.RunFrame();
        ShopView shop = ViewsManager.Instance.Configurator.ShopView.GetComponent<ShopView>();
        RectTransform offers = Lobby.Field<RectTransform>(shop, "_firstTimeOfferParent");
        Func<FirstTimeOfferShopTile> tiles = () => offers.GetComponentsInChildren<FirstTimeOfferShopTile>().SingleOrDefault();
        Assert.True(Lobby.Run(() => tiles() != null), "no offer in the shop");
        FirstTimeOfferShopTile tile = tiles();
        Assert.Equal("+100%", Lobby.Find<Text>(tile, "_bonus").text);
        Assert.Equal("20", Lobby.Find<Text>(tile, "_goldValue").text);

        // Its news item opens the shop on the special offers, whichever shop is asked for meanwhile.
        var newsItems = Lobby.Field<System.Collections.Generic.List<INewsItemView>>(Lobby.Field<NewsView>(NewsItemFactory.Instance, "_newsView"), "_viewList");
        Lobby.Click(newsItems.OfType<FirstTimeOfferView>().Single(), "_buyButton");
        ViewsManager.Instance.ShowGamechipsShop("test");
        Assert.Equal(ShopModel.ShopCategory.SPECIAL_OFFER, DashboardModelsContainer.Instance.ShopModel.ActiveShopType.Value);

        long chips = Chips();
        Buy(tile, "_button");
        Assert.True(Lobby.Run(() => _result == IAPPurchaseResult.OK && Chips() == chips + 100000), "offer not credited: " + _result);
        Assert.Empty(newsItems.OfType<FirstTimeOfferView>());

        // The instalments: today's is claimed once; the next one a day later.
        Func<FirstTimeSubOfferShopTile> instalments = () => offers.GetComponentsInChildren<FirstTimeSubOfferShopTile>().LastOrDefault();
        Assert.True(Lobby.Run(() => instalments() != null && Lobby.Find<Button>(instalments(), "_button").interactable), "no instalment to claim");
        Assert.Equal("0/5", Lobby.Find<Text>(instalments(), "_claimDescription").text);
        Lobby.Click(instalments(), "_button");
        Assert.True(Lobby.Run(() => Chips() == chips + 120000 && Lobby.Find<Text>(instalments(), "_claimDescription").text == "1/5"), "instalment not paid");
        Assert.False(Lobby.Find<Button>(instalments(), "_button").interactable);

        LobbyJobsTests.Progress(login, "expire=1");
        Assert.True(Lobby.Run(() => Lobby.Find<Button>(instalments(), "_button").interactable), "no instalment the next day");
        Lobby.Click(instalments(), "_button");
        Assert.True(Lobby.Run(() => Chips() == chips + 140000 && Lobby.Find<Text>(instalments(), "_claimDescription").text == "2/5"), "second instalment not paid");
    }

    /// <summary>Buys the tile's item with the IAP stand-in paying (its receipt checked by the payment host).</summary>
    private void Buy(Component tile, string button)
    {
        UnityEngine.Purchasing.UnityPurchasing.StandInPays = true;
        IAPManager.Instance.OnPurchaseResult += (id, result) => _result = result;
        EngineLoop.RunFrame();
        Lobby.Click(tile, button);
    }

    private static long Chips()
    {
        return PlayerManager.Instance.OurPlayerInfoMoney.Gamechips.Value;
    }
}
