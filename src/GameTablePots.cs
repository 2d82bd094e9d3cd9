/*
 * Shows the table's pots and each seat's bet as chip stacks with counters, and animates chips
 * between seats and pots. GameTablePotsView takes model events: the slot count creates one bet
 * controller per seat from a seat layout, the seat offset remaps board indexes to view positions,
 * and pot and bet values set counters. Money moves go into _moneyMoveList and play one at a time.
 * While _moneyMoveIsAnimate is set, direct bet and pot updates are dropped, and each finished
 * sequence clears the flag and starts the next queued move. TablePotController pairs a counter
 * with a token stack and hides itself at zero, and StackTokenController rebuilds the stack by
 * splitting the amount into token denominations.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

// MoneyMove data model
public class MoneyMove
{
    /// <summary>
    /// Picks whether chips fly from the pot to the seats or from the seats into the pot.
    /// </summary>
    public MoneyMoveAnimationType Animation;
    /// <summary>
    /// 0 is the main pot and 1 and 2 are the side pots; any other value animates against _othersPot
    /// and updates no pot counter.
    /// </summary>
    public int PotNumber;
    /// <summary>
    /// For moves into the pot it is written to the pot counter after the tween ends; for moves out
    /// of the pot it is written before the chips leave.
    /// </summary>
    public long MoneyInPot;
    /// <summary>
    /// Indexed by board seat index, not by view position; each positive entry is the amount
    /// animated for that seat.
    /// </summary>
    public List<long> PlayersMoney = new List<long>();
    /// <summary>
    /// For moves out of the pot, a seat animates only when its entry here is positive, though the
    /// amount is still read from PlayersMoney, so this list must be at least as long as
    /// PlayersMoney.
    /// </summary>
    public List<long> PlayersMoneySlot = new List<long>();
}

// GameTablePots
public class GameTablePotsView : View<GameTablePotsModel, EmptyController<GameTablePotsModel>>
{
    [SerializeField] private AnimatedCounterWithText _totalPot;
    [SerializeField] private RectTransform _mainPot;
    [SerializeField] private RectTransform _sidePot1;
    [SerializeField] private RectTransform _sidePot2;
    [SerializeField] private RectTransform _othersPot;
    [SerializeField] private TablePotController _potPrefab;
    [SerializeField] private TablePotController _betPrefab;
    [SerializeField] protected TransformSet _2TransformSetPrefab;
    [SerializeField] protected TransformSet _6TransformSetPrefab;
    [SerializeField] protected TransformSet _10TransformSetPrefab;

    /// <summary>
    /// Set from the moment a move is dequeued until its sequence completes.
    /// </summary>
    private bool _moneyMoveIsAnimate;

    private List<MoneyMove> _moneyMoveList = new List<MoneyMove>();

    private TableSlotCount _slotCount;
    private int _slotSeatOffset;
    /// <summary>
    /// Indexed by view position; CreatePlayerBets only ever appends to it.
    /// </summary>
    private List<TablePotController> _playerBetsController = new List<TablePotController>();
    private TablePotController _mainPotController;
    private TablePotController _sidePot1Controller;
    private TablePotController _sidePot2Controller;

    /// <summary>
    /// Temporary flying copies, destroyed together when a sequence completes.
    /// </summary>
    private List<TablePotController> _animatedBets = new List<TablePotController>();

    /// <summary>
    /// Seat layout instance whose transforms serve only as placeholders while bets are created.
    /// </summary>
    protected TransformSet _currentTransformSet;

    public TableSlotCount SlotCount
    {
        get { return _slotCount; }
        // Every assignment runs CreatePlayerBets; existing bets are kept and only missing seats
        // are added.
        set
        {
            _slotCount = value;
            CreatePlayerBets();
        }
    }

    public int SlotSeatOffset
    {
        get { return _slotSeatOffset; }
        // Changing the offset changes which view position each board index maps to, so every model
        // bet is written again.
        set
        {
            _slotSeatOffset = value;
            
            // Update all player bets
            for (int i = 0; i < Model.PlayerBets.Count; i++)
            {
                UpdatePlayerBet(i, Model.PlayerBets[i]);
            }
        }
    }

    /// <summary>
    /// Each pot placeholder is replaced by a pot instance that copies its pose and name, and the
    /// placeholder is then destroyed; _othersPot stays as the target for unknown pot numbers.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        _mainPotController = CreatePot(_mainPot, _potPrefab);
        _sidePot1Controller = CreatePot(_sidePot1, _potPrefab);
        _sidePot2Controller = CreatePot(_sidePot2, _potPrefab);

        Destroy(_mainPot.gameObject);
        Destroy(_sidePot1.gameObject);
        Destroy(_sidePot2.gameObject);
    }

    protected override void Bind()
    {
        base.Bind();

        Model.SlotCount.AddListener(value => SlotCount = value);
        Model.SlotSeatOffset.AddListener(value => SlotSeatOffset = value);

        Model.PlayerBets.ItemUpdated += OnPlayerBetUpdated;

        Model.TotalPot.AddListener(value => _totalPot.Counter(value));
        Model.MainPot.AddListener(value => UpdatedPotCounter(_mainPotController, value));
        Model.SidePot1.AddListener(value => UpdatedPotCounter(_sidePot1Controller, value));
        Model.SidePot2.AddListener(value => UpdatedPotCounter(_sidePot2Controller, value));

        Model.MoneyMoves.AddListener(value => OnMoneyMoveAdded(value), false);
    }

    protected override void Unbind()
    {
        base.Unbind();

        Model.SlotCount.RemoveAllListeners(this);
        Model.SlotSeatOffset.RemoveAllListeners(this);

        Model.PlayerBets.ItemUpdated -= OnPlayerBetUpdated;

        Model.TotalPot.RemoveAllListeners(this);
        Model.MainPot.RemoveAllListeners(this);
        Model.SidePot1.RemoveAllListeners(this);
        Model.SidePot2.RemoveAllListeners(this);

        Model.MoneyMoves.RemoveAllListeners(this);
    }

    /// <summary>
    /// If a move is already playing, the new one waits in the queue.
    /// </summary>
    private void OnMoneyMoveAdded(MoneyMove moneyMove)
    {
        _moneyMoveList.Add(moneyMove);

        StartMoneyMoveAnimation();
    }

    /// <summary>
    /// Called both for new moves and from the completion callbacks, which chains the queue. For
    /// example, if two moves arrive during one animation, each completion dequeues the next, so
    /// they play in arrival order.
    /// </summary>
    private void StartMoneyMoveAnimation()
    {
        if (_moneyMoveIsAnimate)
            return;

        if (_moneyMoveList.Count == 0)
            return;

        _moneyMoveIsAnimate = true;

        MoneyMove moneyMove = _moneyMoveList[0];
        _moneyMoveList.RemoveAt(0);
        TablePotController targetPot = SelectPotPosition(moneyMove);

        if (moneyMove.Animation == MoneyMoveAnimationType.ANIMATION_FROM_POT)
        {
            MovePotToBets(moneyMove, targetPot);
        }
        else if (moneyMove.Animation == MoneyMoveAnimationType.ANIMATION_INTO_POT)
        {
            MoveBetsToPot(moneyMove, targetPot);
        }
    }

    private TablePotController SelectPotPosition(MoneyMove data)
    {
        switch (data.PotNumber)
        {
            case 0: return _mainPotController;
            case 1: return _sidePot1Controller;
            case 2: return _sidePot2Controller;
            default: return null;
        }
    }

    /// <summary>
    /// Every seat with a positive amount gets a copy at its bet position, set to that amount, that
    /// tweens to the pot over 0.2 s; the joined tweens run in parallel.
    /// </summary>
    private void MoveBetsToPot(MoneyMove moneyMove, TablePotController targetPot)
    {
        Sequence sequence = DOTween.Sequence();

        Transform targetTransform = _othersPot;

        if (targetPot != null)
        {
            targetTransform = targetPot.transform;
        }

        for (int i = 0; i < moneyMove.PlayersMoney.Count; i++)
        {
            if (moneyMove.PlayersMoney[i] > 0)
            {
                // Board indexes that map to MAX_SLOTS or beyond have no bet controller and are
                // skipped.
                var slotIndex = GameTableViewUtilities.BoardIndexToViewIndexTransform(i, _slotSeatOffset, _slotCount);
                if (slotIndex < GameTableLogic.MAX_SLOTS)
                {
                    var playerBet = _playerBetsController[slotIndex];
                    if (playerBet != null)
                    {
                        TablePotController animatedBet = CreatePot(playerBet.transform, _betPrefab);
                        animatedBet.Initialize(moneyMove.PlayersMoney[i]);
                        _animatedBets.Add(animatedBet);
                        
                        // CreatePot parents the copy to this view, so the target's localPosition
                        // is used as a position in this view's space.
                        sequence.Join(animatedBet.transform.DOLocalMove(targetTransform.localPosition, 0.2f));

                        // Zero makes the Counter setter hide the seat's own stack while the copy
                        // flies.
                        playerBet.Counter = 0;
                    }
                }
            }
        }

        sequence.OnComplete(() => OnMoneyMoveToPotCompleted(targetPot, moneyMove.MoneyInPot));
        // The tweens start 0.1 s after Play.
        sequence.SetDelay(0.1f);

        sequence.Play();
        
        if(Model != null)
            Singleton<SoundManager>.Instance.PlaySound(SoundName.chip_splash_2, SoundType.SFX, Model.TableGID);
    }

    /// <summary>
    /// The pot is set to its remaining amount first, then a copy flies from the pot to each chosen
    /// seat; the seat's real bet gets its amount but stays hidden until the sequence ends.
    /// </summary>
    private void MovePotToBets(MoneyMove moneyMove, TablePotController targetPot)
    {
        Sequence sequence = DOTween.Sequence();

        Transform originTransform = _othersPot;

        if (targetPot != null)
        {
            originTransform = targetPot.transform;
            targetPot.Counter = moneyMove.MoneyInPot;
        }

        for (int i = 0; i < moneyMove.PlayersMoney.Count; i++)
        {
            if (moneyMove.PlayersMoneySlot[i] > 0)
            {
                var slotIndex = GameTableViewUtilities.BoardIndexToViewIndexTransform(i, _slotSeatOffset, _slotCount);
                if (slotIndex < GameTableLogic.MAX_SLOTS)
                {
                    TablePotController animatedBet = CreatePot(originTransform, _betPrefab);
                    _animatedBets.Add(animatedBet);

                    animatedBet.Counter = moneyMove.PlayersMoney[i];
                    animatedBet.transform.localPosition = originTransform.localPosition;
                    // Setting a nonzero Counter activates the object, so it is hidden again on the
                    // next line.
                    _playerBetsController[slotIndex].Counter = moneyMove.PlayersMoney[i];
                    _playerBetsController[slotIndex].gameObject.SetActive(false);

                    sequence.Join(animatedBet.transform.DOLocalMove(_playerBetsController[slotIndex].transform.localPosition, 0.2f));
                }
            }
        }

        sequence.OnComplete(OnMoneyMoveToBetsCompleted);
        sequence.SetDelay(0.1f);
        
        sequence.Play();
        
        if(Model != null)
            Singleton<SoundManager>.Instance.PlaySound(SoundName.chip_splash_2, SoundType.SFX, Model.TableGID);
    }

    /// <summary>
    /// The pot counter is written only after the copies are gone, so the amount appears when the
    /// chips land.
    /// </summary>
    private void OnMoneyMoveToPotCompleted(TablePotController targetPot, long money)
    {
        DestroyAnimatedPots();

        if (targetPot != null)
        {
            targetPot.Counter = money;
        }

        _moneyMoveIsAnimate = false;

        StartMoneyMoveAnimation();
    }

    /// <summary>
    /// Reveals every seat bet whose counter is positive, including those that got amounts during
    /// the move.
    /// </summary>
    private void OnMoneyMoveToBetsCompleted()
    {
        for (int i = 0; i < _playerBetsController.Count; i++)
        {
            _playerBetsController[i].gameObject.SetActive(_playerBetsController[i].Counter > 0);
        }

        DestroyAnimatedPots();

        _moneyMoveIsAnimate = false;

        StartMoneyMoveAnimation();
    }

    private void DestroyAnimatedPots()
    {
        for (int i = 0; i < _animatedBets.Count; i++)
        {
            Destroy(_animatedBets[i].gameObject);
        }

        _animatedBets.Clear();
    }

    private void CreatePlayerBets()
    {
        // The enum's numeric value is used as the number of seats.
        int topCountOfPlayers = (int)_slotCount;

        _currentTransformSet = GameTableViewUtilities.CreateSlotTransforms(_currentTransformSet, 
            Model.SlotCount.Value, 
            _2TransformSetPrefab, 
            _6TransformSetPrefab, 
            _10TransformSetPrefab,
            transform);

        // Create missing bets
        for (int indexPlayer = _playerBetsController.Count; indexPlayer < topCountOfPlayers; indexPlayer++)
        {
            // For example, with 6 slots and no bets yet, indexes 0 to 5 are created, and 0, 3, 4
            // and 5 are flipped because 6 / 2 = 3.
            _playerBetsController.Add(CreatePot(GetPlayerBetTransform(indexPlayer), _betPrefab));

            // Flip for right seats
            if (indexPlayer >= topCountOfPlayers / 2 || indexPlayer == 0)
            {
                _playerBetsController.Last().FlipPotCounter();
            }
        }
        
        // Destroy transform set
        Destroy(_currentTransformSet.gameObject);        
    }

    /// <summary>
    /// The pot becomes a child of this view and copies the placeholder's world position and
    /// rotation, its local scale and its name.
    /// </summary>
    private TablePotController CreatePot(Transform placeholder, TablePotController prefab)
    {
        TablePotController pot = Instantiate(prefab.gameObject).GetComponent<TablePotController>();
        pot.transform.SetParent(transform, false);
        pot.transform.position = placeholder.position;
        pot.transform.rotation = placeholder.rotation;
        pot.transform.localScale = placeholder.localScale;
        pot.gameObject.name = placeholder.name;
        return pot;
    }
        
    private RectTransform GetPlayerBetTransform(int index)
    {
        return _currentTransformSet.Transforms[index];
    }

    /// <summary>
    /// Updates that arrive during a money move are dropped, not queued.
    /// </summary>
    private void OnPlayerBetUpdated(int index, long value)
    {
        if (_moneyMoveIsAnimate)
            return;

        UpdatePlayerBet(index, value);
    }

    private void UpdatedPotCounter(TablePotController pot, long value)
    {
        if (_moneyMoveIsAnimate)
            return;

        pot.Counter = value;
    }

    /// <summary>
    /// The old counter is read before it is overwritten so that the sound can compare the two.
    /// </summary>
    private void UpdatePlayerBet(int index, long value)
    {
        // получить индекс в зоне контроля
        int pos = GameTableViewUtilities.BoardIndexToViewIndexTransform(index, _slotSeatOffset, _slotCount);
        if (pos < GameTableLogic.MAX_SLOTS)
        {
            PlayPlayerBetChipsSound(_playerBetsController[pos].Counter, value);
            _playerBetsController[pos].Counter = value;
        }
    }

    /// <summary>
    /// No sound plays when the amount is unchanged or is now zero. Otherwise the new total, not the
    /// difference, is split greedily from the last denomination down; with denominations 1, 5 and
    /// 25, for example, 37 gives 1 + 2 + 2 = 5 tokens. More than 10 tokens plays chip_bet_3, 7 to
    /// 10 plays chip_bet_4, 3 to 6 plays chip_bet_1, and fewer plays chip_bet_6.
    /// </summary>
    private void PlayPlayerBetChipsSound(long chipsBefore, long chipsAfter)
    {
        if (chipsBefore == chipsAfter || chipsAfter == 0)
        {
            return;
        }

        int count = 0;
        long remainder = chipsAfter;

        for (int index = Constants.TOKEN_VALUES.Length - 1; index >= 0; index--)
        {
            int c = (int)(remainder / Constants.TOKEN_VALUES[index]);
            remainder -= c * Constants.TOKEN_VALUES[index];

            count += c;
        }
        
        if (Model != null)
        {
            // Play sound
            if (count > 10)
                Singleton<SoundManager>.Instance.PlaySound(SoundName.chip_bet_3, SoundType.SFX, Model.TableGID);
            else if (count > 6)
                Singleton<SoundManager>.Instance.PlaySound(SoundName.chip_bet_4, SoundType.SFX, Model.TableGID);
            else if (count > 2)
                Singleton<SoundManager>.Instance.PlaySound(SoundName.chip_bet_1, SoundType.SFX, Model.TableGID);
            else
                Singleton<SoundManager>.Instance.PlaySound(SoundName.chip_bet_6, SoundType.SFX, Model.TableGID);
        }
    }
}

// TablePotController
public class TablePotController : MonoBehaviour
{
    [SerializeField] private ChipsCounter _chipCounter;
    [SerializeField] private StackTokenController _stackTokenController;

    /// <summary>
    /// Assigning the current value does nothing, so the stack is not rebuilt.
    /// </summary>
    public long Counter
    {
        get
        {
            return _chipCounter.Counter;
        }

        set
        {
            if (_chipCounter.Counter == value)
                return;

            _chipCounter.Counter = value;
            _stackTokenController.UpdateStack(value);
            gameObject.SetActive(value != 0);
        }
    }

    /// <summary>
    /// Unlike the Counter setter, this sets the stack without a fade and does not skip equal
    /// values.
    /// </summary>
    public void Initialize(long cash)
    {
        _chipCounter.Initialize(cash);
        _stackTokenController.Initialize(cash);
        gameObject.SetActive(cash != 0);
    }

    /// <summary>
    /// Mirrors the counter's x offset and anchors it to the left middle.
    /// </summary>
    public void FlipPotCounter()
    {
        RectTransform rectTransform = _chipCounter.GetComponent<RectTransform>();
        Vector3 position = rectTransform.localPosition;
        position.x *= -1;
        rectTransform.anchorMin = new Vector2(0, 0.5f);
        rectTransform.anchorMax = new Vector2(0, 0.5f);
        rectTransform.localPosition = position;
        _chipCounter.FlipHorizontal();
    }
}

// StackTokenController
public class StackTokenController : MonoBehaviour
{
    [SerializeField] private StackImageController _stackImageController;
    [SerializeField] private Fader _fader;

    /// <summary>
    /// The amount the stack was last built for; UpdateStack reads it to choose the fade-out length.
    /// </summary>
    private long _currentCash;

    public void Initialize(long cash)
    {
        _currentCash = cash;

        // Destroy all stacks
        _stackImageController.ClearStacks();

        // Create stacks
        CreateStack(cash);

        // The fader starts hidden for zero and fully shown otherwise.
        _fader.Initialize(cash == 0 ? 0 : 1);
    }

    /// <summary>
    /// Keys are the short money labels of the denominations and values are token counts.
    /// Dictionary.Add throws if two denominations format to the same label.
    /// </summary>
    private void CreateStack(long cash)
    {
        _currentCash = cash;

        Dictionary<string, int> stacks = new Dictionary<string, int>();

        long remainder = cash;

        for (int index = Constants.TOKEN_VALUES.Length - 1; index >= 0; index--)
        {
            int amount = (int) (remainder / Constants.TOKEN_VALUES[index]);
            remainder -= amount * Constants.TOKEN_VALUES[index];

            if (amount > 0)
            {
                stacks.Add(Utilities.FormatMoneyShort(Constants.TOKEN_VALUES[index], string.Empty, string.Empty)
                    , amount);
            }
        }

        _stackImageController.CreateStacks(stacks);
    }

    public void UpdateStack(long cash)
    {
        // The fade-out is instant when the previous amount was zero. _currentCash changes only
        // when CreateStack runs in the callback, and a new amount of zero stays faded out.
        _fader.FadeOut(_currentCash == 0 ? 0 : _fader.DefaultDuration).OnComplete(() =>
        {
            // Destroy all stacks
            _stackImageController.ClearStacks();

            // Create stacks
            CreateStack(cash);

            if (cash != 0)
            {
                _fader.FadeIn();
            }
        });
    }
}
