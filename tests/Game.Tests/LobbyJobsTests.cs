using System;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The lobby's jobs (missions, collections, VIP, news, shop, bonuses, notifications), each from the
/// program's start: a guest logs in through the scene "GameMobile" against the server stand-in, then
/// the job's view, as its prefab holds it, is driven through its components.
/// </summary>
[Collection("Server")]
public class LobbyJobsTests : IDisposable
{
    private const float TIMEOUT = 15f;

    public LobbyJobsTests()
    {
        ServerFixture.NewDevice();
        LoginManager.GuestTransferTargetLoginType = LoginType.None;
    }

    public void Dispose()
    {
        UnityEngine.Purchasing.UnityPurchasing.StandInPays = false;
        EngineLoop.Reset();
    }

    [Fact]
    public void MissionsAreListedWithDescriptionsThenClaimedAbortedAndCancelledOnceFailed()
    {
        string login = StartAsGuest();
        ObservableList<MissionModel> missions = Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList;
        Assert.True(Run(() => missions.Count == 3 && missions.All(m => m.Description != null)), "no missions with descriptions");
        MissionView view = Views().MissionView.GetComponent<MissionView>();
        Singleton<ViewsManager>.Instance.ShowMissionsView();
        EngineLoop.RunFrame();
        Func<int, MissionCardView> card = slot => view.GetComponentsInChildren<MissionCardView>().Single(c => c.Model != null && c.Model.Slot == slot);
        Assert.Equal("Play hands 20 times.", Find<Text>(card(0), "_description").text);

        // One hand played: the tournament mission (slot 1) is done and pays 5 gold.
        Progress(login, "hands=1");
        Button claim = Find<Button>(card(1), "_claimButton");
        Assert.True(Run(() => claim.interactable), "the completed mission can't be claimed");
        int gold = Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gold.Value;
        claim.onClick.Invoke();
        Assert.True(Run(() => Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gold.Value == gold + 5), "no prize");
        Assert.True(Run(() => Find<Transform>(card(1), "_lockedPanel").gameObject.activeSelf), "the claimed mission's slot is not locked");

        // Aborting the running one in slot 0 empties its slot.
        Find<Button>(card(0), "_abortButton").onClick.Invoke();
        Assert.True(Run(() => card(0).Model.Group == "waiting"), "not aborted");

        // A day passes: slot 2 failed (1 of 5); cancelling it empties its slot.
        Progress(login, "expire=1");
        Button cancel = Find<Button>(card(2), "_cancelButton");
        Assert.True(Run(() => cancel.gameObject.activeSelf && cancel.interactable), "no cancel for the failed mission");
        cancel.onClick.Invoke();
        Assert.True(Run(() => card(2).Model.Group == "waiting"), "not cancelled");
    }

