/*
 * Holds settings state: the current table id, the selected page and per-table settings keyed by
 * table GID. Each Update method fetches the entry through GetTable, changes a few fields and
 * writes the entry back by key. Writing it back keeps the stored entry current even if
 * TableSettingsData is a value type.
 */
using System;
using System.Collections.Generic;

public class SettingsModel : Model
{
    public string CurrentTableGID;

    public Dictionary<string, TableSettingsData> TableSettingsData = new Dictionary<string, TableSettingsData>();

    public const int GAME_SETTINGS_INDEX = 3;
    public int SelectedPage = 0;

    public Action<int, bool> OnPageSelect;

    public void SelectPage(int selection, bool animate)
    {
        // Only a real change notifies listeners, after the selection is stored, since they read it.
        if (selection != SelectedPage)
        {
            SelectedPage = selection;
            if (OnPageSelect != null) 
            {
                OnPageSelect(selection, animate);
            }
        }
    }

    public void UpdateLeaveTableData(string tableGID, bool canLeaveTableNextHand, bool leaveTableNextHandSuspended, LeaveTableActionType actionType)
    {
        TableSettingsData tableData = GetTable(tableGID);
        tableData.CanLeaveTableNextHand = canLeaveTableNextHand;
        tableData.LeaveTableNextHandSuspended = leaveTableNextHandSuspended;
        tableData.ActionType = actionType;
        // Assigning by key replaces the entry that GetTable made sure exists.
        TableSettingsData[tableGID] = tableData;
    }

    public void UpdateRebuyAvailable(string tableGID, bool rebuyAvailable)
    {
        TableSettingsData tableData = GetTable(tableGID);
        tableData.RebuyAvailable = rebuyAvailable;
        TableSettingsData[tableGID] = tableData;
    }

    public void UpdateHSMAvailable(string tableGID, bool HSMAvailable)
    {
        TableSettingsData tableData = GetTable(tableGID);
        tableData.HSMAvailable = HSMAvailable;
        TableSettingsData[tableGID] = tableData;
    }

    public TableSettingsData GetTable(string tableGID)
    {
        // An unknown GID gets a new stored entry with LeaveTableNextHandToggledOn false and
        // defaults elsewhere; a null GID makes the dictionary throw.
        if(!TableSettingsData.TryGetValue(tableGID, out TableSettingsData tableData))
        {
            tableData = new TableSettingsData { LeaveTableNextHandToggledOn = false };
            TableSettingsData.Add(tableGID, tableData);
        }
        
        return tableData;
    }
}
