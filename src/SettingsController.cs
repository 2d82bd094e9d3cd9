/*
 * Stores the chosen settings page and notifies listeners with animation, even when unchanged.
 */
using UnityEngine;

public class SettingsController : Controller<SettingsModel>
{
    public void SelectPage(int index)
    {
        Model.SelectedPage = index;

        if (Model.OnPageSelect != null)
        {
            Model.OnPageSelect(index, true);
        }
    }
}