    [Fact]
    public void CollectionsShowTheirLevelsAndPayLevelsAndMilestonesAndSeatBadgesShowThem()
    {
        string login = StartAsGuest();
        GrindManager grind = Singleton<GrindManager>.Instance;
        Assert.True(Run(() => grind.CashGrind != null && grind.JackpotArenaGrind != null), "no collections");

        // Enough hands to fill the first ring's five cards (100..500 points), and 150 arena points (the first two cups').
        Progress(login, "hands=60&arena=150");
        Assert.True(Run(() => grind.CashGrind.GetPrizesToClaim() == 5), "levels not filled");
        CashGrindCollectionView cash = Prefab<CashGrindCollectionView>(Views().CashGrindCollectionView, view =>
        {
            Lobby.SetField(view, "_collectionAssets", Enumerable.Range(0, 4).Select(i => new CashCollectionMilestoneAssets { CardSprites = new Sprite[5] }).ToArray());
            Lobby.SetField(view, "_collectionSprites", new System.Collections.Generic.List<Sprite>(new Sprite[4]));
            Lobby.SetField(Lobby.Field<CashGrindCard>(view, "_cashGrindCardPrefab"), "_inactiveColor", Color.gray);
            Lobby.SetField(Lobby.Field<CashGrindRing>(view, "_cashGrindRingPrefab"), "_inactiveColor", Color.gray);
        });
        Singleton<ViewsManager>.Instance.ShowCashGrindCollectionView(grind.CashGrind.GetCurrentMilestone());
        EngineLoop.RunFrame();
        CashGrindCard[] cards = Lobby.Field<ScrollRect>(cash, "_scrollRect").content.GetComponentsInChildren<CashGrindCard>().OrderBy(c => c.ItemNumber).ToArray();
        Assert.Equal(5, cards.Length);

        long chips = Chips();
        foreach (CashGrindCard card in cards)
        {
            Find<Button>(card, "_claimButton").onClick.Invoke();
            Assert.True(Run(() => grind.CashGrind.milestone[card.ItemNumber].claimed), "level " + card.ItemNumber + " not claimed");
        }
        Assert.True(Run(() => Chips() == chips + 100 + 200 + 300 + 400 + 500), "levels not paid");
        // Claimed cards keep their art, untinted.
        Assert.True(Run(() => cards.All(card => Lobby.Field<Image>(card, "_cardImage").color == Color.white)), "a claimed card's art is gone");
        CashGrindRing ring = Lobby.Field<ScrollRect>(cash, "_scrollRect").content.GetComponentInChildren<CashGrindRing>();
        Assert.True(Run(() => Find<Button>(ring, "_claimButton").gameObject.activeSelf), "ring not ready");
        Find<Button>(ring, "_claimButton").onClick.Invoke();
        Assert.True(Run(() => grind.CashGrind.collection[0].claimed && Chips() == chips + 2500), "ring not paid");
        Assert.True(Run(() => Lobby.Field<Image>(ring, "_ringImage").color == Color.white), "the claimed ring's art is gone");
        // The next ring's row: its first card fills with the next hands.
        Singleton<ViewsManager>.Instance.ShowCashGrindCollectionView(grind.CashGrind.GetCurrentMilestone());
        EngineLoop.RunFrame();
        Progress(login, "hands=4");
        CashGrindCard next = Lobby.Field<ScrollRect>(cash, "_scrollRect").content.GetComponentsInChildren<CashGrindCard>().Single(c => c.ItemNumber == 0);
        Assert.True(Run(() => Find<Button>(next, "_claimButton").gameObject.activeSelf), "the next ring's first card not ready");
        // The active card untinted, the locked ones tinted.
        Assert.Equal(Color.white, Lobby.Field<Image>(next, "_cardImage").color);
        Assert.Equal(Color.gray, Lobby.Field<Image>(next.transform.parent.GetComponentsInChildren<CashGrindCard>().Single(c => c.ItemNumber == 4), "_cardImage").color);

        // The arena collection's first cup: 50 of 50 points.
        ArenaGrindCollectionView arena = Prefab<ArenaGrindCollectionView>(Views().ArenaGrindCollectionView, view =>
        {
            Lobby.SetField(view, "_arenaGrindIds", new[] { "IDS_CUP_1", "IDS_CUP_2", "IDS_CUP_3" });
            Lobby.SetField(view, "_arenaGrindIcons", new Sprite[3]);
        });
        Singleton<ViewsManager>.Instance.ShowArenaGrindCollectionView(grind.JackpotArenaGrind.GetCurrentMilestone());
        Button claimCup = Find<Button>(arena, "_claim");
        Assert.True(Run(() => claimCup.gameObject.activeSelf && Find<Text>(arena, "_progressPercent").text.Contains("100")), "cup not ready");
        claimCup.onClick.Invoke();
        Assert.True(Run(() => grind.JackpotArenaGrind.IsMilestoneClaimed(0) && Chips() == chips + 4500), "cup not paid");
        // The points past the first cup fill the second: 100 of 100.
        Find<Button>(arena, "_goToNextLevel").onClick.Invoke();
        Assert.True(Run(() => claimCup.gameObject.activeSelf && Find<Text>(arena, "_progressPercent").text.Contains("100")), "second cup not ready");

        // A seated player's badges (here the player's own seat): one ring at a cash table, one cup at an arena.
        SlotGrindItem cashBadge = Prefab<SlotGrindItem>(null, null);
        SlotGrindItem arenaBadge = Prefab<SlotGrindItem>(null, null);
        cashBadge.SetPlayerId(PlayerId(), true);
        arenaBadge.SetPlayerId(PlayerId(), false);
        Assert.True(Run(() => Find<Text>(cashBadge, "_milestonesText").text == "1" && Find<Text>(arenaBadge, "_milestonesText").text == "1"), "no badges");
    }

