/// <summary>
/// Holds the models of the dashboard views, so that views, controllers and message handlers share
/// one instance of each.
/// </summary>
public class DashboardModelsContainer : Singleton<DashboardModelsContainer>
{
    /// <summary>
    /// Each model is made once, when the container is created; the fields are public and not
    /// readonly, so assigning a new model here would leave code that holds the old instance no
    /// longer sharing it.
    /// </summary>
    public PlayModel PlayModel = new PlayModel();
    public ChooseStakesModel ChooseStakeModel = new ChooseStakesModel();
    public TablesSummaryModel TablesSummaryModel = new TablesSummaryModel();
    public ChooseArenaModel ChooseArenaModel = new ChooseArenaModel();
    public JackpotArenaModel JackpotArenaModel = new JackpotArenaModel();
    public TournamentListModel TournamentListModel = new TournamentListModel();
    public CareerModel CareerModel = new CareerModel();
    public ArenaGrindCollectionModel ArenaGrindCollectionModel = new ArenaGrindCollectionModel();
    public CashGrindCollectionModel CashGrindCollectionModel = new CashGrindCollectionModel();
    public MissionsModel MissionsModel = new MissionsModel();
    public ShopModel ShopModel = new ShopModel();
    public ProgressiveBonusModel ProgressiveBonusModel = new ProgressiveBonusModel();
    public FirstTimeOfferModel FirstTimeOfferModel = new FirstTimeOfferModel();
    public VipProgramModel VipProgramModel = new VipProgramModel();
    /// <summary>
    /// The initializers run in declaration order when the container is constructed, so every model
    /// exists before any code can read the container.
    /// </summary>
    public SettingsModel SettingsModel = new SettingsModel();
}
