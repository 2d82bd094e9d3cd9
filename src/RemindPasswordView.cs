/*
 * Password-reminder screen. The remind button sends the typed nickname or email to
 * PasswordRemindFeed behind a fade. On success the message is shown in the error panel, register
 * is hidden and OK appears, which returns to the login view. On error only the message is shown
 * and the buttons stay as they were, so the user can try again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Remind password view.
/// </summary>
public class RemindPasswordView : MobileAuthenticationView 
{
    [SerializeField]
    private InputField _nickOrEmail;

    [SerializeField]
    private Button _remindButton;
    [SerializeField]
    private Button _registerButton;
    [SerializeField]
    private Button _okButton;

    //Error panel
    [SerializeField]
    private Text _errorText;
    [SerializeField]
    private GameObject _errorPanel;

    #region Events
    
    /// <summary>
    /// Unlike Start, this also shows the remind and register buttons again and clears the typed
    /// name or e-mail.
    /// </summary>
    public void ResetPanel()
    {
        _errorText.text = string.Empty;
        _errorPanel.SetActive(false);
        _okButton.gameObject.SetActive(false);
        _remindButton.gameObject.SetActive(true);
        _registerButton.gameObject.SetActive(true);
        UpdateFade(false);
        _nickOrEmail.text = string.Empty;
    }

    private void Start()
    {
        // Starts with the panel and the OK button hidden, so only remind and register are offered.
        UpdateFade(false);
        _errorPanel.SetActive(false);
        _okButton.gameObject.SetActive(false);

        _remindButton.onClick.AddListener(() =>
        {
            UpdateFade(true);
            var startParams = Singleton<MobileAppParams>.Instance.GetStartParams();
            var passwordRemindFeed = new PasswordRemindFeed(startParams.XmlHost, startParams.GameNumber);
            // The text is sent as typed; nothing checks it before the request.
            passwordRemindFeed.RequestAsync(OnSuccess, OnError, _nickOrEmail.text);
        });

        _registerButton.onClick.AddListener(() =>
        {
            Singleton<MobileAuthenticationViewsManager>.Instance.ShowRegisterView();
        });

        _okButton.onClick.AddListener(() => 
            {
            Singleton<MobileAuthenticationViewsManager>.Instance.ShowLoginView(false);
            });

        AddListenersToInputFields();
    }

    private void AddListenersToInputFields()
    {
        //When input field is selected show email keyboard, without autocorrection
        EventTrigger trigger = _nickOrEmail.gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();

        entry.eventID = EventTriggerType.Select;
        // Selecting the field opens the keyboard each time it gains selection.
        entry.callback.AddListener((eventData) => { TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.EmailAddress, false, false, true); } );
        trigger.triggers.Add(entry);
    }

    private void OnDestroy()
    {
        _remindButton.onClick.RemoveAllListeners();
        _registerButton.onClick.RemoveAllListeners();
        _okButton.onClick.RemoveAllListeners();
    }

    #endregion

    private void OnSuccess(string message)
    {
        UpdateFade(false);
        _errorPanel.SetActive(true);
        _errorText.text = message;
        // Register is hidden and OK shown, so after a success the user can only go back to login.
        _registerButton.gameObject.SetActive(false);
        _okButton.gameObject.SetActive(true);
    }

    private void OnError(int errorCode, string message)
    {
        // The error code is not shown; only the message text reaches the panel.
        UpdateFade(false);
        _errorPanel.SetActive(true);
        _errorText.text = message;
    }
}