    [Fact]
    public void VipPageShowsLevelPointsAndBenefitsAndClaimsTheLevelPrize()
    {
        string login = StartAsGuest();
        VipProgramModel model = Singleton<DashboardModelsContainer>.Instance.VipProgramModel;
        Assert.True(Run(() => model.LevelsInfo != null && Singleton<VIPManager>.Instance.VipStatus != null), "no VIP data");
        VipProgramView view = Prefab<VipProgramView>(null, null);

        Assert.Equal("1", Find<Text>(view, "_vipLevel").text);
        Assert.EndsWith("0</color> / 100", Find<Text>(view, "_vipPoints").text);
        Assert.Equal(Utilities.FormatMoneyDelimiter(500, "undefined"), Find<Text>(view, "_levelBonus").text);
        Assert.Equal(5, Find<Transform>(view, "_levelsGroup").GetComponentsInChildren<VipProgramLevel>().Length);
        Button claim = Find<Button>(view, "_claimLevelPrizes");
        Assert.False(claim.gameObject.activeSelf);

        // 100 hands: 100 VIP points, the first level's prize is ready.
        Progress(login, "hands=100");
        Assert.True(Run(() => claim.gameObject.activeSelf && claim.interactable), "no prize to claim");
        long chips = Chips();
        claim.onClick.Invoke();

        Assert.True(Run(() => Find<Text>(view, "_vipLevel").text == "2" && Chips() == chips + 500), "prize not paid");
        Assert.Equal("+10%", Find<Text>(view, "_happyHours").text);
        Assert.Equal("+25%", Find<Text>(view, "_dailyBonus").text);
        Assert.False(claim.gameObject.activeSelf);
    }

    [Fact]
    public void NewsShowTheBannersOfThePromotionsAndEachButtonDoesItsActionAndClaims()
    {
        StartAsGuest();
        NewsItemFactory news = Singleton<NewsItemFactory>.Instance;
        // The shop that a banner opens reads the VIP status, which comes with the lobby's first answers.
        Assert.True(Run(() => news.NewsCount.Value == 4 && Singleton<VIPManager>.Instance.VipStatus != null), "not every banner shown");
        Func<string, CrmView> banner = title => Lobby.Field<System.Collections.Generic.Dictionary<int, INewsItemView>>(Singleton<CrmManager>.Instance, "_newsViews").Values.OfType<CrmView>().SingleOrDefault(v => Find<Text>(v, "_title").text == title);
        Assert.Equal("2000 chips are waiting for you.", Find<Text>(banner("Welcome chips"), "_description").text);
        // Its button in the colour the banner names (blue), not the fallback yellow.
        Assert.Equal(new Color(0, 0, 1, 1), Find<Image>(banner("Welcome chips"), "_button").color);
        Action<string> click = title => Find<Image>(banner(title), "_button").GetComponent<Button>().onClick.Invoke();

        // Open the chips shop; the claim pays 2000 chips and the banner goes.
        long chips = Chips();
        click("Welcome chips");
        Assert.Equal(ShopModel.ShopCategory.GAMECHIPS, Singleton<DashboardModelsContainer>.Instance.ShopModel.ActiveShopType.Value);
        Assert.True(Run(() => Chips() == chips + 2000 && news.NewsCount.Value == 3), "not claimed");
        Assert.Null(banner("Welcome chips"));

        // Buy an item: its price in the label; the store (unpaid) answers the purchase failed.
        Assert.Equal("Buy for " + Singleton<IAPManager>.Instance.GetItem("com.example.poker.texas.chips1").Price, Find<Text>(banner("Chips pack"), "_buttonLabel").text);
        IAPPurchaseResult? result = null;
        Singleton<IAPManager>.Instance.OnPurchaseResult += (id, r) => result = r;
        click("Chips pack");
        Assert.True(Run(() => result != null), "no purchase");
        Assert.NotEqual(IAPPurchaseResult.OK, result);

        // Open a URL.
        var console = new System.IO.StringWriter();
        System.IO.TextWriter output = Console.Out;
        Console.SetOut(console);
        try
        {
            click("Our forum");
        }
        finally
        {
            Console.SetOut(output);
        }
        Assert.Contains("http://forum.poker.example/", console.ToString());

        // Open a location: the career view's VIP benefits page.
        click("VIP benefits");
        Assert.Equal((int)ProfileViewTab.VIP_BENEFITS, Singleton<DashboardModelsContainer>.Instance.CareerModel.SelectedPage);
        Assert.True(Run(() => news.NewsCount.Value == 0), "not every promotion claimed");
    }

