/*
 * Shows the table's info header: blinds for cash tables, or tournament name, arena info and prize
 * for tournament tables. TableInfoModel holds an observable table id, prize and status, plus plain
 * blind and name fields. TableInfoView registers itself with the parent TablesView on Awake. On
 * each table id change it asks TableManager whether the table is a tournament, then fills and
 * shows the matching panel. Prize or status changes show the prize panel only once the status is
 * PUSH_TABLES or later.
 */
using System;
using UnityEngine;

public class TableInfoModel : Model
{
    public ObservableField<string> TableGID = new ObservableField<string>();
    public ObservableField<ulong> TournamentPrize = new ObservableField<ulong>();
    public ObservableField<TournamentStatusType> TournamentStatus = new ObservableField<TournamentStatusType>();
    /// <summary>
    /// Plain fields with no listeners; they are read only when TableGID changes.
    /// </summary>
    public long SmallBlind;
    public long BigBlind;
    /// <summary>
    /// Used as the localization key when the table's template has no arena config.
    /// </summary>
    public string TournamentName;
}

public class TableInfoView : View<TableInfoModel, EmptyController<TableInfoModel>>
{
    [SerializeField] private GameObject _cashPanel;
    [SerializeField] private GameObject _tournamentPanel;
    [SerializeField] private GameObject _tournamentPrizePanel;

    [SerializeField] private LocalizableText _cashInfoBlinds;
    [SerializeField] private LocalizableText _tournamentInfo;
    [SerializeField] private UnityEngine.UI.Text _tournamentPrize;
    [SerializeField] private UnityEngine.UI.Text _tournamentPlus;
    [SerializeField] private UnityEngine.UI.Image _tournamentTicket;
    [SerializeField] private UnityEngine.UI.Image _background;

    /// <summary>
    /// Both panels stay hidden until a table id arrives; a TablesView is needed above this object.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _tournamentPanel.SetActive(false);
        _cashPanel.SetActive(false);

        GetComponentInParent<TablesView>().SetTableInfoView(this);
    }

    protected override void Bind()
    {
        base.Bind();

        Model.TableGID.AddListener(UpdateTableGID);
        Model.TournamentPrize.AddListener(UpdateTournamentPrize);
        Model.TournamentStatus.AddListener(UpdateTournamentStatus);
    }

    protected override void Unbind()
    {
        base.Unbind();

        Model.TableGID.RemoveAllListeners(this);
        Model.TournamentPrize.RemoveAllListeners(this);
        Model.TournamentStatus.RemoveAllListeners(this);
    }

    /// <summary>
    /// Relies on the enum's order; statuses before PUSH_TABLES leave the prize panel as it is
    /// rather than hiding it.
    /// </summary>
    private void UpdateTournamentStatus(TournamentStatusType value)
    {
        if (value >= TournamentStatusType.PUSH_TABLES)
        {
            _tournamentPrize.text = Utilities.FormatMoneyDelimiter((long)Model.TournamentPrize.Value);
            _tournamentPrizePanel.SetActive(true);
        }
    }

    /// <summary>
    /// Reads Model.TableGID.Value rather than the argument, and fills each panel before showing it.
    /// </summary>
    private void UpdateTableGID(string value)
    {
        var logicTable = Singleton<TableManager>.Instance.GetGameTableLogic(Model.TableGID.Value);
        if (logicTable.IsTournamentTable)
        {
            _cashPanel.SetActive(false);
            UpdateTournamentInfo();
            _tournamentPanel.SetActive(true);
        }
        else
        {
            _tournamentPanel.SetActive(false);
            UpdateCashInfo();
            _cashPanel.SetActive(true);
        }
    }

    /// <summary>
    /// The ulong prize is cast to long before formatting.
    /// </summary>
    private void UpdateTournamentPrize(ulong value)
    {
        if (Model.TournamentStatus.Value >= TournamentStatusType.PUSH_TABLES)
        {
            _tournamentPrize.text = Utilities.FormatMoneyDelimiter((long)value);
            _tournamentPrizePanel.SetActive(true);
        }
    }

    private void UpdateCashInfo()
    {
        _cashInfoBlinds.SetParameter(0, Utilities.FormatMoneyShort(Model.SmallBlind));
        _cashInfoBlinds.SetParameter(1, Utilities.FormatMoneyShort(Model.BigBlind));
    }

    /// <summary>
    /// For example, ArenaType "gold" gives "IDS_GOLD_PRELIMS_INFO" in round 0 and "IDS_GOLD_ARENA"
    /// in any other round; the plus sign and ticket show in every round except 1.
    /// </summary>
    private void UpdateTournamentInfo()
    {
        JackpotArenaConfig config = Singleton<DashboardModelsContainer>.Instance.JackpotArenaModel.GetJackpotArenaConfig(Singleton<TableManager>.Instance.GetGameTableLogic(Model.TableGID.Value).TournamentTemplateId);
        if (config != null)
        {
            _tournamentPrizePanel.SetActive(false);
            string idsKey = "IDS_" + config.ArenaType.ToUpper() + (config.Round == 0 ? "_PRELIMS_INFO" : "_ARENA");
            _tournamentInfo.IDS = idsKey;
            _tournamentPlus.gameObject.SetActive(config.Round != 1);
            _tournamentTicket.gameObject.SetActive(config.Round != 1);
        }
        else
        {
            _tournamentInfo.IDS = Model.TournamentName;
            _tournamentPrize.text = Utilities.FormatMoneyDelimiter((long)Model.TournamentPrize.Value);
            _tournamentPrizePanel.SetActive(true);
            _tournamentPlus.gameObject.SetActive(false);
            _tournamentTicket.gameObject.SetActive(false);
        }
    }
}
