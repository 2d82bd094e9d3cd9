/*
 * Shows five table rows so the user can choose one to leave. Bind links each row's labels to its
 * info object. It also wires each row's close button to leave that table and then ask the service
 * to hide the window or move on to the next queued request. Back navigation does the same for slot
 * 4, the requested table. Unbind removes these listeners and button handlers.
 */
using Core.Views;
using Core.Views.Windows;


using UnityEngine;
using UnityEngine.UI;

public class TableCountLimitExceededWindowView : BaseWindowView<TableCountLimitExceededWindowModel, TableCountLimitExceededWindowController<TableCountLimitExceededWindowModel>>
{
    [SerializeField]
    TableToCloseComponent[] _tablesComponents;

    public override void OnBackAction()
    {
        // Backing out leaves the table in slot 4, the one whose opening raised the limit prompt.
        Controller.LeaveTable(Model.TablesInfo[4].TableGID);
        TableCountLimitExceededWindowService.HideWindow();
    }

    protected override void Awake()
    {
        base.Awake();
        AnalyticsManager.Instance.Send(EFView.Instance.CreateWindowShownEvent("too_many_tables"));
    }

    protected override void Bind()
    {
        base.Bind();

        for (int i = 0; i <= 4; i++)
        {
            // A per-iteration copy, so that each lambda keeps its own slot index instead of
            // sharing the loop variable.
            var index = i;
            Model.TablesInfo[index].GameType.AddListener((value) => {
                // The value is a localization key, so it is set on the LocalizableText inside the
                // row.
                _tablesComponents[index].GameType.GetComponentInChildren<LocalizableText>().IDS = value;
            }, true);

            Model.TablesInfo[index].Stakes.AddListener((value) => {
                _tablesComponents[index].Stakes.text = value;
            }, true);

            _tablesComponents[index].CloseTableButton.onClick.AddListener(() => {
                Controller.LeaveTable(Model.TablesInfo[index].TableGID);
                TableCountLimitExceededWindowService.HideWindow();
            });
        }
    }

    protected override void Unbind()
    {
        base.Unbind();

        for (int i = 0; i <= 4; i++)
        {
            Model.TablesInfo[i].GameType.RemoveAllListeners(this);
            Model.TablesInfo[i].Stakes.RemoveAllListeners(this);

            _tablesComponents[i].CloseTableButton.onClick.RemoveAllListeners();
        }
    }
}