    [Fact]
    public void ShopShowsTheItemTilesAndAPurchaseFailsUnpaidAndIsCreditedOncePaid()
    {
        StartAsGuest();
        Assert.True(Run(() => Singleton<IAPManager>.Instance.Status == IAPStatus.READY && Singleton<ShopService>.Instance.IsShopReadyToShow()), "shop not ready");
        ShopView shop = Shop();
        Singleton<ViewsManager>.Instance.ShowGamechipsShop("test");
        EngineLoop.RunFrame();
        ShopTile[] chipsTiles = Lobby.Field<RectTransform>(shop, "_gamechipsItems").GetComponentsInChildren<ShopTile>();
        Assert.Equal(4, chipsTiles.Length);
        Assert.Equal(2, Lobby.Field<RectTransform>(shop, "_goldItems").GetComponentsInChildren<ShopTile>().Length);
        ShopTile first = chipsTiles.Single(t => Lobby.Field<string>(t, "_id").EndsWith(".chips1"));
        IAPPurchaseResult? result = null;
        Singleton<IAPManager>.Instance.OnPurchaseResult += (id, r) => result = r;
        EngineLoop.RunFrame();

        // Unpaid: declined, the buy overlay goes away, no chips. The checkout is tracked at the store's price (0.99).
        long chips = Chips();
        Assert.Contains("price=0.99 ", Lobby.Console(() => Find<Button>(first, "_button").onClick.Invoke()));
        Assert.True(Run(() => result != null), "no purchase result");
        Assert.Equal(IAPPurchaseResult.PAYMENT_DECLINED, result);
        Assert.False(Lobby.Field<Canvas>(Singleton<ShopBuyOverlay>.Instance, "_canvas").gameObject.activeSelf);

        // Paid: the receipt check at the payment host credits the pack.
        UnityEngine.Purchasing.UnityPurchasing.StandInPays = true;
        result = null;
        Find<Button>(first, "_button").onClick.Invoke();
        Assert.True(Run(() => result != null && Chips() == chips + 50000), "paid pack not credited: " + result);
        Assert.Equal(IAPPurchaseResult.OK, result);
    }

    [Fact]
    public void DailyBonusTileInTheShopShowsTodaysPrizeAndClaimsIt()
    {
        StartAsGuest();
        ProgressiveBonusModel bonus = Singleton<DashboardModelsContainer>.Instance.ProgressiveBonusModel;
        Assert.True(Run(() => bonus.WeekPrizes != null && bonus.BonusReady.Value), "no bonus status");
        ShopView shop = Shop();
        EngineLoop.RunFrame();
        // The next status (asked for as the tile's own check does) brings the tile.
        Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendProgressiveDailyBonusInfoGetUserCommand();
        Assert.True(Run(() => Lobby.Field<RectTransform>(shop, "_progressiveBonusParent").GetComponentInChildren<ProgressiveBonusShopTile>() != null), "no tile");
        ProgressiveBonusShopTile tile = Lobby.Field<RectTransform>(shop, "_progressiveBonusParent").GetComponentInChildren<ProgressiveBonusShopTile>();
        EngineLoop.RunFrame();
        Assert.Equal("500", Find<Text>(tile, "_value").text);

        // A status while the bonus is ready (as a VIP prize claim asks for one) comes once; nothing asks again.
        int statuses = 0;
        bonus.BonusStatusReady += () => statuses++;
        Singleton<ConnectionManager>.Instance.VirtualLobbyConnection.SendProgressiveDailyBonusInfoGetUserCommand();
        Assert.False(EngineLoop.Run(() => statuses > 1, 2f), "the ready bonus's status is asked for again and again");
        Assert.Equal(1, statuses);

        long chips = Chips();
        Find<Button>(tile, "_button").onClick.Invoke();
        Assert.True(Run(() => Chips() == chips + 500 && !bonus.BonusReady.Value && bonus.DaysClaimed.Value == 1), "bonus not paid");
    }

    // ---- the start and the stand-in ----

