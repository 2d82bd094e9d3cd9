/*
 * Shows the out-of-gamechips prompt and decides whether to offer a cheaper table. Bind sorts the
 * cash-table stake configs by small blind. Listeners on both bankrolls then rerun an affordability
 * check, which picks the lower-stake target id, shows or hides the lower-stakes button and sets
 * the header and buy-label keys. Each button closes the window first and then hands off to the
 * controller. The lower-stakes path also disconnects from the current table after requesting the
 * new one.
 */
using Core.Views;

using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using Zenject;

class OutOfGamechipsWindowView : BaseWindowView<OutOfGamechipsWindowModel, OutOfGamechipsWindowController<OutOfGamechipsWindowModel>>
{
    [SerializeField]
    LocalizableText _headerText;
    [SerializeField]
    Text _messageText;
    [SerializeField]
    Button _buyGamechipsButton;
    [SerializeField]
    Button _lowerStakesButton;
    [SerializeField]
    LocalizableText _buyButtonLabel;

    /// <summary>
    /// Filled only for cash tables, in ascending small-blind order; arena mode leaves it unset and
    /// never reads it.
    /// </summary>
    List<TableStakeConfig> _tableStakeConfigList;

    /// <summary>
    /// Target of the lower-stakes button: a stakes id for cash tables, a template id for arenas.
    /// </summary>
    int _lowerStakeId;

    protected override void Awake()
    {
        base.Awake();

        _lowerStakesButton.onClick.AddListener(OnLowerStakesClick);
        _buyGamechipsButton.onClick.AddListener(OnBuyGamechipsClick);
    }

    protected override void Bind()
    {
        base.Bind();

        _messageText.text = Model.Message;

        if(!Model.IsArena)
        {
            // Ascending order lets the check walk backward and stop at the highest affordable
            // stake.
            _tableStakeConfigList = Model.StakesConfigs.Values.ToList().OrderBy(c => c.SmallBlind).ToList();
        }

        // A change in either bankroll reruns the same check; in cash mode only Bankroll is
        // compared.
        Model.Bankroll.AddListener((value) =>
        {
            CheckAffordToLowerStakeTable();
        }, true);

        Model.BankrollGold.AddListener((value) =>
        {
            CheckAffordToLowerStakeTable();
        }, true);
    }

    protected override void Unbind()
    {
        base.Unbind();

        Model.Bankroll.RemoveAllListeners(this);
        Model.BankrollGold.RemoveAllListeners(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _lowerStakesButton.onClick.RemoveAllListeners();
        _buyGamechipsButton.onClick.RemoveAllListeners();
    }

    void OnBuyGamechipsClick()
    {
        CloseWindow();
        // The gold shop opens only for an arena whose config buy-in type is "gift_points"; the &&
        // short-circuits, so cash tables never look up an arena config and always get the
        // gamechips shop.
        Controller.OpenShop(Model.IsArena && DashboardModelsContainer.Instance.JackpotArenaModel.GetJackpotArenaConfig(Model.TemplateId).BuyinType == "gift_points");

    }

    void OnLowerStakesClick()
    {
        CloseWindow();
        Controller.OpenTableOnLowerStake(_lowerStakeId, Model.GameType, 0, Model.IsArena);
        // The new seat is requested before the current table is disconnected.
        Controller.CloseTable(Model.TableGID);
    }

    void CheckAffordToLowerStakeTable()
    {
        if(!Model.IsArena)
        {
            _buyButtonLabel.IDS = "IDS_CONTEXT_MENU_BUY";

            // Walks from the highest small blind down and takes the first config whose MinBuyin
            // fits the bankroll; e.g. min buy-ins 100, 500 and 2000 with a bankroll of 700 pick
            // the 500 stake.
            for(int i = _tableStakeConfigList.Count - 1; i >= 0; i--)
            {
				if ( _tableStakeConfigList[i].MinBuyin <= Model.Bankroll.Value )
				{
					_lowerStakeId = _tableStakeConfigList[i].StakesID;
					_lowerStakesButton.gameObject.SetActive(true);
					_headerText.IDS = "IDS_MOREGC_HEADER_RUNNING";
					return;
				}
            }

            // No stake fits, so the offer is hidden and the plain header is shown.
            _lowerStakesButton.gameObject.SetActive(false);
            _headerText.IDS = "IDS_MOREGC_HEADER";
        }
        else
        {
            var config = DashboardModelsContainer.Instance.JackpotArenaModel.GetJackpotArenaConfig(Model.TemplateId);
            var availmableList = DashboardModelsContainer.Instance.JackpotArenaModel.GetAvailableArenaList(Model.TemplateId, PlayerManager.Instance.OurPlayerInfoMoney.Gamechips.Value, PlayerManager.Instance.OurPlayerInfoMoney.Gold.Value);
            // Any buy-in type other than "gc" gets the gold wording for the header and the buy
            // label.
            _headerText.IDS = config.BuyinType == "gc" ? "IDS_MOREGC_HEADER" : "IDS_MOREGOLD_HEADER";
            _buyButtonLabel.IDS = config.BuyinType == "gc" ? "IDS_CONTEXT_MENU_BUY" : "IDS_BUY_GOLD_ICON_TOOLTIP";

            if (availmableList.Count > 0)
            {
                // The last entry of the available list becomes the offered arena.
                var lowerStakeConfig = availmableList[availmableList.Count - 1];
                _lowerStakeId = lowerStakeConfig.TemplateId;
                _lowerStakesButton.gameObject.SetActive(true);
            }
            else
            {
                _lowerStakesButton.gameObject.SetActive(false);   
            }
        }
    }
}
