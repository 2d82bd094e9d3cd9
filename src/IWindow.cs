/*
 * Window contract covering priority, overlay and back-button flags, parenting, show and hide with
 * completion callbacks, closing, and instantiation.
 */
using UnityEngine;
using System;

public interface IWindow
{
    WindowPriority GetPriority();
    bool GetActiveOverlay();
    void SetParent(Transform parent);
    void Show(Action onCompleteFunction);
    void Hide(Action onCompleteFunction);
    void CloseWindow();
    void Destroy();
    IWindow Instantiate();
    bool GetActiveBackButton();
    void OnBackAction();
}
