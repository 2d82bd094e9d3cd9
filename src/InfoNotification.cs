/*
 * A text notification whose action first makes the base report to NotificationsManager, then runs
 * one of two callbacks depending on whether the dashboard context is current, and closes itself
 * only when that callback exists.
 */
using System;
using UnityEngine;

public class InfoNotification : BaseNotification
{
    [SerializeField] private LocalizableText _descriptionText;
    public Action DashboardAction;
    public Action TableAction;

    public void SetText(string descriptionIds)
    {
        _descriptionText.IDS = descriptionIds;
    }

    public override void Action()
    {
        base.Action();

        // With no callback for the current context, the notification stays open after the click.
        if (Singleton<WindowsManager>.Instance.GetCurrentContextID() == "CONTEXT_DASHBOARD")
        {
            if (DashboardAction != null)
            {
                DashboardAction();
                Singleton<NotificationsManager>.Instance.CloseNotification(this);
            }
        }
        else
        {
            if (TableAction != null)
            {
                TableAction();
                Singleton<NotificationsManager>.Instance.CloseNotification(this);
            }
        }
    }
}
