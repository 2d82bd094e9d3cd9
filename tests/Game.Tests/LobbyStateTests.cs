/*
 * Builds lobby messages in the server's framing with ScriptedTableServer.Message: stakes as
 * IGM_TABLE, and everything else as an IGM_GAME_LOGIC_MESSAGE carrying a command name and a JSON
 * string. It passes them to an unconnected VirtualLobbyConnection through HandleMessage. The
 * results are then read from the singletons (PlayerManager, ClientSettingsService,
 * DashboardModelsContainer, GrindManager) and from views made with Lobby.AddUnder. Private view
 * fields are reached by name with Lobby.Field, Lobby.Find and Lobby.SetField. Singleton state is
 * shared, so each test starts from ServerFixture.NewDevice() and ends with EngineLoop.Reset() in
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Lobby state as the lobby's messages fill it (fed to a lobby connection, as the server sends
/// them), read through src's own views and rules: the default stake, the arenas the player can
/// drop to, the missions, the arena cups, the contextual offer, the friends list, the VIP levels.
/// </summary>
[Collection("Server")]
public class LobbyStateTests : IDisposable
{
    private const float TIMEOUT = 20f;

    private readonly VirtualLobbyConnection _lobby;

    public LobbyStateTests()
    {
        ServerFixture.NewDevice();
        // Ports are empty and no connection is opened; the object is used only as the entry point
        // for HandleMessage.
        _lobby = new VirtualLobbyConnection(new ConnectionConfig(), "127.0.0.1", new List<ushort>());
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }

    [Fact]
    public void PlayScreenShowsTheDefaultStakeOnceTheLobbySendsStakes()
    {
        // The balance is set before the stakes arrive, so the stake can be chosen as soon as they
        // come.
        Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.Value = 5000;
        PlayView play = Lobby.AddUnder<PlayView>(null, null);
        Text stats = Lobby.Field<Text>(play, "_tabelStats");
        // With no stakes yet, the stats line stays hidden.
        Assert.False(stats.gameObject.activeSelf);

        SendTexasStakes();

        // No saved stake: the cheapest.
        Assert.True(stats.gameObject.activeSelf);
        Assert.Equal("<color=#FACF5CFF>10/20</color> " + LocalizationManager.GetText("IDS_TEXAS"), stats.text);

        // A saved stake the balance can't buy into: the highest one it can.
        ClientSettingsService.Instance.StakesHoldem.Value = 3;
        Assert.StartsWith("<color=#FACF5CFF>50/100</color>", stats.text);

        // A play screen made once the stakes are there shows the stake at once.
        Text later = Lobby.Field<Text>(Lobby.AddUnder<PlayView>(null, null), "_tabelStats");
        Assert.True(later.gameObject.activeSelf);
        Assert.StartsWith("<color=#FACF5CFF>50/100</color>", later.text);
    }

    [Fact]
    public void VipPageShownBeforeTheLevelsArriveShowsThemWhenTheyCome()
    {
        VipProgramView vip = Lobby.AddUnder<VipProgramView>(null, null);
        // Lobby.Console captures what the frame logs; a frame drawn with no levels yet must log no
        // exception.
        Assert.DoesNotContain("[Exception]", Lobby.Console(() => EngineLoop.RunFrame()));

        _lobby.HandleMessage(GameLogic("vip_program_config", "[{\"level_bonus\":500,\"free_arena\":\"bronze\"},{\"level_bonus\":1000,\"free_arena\":\"bronze\"}]"));
        Assert.Equal(2, Lobby.Field<List<VipProgramLevel>>(vip, "_levels").Count);
        Assert.DoesNotContain("[Exception]", Lobby.Console(() => EngineLoop.RunFrame()));
    }

    [Fact]
    public void FriendsListedAfterTheBuddiesPageWasBuiltAreRemovedFromIt()
    {
        PlayersPanel panel = Lobby.AddUnder<PlayersPanel>(null, null);
        // The panel is bound to the singleton's live BuddiesList, so friends that arrive later
        // show up in the already built page.
        panel.Model = new PlayersPanelModel { BuddiesList = Singleton<BuddiesManager>.Instance.BuddiesList };
        PlayerList list = Lobby.Find<PlayerList>(panel, "_buddyList");
        foreach (int id in new[] { 7, 8 })
        {
            // Each payload is the id, the name "Friend"+id, a bool and an int, in that order.
            _lobby.HandleMessage(ScriptedTableServer.Message(MessageType.IGM_ONLINE_FRIEND, w => { w.Write(id); w.WriteUTFString("Friend" + id); w.Write(true); w.Write(0); }));
        }

        _lobby.HandleMessage(ScriptedTableServer.Message(MessageType.IGM_ONLINE_FRIEND_REMOVE, w => w.Write(7)));
        Assert.Null(list.GetItem(7));
        // Removing friend 7 leaves 8 as the selected item.
        Assert.Same(list.GetItem(8), list.Selected);
    }

    [Theory]
    [InlineData(GameType.POKER_TEXAS, false, 2, 5000L, 0, 2)]     // saved stake affordable: kept
    [InlineData(GameType.POKER_TEXAS, false, 3, 5000L, 0, 2)]     // too dear: highest affordable
    [InlineData(GameType.POKER_TEXAS, false, 3, 100L, 0, 3)]      // nothing affordable: saved kept
    [InlineData(GameType.POKER_TEXAS, false, 9, 5000L, 0, 1)]     // unknown saved stake: cheapest
    [InlineData(GameType.POKER_TEXAS, true, 1, 100L, 3, 3)]       // auto: the server's stake for one table
    [InlineData(GameType.POKER_TEXAS, true, 3, 100000L, 0, 1)]    // auto without one for one table: cheapest
    [InlineData(GameType.POKER_OMAHA, false, 13, 5000L, 0, 12)]   // Omaha: its own stakes and saved stake
    [InlineData(GameType.POKER_OMAHA, true, 11, 100L, 13, 13)]    // Omaha auto: its own auto stakes
    public void DefaultStakeFollowsSettingsBalanceAndTheServersAutoStakes(GameType gameType, bool auto, int saved, long balance, int autoForOneTable, int expected)
    {
        SendTexasStakes();
        // The Omaha stakes 11 to 13 copy the Texas blinds and buy-ins of stakes 1 to 3, so the
        // same balances pick the matching level.
        _lobby.HandleMessage(Stake(GameType.POKER_OMAHA, 11, 10, 20, 400, 2000));
        _lobby.HandleMessage(Stake(GameType.POKER_OMAHA, 12, 50, 100, 2000, 10000));
        _lobby.HandleMessage(Stake(GameType.POKER_OMAHA, 13, 500, 1000, 20000, 100000));
        // The one-table entry is sent only when the row gives a positive stake; the two-table
        // entry (stake 2) is always sent. The list goes under "cash" or "cash_omaha" to match the
        // game type.
        string oneTable = autoForOneTable > 0 ? "{\"tables_count\":1,\"stakes_id\":" + autoForOneTable + "}," : string.Empty;
        string autoStakes = "[" + oneTable + "{\"tables_count\":2,\"stakes_id\":2}]";
        _lobby.HandleMessage(GameLogic("auto_stakes", gameType == GameType.POKER_OMAHA
            ? "{\"cash_omaha\":" + autoStakes + "}"
            : "{\"cash\":" + autoStakes + "}"));

        ClientSettingsService.Instance.AutoStakes.Value = auto;
        // Only the tested game's saved stake comes from the row; the other is fixed (2 or 12), so
        // it cannot affect the result.
        ClientSettingsService.Instance.StakesHoldem.Value = gameType == GameType.POKER_OMAHA ? 2 : saved;
        ClientSettingsService.Instance.StakesOmaha.Value = gameType == GameType.POKER_OMAHA ? saved : 12;
        Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.Value = balance;

        Assert.Equal(expected, StakesUtilities.GetDefaultStakesId(gameType));
    }

    [Fact]
    public void OutOfMoneyArenaWindowOffersTheDearestArenaTheBalanceStillPays()
    {
        SendArenas();
        PlayerManager player = Singleton<PlayerManager>.Instance;
        player.OurPlayerInfoMoney.Gamechips.Value = 6000;

        // For arena 121 (20 000) and a balance of 6 000, the active round-0 chip arenas that are
        // cheaper are 101 (1 000) and 111 (5 000); the dearest one it pays is 111.
        var window = (Component)Singleton<WindowViewFactory>.Instance.CreateArenaOutOfMoneyWindow("no chips", false, 121, true);
        GameObject lowerStakes = Lobby.Field<Button>(window, "_lowerStakesButton").gameObject;

        Assert.True(lowerStakes.activeSelf);
        Assert.Equal(111, Lobby.Field<int>(window, "_lowerStakeId"));
        Assert.Equal("IDS_MOREGC_HEADER", Lobby.Field<LocalizableText>(window, "_headerText").IDS);

        // At 500, no cheaper arena is affordable. The button hides on the balance change alone,
        // without rebuilding the window.
        player.OurPlayerInfoMoney.Gamechips.Value = 500;

        Assert.False(lowerStakes.activeSelf);
    }

    [Theory]
    [InlineData(121, 100000L, 0, "101,111")]  // same round and currency, active, cheaper; cheapest first
    [InlineData(121, 3000L, 0, "101")]        // only what the balance pays
    [InlineData(101, 100000L, 0, "")]         // nothing cheaper
    [InlineData(132, 100000L, 20, "131")]     // a gold arena goes by the gold balance
    [InlineData(999, 100000L, 100, "")]       // unknown arena
    public void AvailableArenasForABalance(int templateId, long gamechips, int gold, string expected)
    {
        // 102 (round 1) and 112 (inactive) never appear, because the list keeps only active arenas
        // of the same round.
        SendArenas();

        List<JackpotArenaConfig> arenas = Singleton<DashboardModelsContainer>.Instance.JackpotArenaModel.GetAvailableArenaList(templateId, gamechips, gold);

        // For example, template 132 with 20 gold: the gold arenas are 131 (10) and 132 (50), and
        // only 131 is both cheaper and affordable.
        Assert.Equal(expected, string.Join(",", arenas.Select(a => a.TemplateId)));
    }

    [Fact]
    public void MissionsFromTheServerBecomeModelsWithTheirDescriptionsAndUpdateInTheirSlots()
    {
        ObservableList<MissionModel> missions = Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionList;
        long now = TimeUtils.GetTimestampNow();

        _lobby.HandleMessage(GameLogic("missions", Missions(2, 0)));
        // The count is polled because the models appear only once their descriptions have been
        // resolved, which is not immediate.
        Assert.True(EngineLoop.Run(() => missions.Count == 2, TIMEOUT), "no mission descriptions");

        MissionModel first = missions.Find(m => m.Slot == 0);
        Assert.Equal("win_hands", first.ID);
        Assert.Equal(2, first.Counter);
        Assert.Equal(5, first.Target);
        Assert.Equal(1000L, first.PrizeValue);
        // The test expects the mission to be abortable when abort_block_timestamp is 0, even
        // though the JSON sends "abortable":0.
        Assert.True(first.Abortable);
        Assert.Contains("Win", first.Description);

        // Known missions: updated in place at once, their descriptions kept; aborting is blocked.
        int updates = 0;
        missions.ItemUpdated += (index, model) => updates++;
        // The counter of slot 0 reaches its target of 5, and the abort block is moved an hour
        // ahead.
        _lobby.HandleMessage(GameLogic("missions", Missions(5, now + 3600)));

        Assert.Equal(2, missions.Count);
        Assert.Equal(2, updates);
        MissionModel updated = missions.Find(m => m.Slot == 0);
        Assert.Equal(5, updated.Counter);
        Assert.False(updated.Abortable);
        Assert.Contains("Win", updated.Description);
        // Only slot 0 is ready to claim (5 of 5); slot 1 is still at 0 of 3.
        Assert.Equal(1, Singleton<DashboardModelsContainer>.Instance.MissionsModel.MissionsReadyToClaim);

        // A slot sent with neither target nor counter is updated too.
        _lobby.HandleMessage(GameLogic("missions", Missions(5, now + 3600, 0)));
        // Missions(…, 0) sends slot 1 with counter 0 and target 0.
        Assert.Equal(0, missions.Find(m => m.Slot == 1).Target);
    }

    [Fact]
    public void ArenaPointsPastTheCupsRequirementCompleteItAndOfferItsClaim()
    {
        _lobby.HandleMessage(GameLogic("cash_grind",
            "{\"collection\":[{\"item\":\"ring_1\",\"claimed\":false,\"levels_count\":1,\"prizes\":[]}]," +
            "\"milestone\":[{\"item\":\"card_1\",\"claimed\":false,\"points_required\":100,\"points\":0,\"prizes\":[]}]," +
            "\"arena_collection\":[{\"item\":\"cup_1\",\"claimed\":false,\"prizes\":[]}],\"arena_milestone\":{\"points\":60,\"points_required\":50}}"));

        // The arena milestone has 60 points against 50 required, so it counts as completed.
        Assert.True(Singleton<GrindManager>.Instance.JackpotArenaGrind.IsCurrentMilestoneCompleted());
        ArenaGrindCollectionView view = Lobby.AddUnder<ArenaGrindCollectionView>(null, v =>
        {
            // One cup id and one icon match the single arena_collection item sent above.
            Lobby.SetField(v, "_arenaGrindIds", new[] { "IDS_CUP_1" });
            Lobby.SetField(v, "_arenaGrindIcons", new Sprite[1]);
        });
        Assert.True(Lobby.Find<Button>(view, "_claim").gameObject.activeSelf);
    }

    [Fact]
    public void BuyInWindowOffersTheChipsPackNearestItsBuyInOrTheBalance()
    {
        IAPManager iap = Singleton<IAPManager>.Instance;
        iap.Initialize(ServerFixture.PORTAL, 3000, 1, 0, "en");
        // The store items come from the portal, so the test waits for the IAP manager to load
        // them.
        Assert.True(EngineLoop.Run(() => iap.Status == IAPStatus.READY, TIMEOUT), "store not ready");
        List<IAPItemDetails> chips = iap.GetItems(item => item.Type == IAPItem.ItemType.GAME_CHIPS);
        // Only the chip bundles are sent at this point, under the currency "gc".
        _lobby.HandleMessage(GameLogic("vip_bundles", Bundles(chips, "gc")));
        Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.Value = 50000;

        Sprite sprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        BuyInWindowView window = Lobby.AddUnder<BuyInWindowView>(null, view =>
        {
            Lobby.SetField(view, "_gamechipsSprites", new[] { sprite });
            ContextualOffer offer = Lobby.Field<ContextualOffer>(view, "_contextualOffer");
            Lobby.SetField(offer, "_offerCategory", ShopModel.ShopCategory.GAMECHIPS);
            // The tile prefab needs its sprites before the offer builds its tile from it.
            Lobby.SetField(Lobby.Field<ShopTile>(offer, "_gamechipsTilePrefab"), "_indexSprites", new[] { sprite });
        });
        var model = new BuyInWindowModel { TableGID = "T5" };
        model.MinValue.Value = 40000;
        model.MaxValue.Value = 100000;
        // MinValue 40 000 is the buy-in used below; five times it is 200 000.
        model.Bankroll.Value = 50000;
        window.Model = model;
        ContextualOffer contextualOffer = Lobby.Field<ContextualOffer>(window, "_contextualOffer");
        ShopTile tile = Lobby.Field<ShopTile>(contextualOffer, "_gamechipsTile");

        // Until the gold bundles arrive the shop is not ready: locked.
        Assert.True(Lobby.Field<GameObject>(contextualOffer, "_lockedStatePanel").activeSelf);
        Assert.False(tile.gameObject.activeSelf);

        List<IAPItemDetails> gold = iap.GetItems(item => item.Type == IAPItem.ItemType.GOLD);
        // The gold bundles arrive under "gift_points", which makes the offer ready.
        _lobby.HandleMessage(GameLogic("vip_bundles", Bundles(gold, "gift_points")));

        // Five times the buy-in (200 000) is nearest the 150 000 pack.
        Assert.False(Lobby.Field<GameObject>(contextualOffer, "_lockedStatePanel").activeSelf);
        Assert.True(tile.gameObject.activeSelf);
        Assert.Equal(Utilities.FormatMoneyDelimiter(150000), Lobby.Field<Text>(tile, "_newValue").text);

        // Twice a balance of 200 000 is nearest the 500 000 pack (with its 10% bonus).
        Singleton<PlayerManager>.Instance.OurPlayerInfoMoney.Gamechips.Value = 200000;

        // The tile reacts to the balance change by itself: it now shows the 500 000 pack as 550
        // 000 and turns its bonus panel on.
        Assert.Equal(Utilities.FormatMoneyDelimiter(550000), Lobby.Field<Text>(tile, "_newValue").text);
        Assert.True(Lobby.Field<GameObject>(tile, "_bonusPanel").activeSelf);
    }

    /// <summary>
    /// Three Texas levels, cheapest first. Minimum buy-ins of 400, 2 000 and 20 000 decide which
    /// level each balance can pay.
    /// </summary>
    private void SendTexasStakes()
    {
        _lobby.HandleMessage(Stake(GameType.POKER_TEXAS, 1, 10, 20, 400, 2000));
        _lobby.HandleMessage(Stake(GameType.POKER_TEXAS, 2, 50, 100, 2000, 10000));
        _lobby.HandleMessage(Stake(GameType.POKER_TEXAS, 3, 500, 1000, 20000, 100000));
    }

    /// <summary>
    /// Arenas by template: 1xx preliminary rounds paid in chips (102 a jackpot round, 112 closed),
    /// 13x paid in gold.
    /// </summary>
    private void SendArenas()
    {
        _lobby.HandleMessage(GameLogic("jackpot_arena_info",
            "{\"arena_types\":[\"bronze\",\"silver\",\"golden\"],\"bonus_timestamps\":{}," +
            "\"arenas\":[" +
            Arena(101, "bronze", 0, "gc", 1000, true) + "," +
            Arena(102, "bronze", 1, "gc", 1000, true) + "," +
            Arena(111, "silver", 0, "gc", 5000, true) + "," +
            Arena(112, "silver", 0, "gc", 2000, false) + "," +
            Arena(121, "golden", 0, "gc", 20000, true) + "," +
            Arena(131, "bronze", 0, "gift_points", 10, true) + "," +
            Arena(132, "silver", 0, "gift_points", 50, true) + "]}"));
    }

    private static string Arena(int templateId, string type, int round, string buyinType, long buyin, bool active)
    {
        // Prizes hold a single entry of ten times the buy-in; the tests never read it.
        return "{\"TemplateId\":" + templateId + ",\"ArenaType\":\"" + type + "\",\"Round\":" + round +
            ",\"BuyinType\":\"" + buyinType + "\",\"BuyinValue\":" + buyin + ",\"IsActive\":" + (active ? "true" : "false") +
            ",\"Prizes\":[" + buyin * 10 + "]}";
    }

    /// <summary>
    /// Slot 0 takes the counter that is passed in, against a target of 5. Slot 1 stays at counter
    /// 0, with a target of tablesTarget (3 by default).
    /// </summary>
    private static string Missions(int counter, long abortBlock, int tablesTarget = 3)
    {
        return "{\"abort_block_timestamp\":" + abortBlock + ",\"missions\":[" +
            "{\"id\":\"win_hands\",\"slot\":0,\"counter\":" + counter + ",\"target\":5,\"group\":\"active\",\"prize_type\":\"gc\",\"prize_value\":1000,\"deadline_timestamp\":0,\"vip_points\":1,\"abortable\":0}," +
            "{\"id\":\"play_tables\",\"slot\":1,\"counter\":0,\"target\":" + tablesTarget + ",\"group\":\"active\",\"prize_type\":\"gc\",\"prize_value\":500,\"deadline_timestamp\":0,\"vip_points\":1,\"abortable\":0}]}";
    }

    private static string Bundles(List<IAPItemDetails> items, string currency)
    {
        // One bundle per store item, carrying the same value as that item, so each offered pack
        // maps to a store item.
        return "[" + string.Join(",", items.Select(i => "{\"value\":" + i.Value + ",\"currency\":\"" + currency + "\",\"vip_points\":5,\"prizes\":[]}")) + "]";
    }

    private static byte[] Stake(GameType gameType, int stakesId, long smallBlind, long bigBlind, long minBuyin, long maxBuyin)
    {
        // The payload order is game type, stakes id, small and big blind, min and max buy-in, then
        // a last long written as twice the min buy-in.
        return ScriptedTableServer.Message(MessageType.IGM_TABLE, w =>
        {
            w.Write((int)gameType);
            w.Write(stakesId);
            w.Write(smallBlind);
            w.Write(bigBlind);
            w.Write(minBuyin);
            w.Write(maxBuyin);
            w.Write(minBuyin * 2);
        });
    }

    private static byte[] GameLogic(string command, string json)
    {
        return ScriptedTableServer.Message(MessageType.IGM_GAME_LOGIC_MESSAGE, w =>
        {
            // Both strings are written with WriteUTFString: first the command name, then its JSON.
            w.WriteUTFString(command);
            w.WriteUTFString(json);
        });
    }
}
