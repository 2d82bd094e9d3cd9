/*
 * Switches the UI between the dashboard, tables and shop by passing a context key to the window
 * manager and, except for the shop, the sound manager. The tables view re-enables table selection
 * on the mini table list. DisableAllExcept disables that selection and leaves only one serialized
 * panel active. It also toggles fullscreen.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIController : Singleton<GUIController>
{
    public MiniTableList MiniTableList;

    [SerializeField]
    private List<GameObject> _panels = new List<GameObject>();

    public void DisableAllExcept(GameObject panel)
    {
        MiniTableList.DisableTablesSelection();

        foreach (var item in _panels)
        {
            // Every panel that is not the argument goes inactive, so passing null deactivates them
            // all.
            item.SetActive(item == panel);
        }
    }

    public void ShowMainMenu()
    {
        WindowsManager.Instance.SwitchContext("CONTEXT_DASHBOARD");
        SoundManager.Instance.SwitchContext("CONTEXT_DASHBOARD");
    }

    public void ShowTablesView()
    {
        MiniTableList.EnableTablesSelection();
        WindowsManager.Instance.SwitchContext(TableManager.Instance.CurrentTableGID);
        SoundManager.Instance.SwitchContext(TableManager.Instance.CurrentTableGID);
    }

    public void ShowShopView()
    {
        WindowsManager.Instance.SwitchContext("CONTEXT_SHOP");
    }

    public void ToggleFullscreen()
    {
        SetFullscreen(!Screen.fullScreen);
    }

    public void SetFullscreen(bool active)
    {
        Screen.fullScreen = active;
    }
}
