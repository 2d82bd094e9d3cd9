/*
 * Holds the screen prefabs. It swaps each field for an instance of that prefab, registers the
 * instances with the scroll snap, and starts on the loading view.
 */
using UnityEngine;

public class MobileAuthenticationViewsConfigurator : MonoBehaviour
{
    public SwipeableView LoadingView;
    public SwipeableView ConnectionError;
    public SwipeableView ChooseLoginMethodView;
    public SwipeableView LoginView;
    public SwipeableView RegisterView;
    public SwipeableView CustomizeProfileView;
    public SwipeableView RemindPasswordView;

    /// <summary>
    /// After this call the fields point at instances, not prefabs, and
    /// MobileAuthenticationViewsManager reads components from them. The register, login and
    /// remind-password views are added with the choose-login view as a second argument. The others
    /// are added alone.
    /// </summary>
    public void InitializeLoginScrollSnap(ScrollSnap snap)
    {
        this.LoadingView = Instantiate(this.LoadingView);
        this.ConnectionError = Instantiate(this.ConnectionError);
        this.ChooseLoginMethodView = Instantiate(this.ChooseLoginMethodView);
        this.LoginView = Instantiate(this.LoginView);
        this.RegisterView = Instantiate(this.RegisterView);
        this.CustomizeProfileView = Instantiate(this.CustomizeProfileView);
        this.RemindPasswordView = Instantiate(this.RemindPasswordView);

        // add it to scroll snap
        snap.AddView(this.LoadingView);
        snap.AddView(this.ConnectionError);

        snap.AddView(this.ChooseLoginMethodView);
        snap.AddView(this.RegisterView, this.ChooseLoginMethodView);
        snap.AddView(this.LoginView, this.ChooseLoginMethodView);
        snap.AddView(this.RemindPasswordView, this.ChooseLoginMethodView);
        snap.AddView(this.CustomizeProfileView);

        snap.Initialize();
        snap.GoToViewImmediately(this.LoadingView);
    }
}
