/*
 * Plays a slot-reel animation that reveals the jackpot arena prize. StartAnimation builds a reel
 * by repeating each sorted prize according to MultiplierCount, shuffles it, and inserts PotTotal
 * four entries from the end. It then scrolls a fixed set of row objects, moving each row that
 * leaves the top to the bottom with the next reel value. When the scroll ends, PotTotal is shown
 * as the prize. Awake starts a global coroutine that closes the window after seven seconds, and
 * CloseWindow stops that coroutine.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class JackpotArenaPrizeWindowView : BaseWindowView<JackpotArenaPrizeWindowModel, EmptyController<JackpotArenaPrizeWindowModel>>
{
    [SerializeField]
    private Text _prizeText;
    [SerializeField]
    private Text _maxPrizeText;

    [SerializeField]
    private Text _questionMark;

    [SerializeField]
    private Image _gamechips;
    [SerializeField]
    private GameObject _randomRows;

    [SerializeField]
    private Sprite[] _prize_BG;
    [SerializeField]
    private GameObject[] _priceItemList;
    [SerializeField]
    private Button _playNowButton;

    /// <summary>
    /// Reel entries per prize by ascending rank: 12 of the smallest, 9 of the next, down to 1 of
    /// the sixth; prizes past the sixth are left out.
    /// </summary>
    private readonly int[] MultiplierCount = new int[] {12, 9, 4, 3, 2, 1};

    private List<long> _prizeList = new List<long>();
    private List<long> _randomPrizeList = new List<long>();
    private List<Text> _randomRowsValue = new List<Text>();
    private List<GameObject> _rows = new List<GameObject>();

    /// <summary>
    /// Prize value to background sprite index by ascending rank, capped at the last sprite.
    /// </summary>
    private Dictionary<long, int> _prizeToSpriteMap = new Dictionary<long, int>();

    private Coroutine _countDown;

    public void StartAnimation()
    {
        PreparationToAnimation();
        DrawingAnimationStart();
        Singleton<SoundManager>.Instance.PlaySound(SoundName.prize_wheel, SoundType.SFX, Model.TableGID);
    }

    protected override void Awake()
    {
        base.Awake();
        foreach (var prizeItem in _priceItemList)
        {
            _randomRowsValue.Add(prizeItem.GetComponentInChildren<Text>());
            _rows.Add(prizeItem);
        }

        _playNowButton.onClick.AddListener(CloseWindow);
        _randomRows.SetActive(false);
        // Zero-duration fades set the starting alpha at once.
        _gamechips.DOFade(0.4f, 0);
        _prizeText.DOFade(0, 0);
        _questionMark.gameObject.transform.DOScale(1.2f, 0.75f).SetEase(Ease.OutElastic).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        
        _countDown = Singleton<GlobalCoroutineRunner>.Instance.StartCoroutine(ClosingTimer());
    }

    protected override void OnDestroy()
    {
        _playNowButton.onClick.RemoveListener(CloseWindow);
    }

    private  IEnumerator ClosingTimer()
    {
        while (true)
        {
            yield return new WaitForSeconds(7);
            CloseWindow(); 
        }
    }

    private void StopTimer()
    {
        if (_countDown != null)
        {
            Singleton<GlobalCoroutineRunner>.Instance.StopCoroutine(_countDown);
            _countDown = null;
        }
    }

    private void PreparationToAnimation()
    {
        // Shares the model's list, so the Sort here and in SetupPrizesItems also reorders
        // Model.PrizesList.
        _prizeList = Model.PrizesList;
        _maxPrizeText.text = Utilities.FormatMoneyDelimiter(Model.MaxPrize());
        // CreateRandomMultiplierList reads _prizeList by index, so it is sorted first: the
        // multiplier counts follow the prizes' rank, not the order the model supplies.
        _prizeList.Sort();
        CreateRandomMultiplierList();
        ShuffleRandomMultiplierList();
    }

    private void DrawingAnimationStart()
    {
        if (!_randomRows.activeSelf)
        {
            _randomRows.SetActive(true);
        }

        // Resets the reel to its start position immediately.
        _randomRows.transform.DOLocalMoveY(127f, 0, false);

        float rowHeight = 195f;
        // Final scroll height: six prizes give 31 entries plus PotTotal, so 32 entries move
        // (32-6)*195 = 5070.
        float maxMove = (_randomPrizeList.Count - 6) * rowHeight;

        float timeMove = 4;
        float nextRow = 2 * rowHeight;
        int rowNo = 0;
        SetupPrizesItems();
        _randomRows.transform.DOLocalMoveY(maxMove, timeMove, false).SetDelay(1).SetEase(Ease.OutBack, 1f).OnUpdate(() =>
        {
            // Each time the reel passes another row height, the row that scrolled off is moved
            // down by the whole row set's height and given the next unseen entry; the rowNo + 6
            // check stops this near the end of the list.
            if (_randomRows.transform.localPosition.y > nextRow && _randomPrizeList.Count > (rowNo + 6))
            {
                nextRow += rowHeight;
                // Rows are reused in rotation; with six rows, the first recycled row gets entry 6.
                GameObject item = _rows[rowNo % _randomRowsValue.Count];

                item.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y - (_rows.Count * rowHeight), item.transform.localPosition.z);
                UpdateItemValue(rowNo % _randomRowsValue.Count, _randomRowsValue.Count + rowNo);
                rowNo++;
            }
        }).OnStart(() =>
        {
            Singleton<SoundManager>.Instance.PlaySound(SoundName.prize_wheel, SoundType.SFX, "CONTEXT_GLOBAL");
        }).OnComplete(() =>
        {
            DrawingAnimationEnd();
            Singleton<SoundManager>.Instance.FadeOutToStopSound(SoundName.prize_wheel, "CONTEXT_GLOBAL");
            Singleton<SoundManager>.Instance.PlaySound(SoundName.prize_wheel_final, SoundType.SFX, "CONTEXT_GLOBAL");
        });
    }

    private void SetupPrizesItems()
    {
        // Sorting matches the ascending ranks the reel was built from, so each sprite index equals
        // its prize rank; Dictionary.Add throws if two prizes are equal or the map already holds a
        // prize.
        _prizeList.Sort();

        for (int i = 0; i < _prizeList.Count; i++)
        {
            _prizeToSpriteMap.Add(_prizeList[i], Mathf.Clamp(i, 0, _prize_BG.Length - 1));
        }

        // Fills the visible rows with the first reel entries, in order.
        for (int i = 0; i < _randomRowsValue.Count; i++)
        {
            UpdateItemValue(i, i);
        }
    }

    private void UpdateItemValue(int itemID, int valueID)
    {
        _randomRowsValue[itemID].text = Utilities.FormatMoneyDelimiter(_randomPrizeList[valueID]);
        // This lookup needs every reel value, including the inserted PotTotal, to be one of the
        // prizes.
        _priceItemList[itemID].GetComponent<Image>().sprite = _prize_BG[_prizeToSpriteMap[_randomPrizeList[valueID]]];

    }

    private void DrawingAnimationEnd()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundName.prize_wheel_final, SoundType.SFX, Model.TableGID);
        _priceItemList[0].GetComponentInChildren<Text>().transform.parent.DOScale(1.5f, 1.25f).SetEase(Ease.OutElastic);
        _questionMark.gameObject.transform.DOKill();
        _questionMark.gameObject.SetActive(false);
        _gamechips.DOFade(1, 0.25f);
        _prizeText.text = Utilities.FormatMoneyDelimiter(Model.PotTotal);
        _prizeText.DOFade(1, 0.25f);
    }

    private void ShuffleRandomMultiplierList()
    {
        // Swaps each position with a randomly chosen one; the int overload of Random.Range
        // excludes its upper bound.
        for (int t = 0; t < _randomPrizeList.Count; t++)
        {
            int r = Random.Range(0, _randomPrizeList.Count);
            long tmp = _randomPrizeList[r];
            _randomPrizeList[r] = _randomPrizeList[t];
            _randomPrizeList[t] = tmp;
        }

        // With 31 shuffled entries, PotTotal lands at index 27 of 32.
        _randomPrizeList.Insert(_randomPrizeList.Count - 4, Model.PotTotal);
    }

    private void CreateRandomMultiplierList()
    {
        _randomPrizeList.Clear();

        for (int i = 0; i < MultiplierCount.Length; i++)
        {
            for (int j = 0; j < MultiplierCount[i]; j++)
            {
                // Ranks missing from a short prize list add nothing: three prizes give 12+9+4 = 25
                // entries.
                if (i < _prizeList.Count)
                {
                    _randomPrizeList.Add(_prizeList[i]);
                }
            }
        }
    }


    public override void CloseWindow()
    {
        StopTimer();
        base.CloseWindow();
    }
}
