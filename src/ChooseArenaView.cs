/*
 * Builds the choose-arena screen: for each arena in Model.Rounds it creates a jackpot button and a
 * preliminary button, and gives them sprites, a colour and the round models. Bind routes
 * tournament-manager events into the controller and model events into button refreshes. The
 * controller reports changes through OnTournamentDataChanged, and only the buttons with that
 * template id are redrawn. Bonus, ticket and arena-info updates redraw every button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChooseArenaView : View<ChooseArenaModel, ChooseArenaController>
{
    [SerializeField]
    HorizontalLayoutGroup _arenaList;
    [SerializeField]
    HorizontalLayoutGroup _preliminaryList;
    [SerializeField]
    GameObject _arenaButtonPrefab;
    [SerializeField]
    GameObject _preliminaryButtonPrefab;
    [SerializeField]
    Sprite[] _arenaImages;
    [SerializeField]
    Sprite[] _preliminaryImages;
    [SerializeField]
    Color[] _arenaPrizeColors;
    [SerializeField]
    ScrollRect _arenaScrollRect;
    [SerializeField]
    ScrollRect _preliminaryScrollRect;

    List<ChoosePreliminaryButtonView> _buttonsPreliminary = new List<ChoosePreliminaryButtonView>();
    List<ChooseArenaButtonView> _buttonsArena = new List<ChooseArenaButtonView>();

    [SerializeField]
    int _minimalArenaButtons = 2;

    protected override void Awake()
    {
        base.Awake();

        // With no model assigned, the shared one from the dashboard container is used.
        if (Model == null)
        {
            Model = Singleton<DashboardModelsContainer>.Instance.ChooseArenaModel;
        }
    }

    protected override void Bind()
    {
        Model.OnArenaBonusUpdated += UpdateFreeEntry;
        Model.OnTicketsCountUpdate += UpdateTicketCount;
        Model.OnTournamentDataChanged += UpdateRegistered;
        Model.OnArenaInfoUpdated += UpdateTicketCount;

        // Tournament updates go straight to the controller, which edits the button models and then
        // raises Model.OnTournamentDataChanged.
        Singleton<TournamentsManager>.Instance.OnTournamentDataChanged += Controller.TournamentDataChanged;
        Singleton<TournamentsManager>.Instance.OnTournamentsSingedChanged += Controller.TournamentsSignedOrStarted;
        Singleton<TournamentsManager>.Instance.OnTournamentsStartedChanged += Controller.TournamentsSignedOrStarted;

        // Buttons are created after the subscriptions, and once per Bind call.
        CreateButtons();
    }

    protected override void Unbind()
    {


        Model.OnArenaBonusUpdated -= UpdateFreeEntry;
        Model.OnTicketsCountUpdate -= UpdateTicketCount;
        Model.OnTournamentDataChanged -= UpdateRegistered;
        Model.OnArenaInfoUpdated -= UpdateTicketCount;

        // The tournament manager may already be gone during Unbind, so it is null-checked.
        if (Singleton<TournamentsManager>.Instance != null)
        {
            Singleton<TournamentsManager>.Instance.OnTournamentDataChanged -= Controller.TournamentDataChanged;
            Singleton<TournamentsManager>.Instance.OnTournamentsSingedChanged -= Controller.TournamentsSignedOrStarted;
            Singleton<TournamentsManager>.Instance.OnTournamentsStartedChanged -= Controller.TournamentsSignedOrStarted;
        }

    }

    void UpdateLayout()
    {
        UpdateTicketCount();
        UpdateFreeEntry();
        foreach (ChoosePreliminaryButtonView view in _buttonsPreliminary)
        {
            view.UpdateLayout();
        }
        foreach (ChooseArenaButtonView view in _buttonsArena)
        {
            view.UpdateLayout();
        }
    }

    void CreateButtons()
    {
        int i = 0;
        // i counts the arenas in dictionary order and picks the sprite and colour at the same
        // position.
        foreach (KeyValuePair<string, List<ChooseArenaButtonModel>> round in Model.Rounds)
        {
            GameObject button = Instantiate(_arenaButtonPrefab, _arenaList.transform, false);
            ChooseArenaButtonView buttonView = button.GetComponent<ChooseArenaButtonView>();
            buttonView.ArenaName = round.Key;
            // ArenaName and OnClick are set before Model is assigned, because the button's Bind
            // reads both.
            buttonView.OnClick = Controller.RegisterToJackpotArena;

            GameObject preliminary = Instantiate(_preliminaryButtonPrefab, _preliminaryList.transform, false);
            ChoosePreliminaryButtonView preliminaryView = preliminary.GetComponent<ChoosePreliminaryButtonView>();
            preliminaryView.ArenaName = round.Key;
            preliminaryView.OnClick = Controller.RegisterToPreliminary;

            // Sprites are applied only when i is within both arrays; otherwise the prefab's own
            // background stays.
            if (_arenaImages != null && _preliminaryImages != null && i < _arenaImages.Length && i < _preliminaryImages.Length)
            {
                buttonView.SetBackground(_arenaImages[i]);
                preliminaryView.SetBackground(_preliminaryImages[i]);
            }

            if (_arenaPrizeColors != null && i < _arenaPrizeColors.Length)
            {
                buttonView.ArenaColor = _arenaPrizeColors[i];
                preliminaryView.ArenaColor = _arenaPrizeColors[i];
            }

            // Takes the round models by index, so each list must contain both rounds.
            buttonView.Model = round.Value[JackpotArenaUtilities.ROUND_JACKPOT];
            preliminaryView.Model = round.Value[JackpotArenaUtilities.ROUND_PRELIMINARY];

            _buttonsPreliminary.Add(preliminaryView);
            _buttonsArena.Add(buttonView);
            ++i;
        }
    }

    void UpdateTicketCount()
    {
        foreach (ChooseArenaButtonView button in _buttonsArena)
        {
            button.UpdateLayout();
        }

        foreach (ChoosePreliminaryButtonView button in _buttonsPreliminary)
        {
            button.UpdateLayout();
        }
    }

    void UpdateFreeEntry()
    {
        foreach (ChooseArenaButtonView button in _buttonsArena)
        {
            button.UpdateLayout();
        }

        foreach (ChoosePreliminaryButtonView button in _buttonsPreliminary)
        {
            button.UpdateLayout();
        }
    }

    void UpdateRegistered(int templateId)
    {
        // Only buttons whose model has the reported template id redraw their registration state.
        _buttonsPreliminary.FindAll(x => x.Model.TemplateId == templateId).ForEach(x =>
        {
            x.UpdateRegistered();
    }
            );
        _buttonsArena.FindAll(x => x.Model.TemplateId == templateId).ForEach(x =>
            {
                x.UpdateRegistered();
            }
            );
    }

}
