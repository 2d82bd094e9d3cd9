/*
 * Base class for the authentication screens. A view calls UpdateFade to ask its subscriber,
 * through OnUpdateFade, to show or hide the fade. With no subscriber nothing happens.
 */
using System;
using UnityEngine;

public class MobileAuthenticationView : MonoBehaviour
{
    public Action<bool> OnUpdateFade;

    public bool ShowBackButton = true;

    public virtual void UpdateMessagePanel(string message)
    {
    }

    private void OnDestroy()
    {
        OnUpdateFade = null;
    }

    protected void UpdateFade(bool visibility)
    {
        if (OnUpdateFade != null)
        {
            OnUpdateFade(visibility);
        }
    }
}