    /// <summary>Starts the program, logs a new guest into the lobby; gives the guest's login.</summary>
    internal static string StartAsGuest()
    {
        SceneManager.RegisterScene(Program.SCENE_NAME, Program.BuildScene);
        SceneManager.LoadScene(Program.SCENE_NAME);
        Assert.True(Run(() => UnityEngine.Object.FindObjectOfType<ChooseLoginMethodView>() != null), "no login view");
        // The game scene's views manager, started before the lobby's first news arrive.
        Assert.NotNull(Singleton<ViewsManager>.Instance);
        EngineLoop.RunFrame();
        NewsPalettes();
        Find<Button>(UnityEngine.Object.FindObjectOfType<ChooseLoginMethodView>(), "_guestButton").onClick.Invoke();
        Assert.True(Run(() => UnityEngine.Object.FindObjectOfType<ConnectionManager>()?.VirtualLobbyConnection?.IsAccepted == true
            && UnityEngine.Object.FindObjectOfType<VIPManager>() != null && UnityEngine.Object.FindObjectOfType<IAPManager>() != null),
            "the guest did not reach the lobby");
        EngineLoop.RunFrame();
        return Singleton<LocalClientSettingsService>.Instance.GuestLogin;
    }

    /// <summary>The news prefab's banner holds its palettes: red, yellow, green, blue, gray, black, white.</summary>
    internal static void NewsPalettes()
    {
        CrmView banner = Lobby.Field<CrmView>(Singleton<NewsItemFactory>.Instance, "_crmView");
        Color[] palette = { new Color(1, 0, 0, 1), new Color(1, 0.9f, 0, 1), new Color(0, 1, 0, 1), new Color(0, 0, 1, 1), Color.gray, Color.black, Color.white };
        Lobby.SetField(banner, "_buttonColors", palette);
        Lobby.SetField(banner, "_labelColors", palette);
    }

    /// <summary>The stand-in plays for the player (its admin route): hands, arena points, a day passing.</summary>
    internal static void Progress(string login, string query)
    {
        using (var client = new HttpClient())
        {
            client.PostAsync(ServerFixture.PORTAL + "/_standin/progress?login=" + Uri.EscapeDataString(login) + "&" + query, null)
                .Result.EnsureSuccessStatusCode();
        }
    }

    /// <summary>The component T on the given view object (or a new one), its prefab fields set before it wakes.</summary>
    private static T Prefab<T>(Component holder, Action<T> setUp) where T : Component
    {
        GameObject go = holder != null ? holder.gameObject : new GameObject(typeof(T).Name);
        go.SetActive(false);
        T component = go.AddComponent<T>();
        setUp?.Invoke(component);
        go.SetActive(true);
        return component;
    }

    /// <summary>The shop view as its prefab holds it.</summary>
    internal static ShopView Shop()
    {
        return Prefab<ShopView>(Views().ShopView, view =>
        {
            // The prefab's tile icons and category markers (one for each tile panel, on the shop's canvas).
            Lobby.SetField(Lobby.Field<ShopTile>(view, "_gamechipsTilePrefab"), "_indexSprites", new Sprite[1]);
            Lobby.SetField(Lobby.Field<ShopTile>(view, "_goldTilePrefab"), "_indexSprites", new Sprite[1]);
            Lobby.SetField(Lobby.Field<ShopTile>(view, "_bundleTilePrefab"), "_indexSprites", new Sprite[1]);
            view.gameObject.AddComponent<Canvas>();
            foreach (string panel in new[] { "_specialOfferItems", "_gamechipsItems", "_goldItems" })
            {
                var marker = new GameObject(panel + "Marker").AddComponent<ShopCategoryIndicator>();
                Lobby.SetField(marker, "_tileRectTransform", Lobby.Field<RectTransform>(view, panel));
                marker.transform.SetParent(Lobby.Field<ShopCategoryIndicators>(view, "_shopCategoryIndicators").transform, false);
            }
        });
    }

    private static long Chips()
    {
        return Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.Value;
    }

    private static int PlayerId()
    {
        return Singleton<MobileAppParams>.Instance.GetSessionParams().PlayerID;
    }

    private static PokerViewsConfigurator Views()
    {
        return Singleton<ViewsManager>.Instance.Configurator;
    }

    private static bool Run(Func<bool> condition)
    {
        return EngineLoop.Run(condition, TIMEOUT);
    }

    /// <summary>The component T on the view's child named after the view's field.</summary>
    private static T Find<T>(Component view, string name) where T : Component
    {
        T found = view.GetComponentsInChildren<T>(true).FirstOrDefault(c => c.gameObject.name == name);
        Assert.True(found != null, view.GetType().Name + " has no " + typeof(T).Name + " " + name);
        return found;
    }
}
