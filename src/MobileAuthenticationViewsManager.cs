/*
 * Singleton that drives the authentication screens. InitializeScrollSnaps builds the views that
 * every Show method relies on, sends their fade requests to one shared fade object, and ties view
 * changes to the back button. Each Show method sets the fade and the back-button alpha, prepares
 * its view and jumps to it. Credentials holds the registration data that the profile step reads.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MobileAuthenticationViewsManager : Singleton<MobileAuthenticationViewsManager>
{
    /// <summary>
    /// Registration input passed between views. RePass is sent with the registration request
    /// alongside Pass.
    /// </summary>
    public class RegisterData
    {
        public string Email;
        public string Pass;
        public string RePass;
        public string Login;
    }

    public RegisterData Credentials;

    [SerializeField] 
    private ScrollSnap _loginScrollSnap;

    [SerializeField] 
    private CanvasGroup _backButtonCanvasGroup;

    [SerializeField] 
    private Button _backButton;

    [SerializeField] 
    private GameObject _fade;

    [SerializeField]
    private MobileAuthenticationViewsConfigurator _configurator;

    /// <summary>
    /// Analytics are turned off for this snap before the views are added. Every view except the
    /// loading view gets UpdateFade as its OnUpdateFade, so all their fade requests toggle _fade.
    /// </summary>
    public void InitializeScrollSnaps()
    {
        _loginScrollSnap.SendAnalytics = false;

        _configurator.InitializeLoginScrollSnap(_loginScrollSnap);
        _configurator.ChooseLoginMethodView.GetComponent<MobileAuthenticationView>().OnUpdateFade = UpdateFade;
        _configurator.CustomizeProfileView.GetComponent<MobileAuthenticationView>().OnUpdateFade = UpdateFade;
        _configurator.LoginView.GetComponent<MobileAuthenticationView>().OnUpdateFade = UpdateFade;
        _configurator.RegisterView.GetComponent<MobileAuthenticationView>().OnUpdateFade = UpdateFade;
        _configurator.RemindPasswordView.GetComponent<MobileAuthenticationView>().OnUpdateFade = UpdateFade;
        _configurator.ConnectionError.GetComponent<MobileAuthenticationView>().OnUpdateFade = UpdateFade;

        _loginScrollSnap.OnMoveToNextView += MoveToNextView;
        UpdateFade(false);
        _backButton.onClick.AddListener(BackButtonClick);
    }

    private void MoveToNextView()
    {
        // Only the alpha changes; BackButtonClick ignores a click while it is hidden.
        _backButtonCanvasGroup.alpha =
            _loginScrollSnap.GetCurrentView().GetComponent<MobileAuthenticationView>().ShowBackButton ? 1 : 0;
    }

    /// <summary>
    /// Hidden from the start, before InitializeScrollSnaps or any Show method changes it.
    /// </summary>
    private void Awake()
    {
        _backButtonCanvasGroup.alpha = 0;
    }

    private void Start()
    {
        LocalizationManager.Initialize();
    }

    /// <summary>
    /// Back returns to the choose-login view and clears its message; while hidden it does nothing.
    /// </summary>
    private void BackButtonClick()
    {
        if (_backButtonCanvasGroup.alpha == 0)
        {
            return;
        }

        ShowChooseLoginView(string.Empty, false);
    }

    /// <summary>
    /// Unhooks the back button and the snap event that InitializeScrollSnaps added.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        _backButton.onClick.RemoveListener(BackButtonClick);
        _loginScrollSnap.OnMoveToNextView -= MoveToNextView;
    }

    private void UpdateFade(bool visibility)
    {
        _fade.SetActive(visibility);
    }

    public void ShowConnectionErrorView(string message, Action onRetry)
    {
        UpdateFade(false);
        _backButtonCanvasGroup.alpha = 0;

        _configurator.ConnectionError.GetComponent<ConnectionErrorView>().UpdateConectionError(message, onRetry);

        _loginScrollSnap.GoToView(_configurator.ConnectionError, false, false, false);
    }

    /// <summary>
    /// Behaves the same as ShowConnectionErrorView: both show the retry layout of the connection
    /// error view.
    /// </summary>
    public void ShowMaintenanceView(string message, Action onRetry)
    {
        UpdateFade(false);
        _backButtonCanvasGroup.alpha = 0;
        _configurator.ConnectionError.GetComponent<ConnectionErrorView>().UpdateConectionError(message, onRetry);

        _loginScrollSnap.GoToView(_configurator.ConnectionError, false, false, false);
    }

    /// <summary>
    /// Shows the layout with only the exit button, so no retry callback is taken.
    /// </summary>
    public void ShowOldVersionErrorView(string message)
    {
        UpdateFade(false);
        _backButtonCanvasGroup.alpha = 0;
        _configurator.ConnectionError.GetComponent<ConnectionErrorView>().updateOldversionError(message);

        _loginScrollSnap.GoToView(_configurator.ConnectionError, false, false, false);
    }

    /// <summary>
    /// When loadingPanel is true, the fade stays visible after the switch. An empty message hides
    /// the choose-login panel.
    /// </summary>
    public void ShowChooseLoginView(string message, bool loadingPanel = false)
    {
        UpdateFade(loadingPanel);
        _backButtonCanvasGroup.alpha = 0;

        var chooseLogin = _configurator.ChooseLoginMethodView.GetComponent<ChooseLoginMethodView>();
        chooseLogin.UpdateMessagePanel(message);

        _loginScrollSnap.GoToView(_configurator.ChooseLoginMethodView, false, false, false);
    }

    /// <summary>
    /// The register form is reset before it is shown, and the back button is visible.
    /// </summary>
    public void ShowRegisterView()
    {
        UpdateFade(false);
        _backButtonCanvasGroup.alpha = 1;
        _configurator.RegisterView.GetComponent<RegisterView>().ResetPanel();

        _loginScrollSnap.GoToView(_configurator.RegisterView, false, false, false);
    }

    public void ShowLoginView(bool loadingPanel = false)
    {
        UpdateFade(loadingPanel);
        _backButtonCanvasGroup.alpha = 1;
        
        var login = _configurator.LoginView.GetComponent<LoginView>();
        login.UpdateMessagePanel(string.Empty);
        
        _loginScrollSnap.GoToView(_configurator.LoginView, false, false, false);
    }

    /// <summary>
    /// Nothing is reset here; CustomizeProfileView fills in the nickname itself in OnEnable.
    /// </summary>
    public void ShowCustomizeProfileView()
    {
        UpdateFade(false);
        _backButtonCanvasGroup.alpha = 1;


        _loginScrollSnap.GoToView(_configurator.CustomizeProfileView, false, false, false);
    }

    public void ShowRemindPasswordView()
    {
        UpdateFade(false);
        _backButtonCanvasGroup.alpha = 1;

        _configurator.RemindPasswordView.GetComponent<RemindPasswordView>().ResetPanel();
        _loginScrollSnap.GoToView(_configurator.RemindPasswordView, false, false, false);
    }

    /// <summary>
    /// When the loading view is in front, the message goes to the choose-login view and the user is
    /// moved there. Otherwise the current view shows the message in place through
    /// UpdateMessagePanel. Views that keep the base version of that method show nothing.
    /// </summary>
    public void ShowErrorMessage(string message)
    {
        UpdateFade(false);

        if (_loginScrollSnap.GetCurrentView() == _configurator.LoadingView)
        {
            _backButtonCanvasGroup.alpha = 0;

            var chooseLogin = _configurator.ChooseLoginMethodView.GetComponent<ChooseLoginMethodView>();
            chooseLogin.UpdateMessagePanel(message);

            _loginScrollSnap.GoToView(_configurator.ChooseLoginMethodView, false, false, false);
        }
        else
        {
            var view = _loginScrollSnap.GetCurrentView().GetComponent<MobileAuthenticationView>();
            view.UpdateMessagePanel(message);
        }
    }
}
