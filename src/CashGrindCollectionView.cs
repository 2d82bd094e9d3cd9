/*
 * Builds one horizontally scrolling row for a cash grind collection: an info card, one card per
 * level and a closing ring. The model's Level picks the collection. Each change rebuilds the row,
 * subscribes to GrindManager's events, fills the cards and ring from the current CashGrind data
 * and scrolls to the first unclaimed card. Later grind events refresh those states, while card and
 * ring clicks go back through the controller.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CashGrindCollectionView : View<CashGrindCollectionModel, CashGrindCollectionController>
{
	[SerializeField] private GameObject _infoCardPrefab = null;
	[SerializeField] private CashGrindCard _cashGrindCardPrefab = null;
	[SerializeField] private CashGrindRing _cashGrindRingPrefab = null;
	[SerializeField] private ScrollRect _scrollRect = null;
	[SerializeField] private CashCollectionMilestoneAssets[] _collectionAssets = null;
	[SerializeField] private LocalizableText _collectionName = null;
	[SerializeField] private Image _collectionImage = null;
	[SerializeField] private List<Sprite> _collectionSprites = null;

	private List<CashGrindCard> _cards = new List<CashGrindCard>();
	private int _currentMilestone;
	private int _cardsCount;
	private bool _isClaimedCollection;
	private CashGrindRing _ring;

	protected override void Awake()
	{
		base.Awake();
		// The model comes from the shared dashboard container instead of being created here.
		Model = Singleton<DashboardModelsContainer>.Instance.CashGrindCollectionModel;
	}

	protected override void Start()
	{
		base.Start();
		// Zeroes the left and right offsets so the rect spans exactly between its horizontal
		// anchors.
		SetOffests();

		SwipeableView scrollSnapView = GetComponent<SwipeableView>();
		scrollSnapView.OnMove += OnMove;
	}

	protected override void OnDestroy()
	{
		SwipeableView scrollSnapView = GetComponent<SwipeableView>();
		scrollSnapView.OnMove -= OnMove;
		
		base.OnDestroy();
	}

	protected override void Bind()
	{
		base.Bind();
		// The second argument passes the current Level at once, which builds the first collection
		// and takes the grind events.
		Model.Level.AddListener(UpdateView, true);
	}

	protected override void Unbind()
	{
		base.Unbind();

		// The check is false once the manager object is gone, so teardown then skips the event
		// removals.
		if (Singleton<GrindManager>.Instance)
		{
			Singleton<GrindManager>.Instance.OnCashGrindChanged -= UpdateMilestoneData;
			Singleton<GrindManager>.Instance.OnCashGrindPointsAdded -= OnCashGrindPointsAdded;
			Singleton<GrindManager>.Instance.OnCashGrindMilestoneClaimChanged -= OnMilestoneClaimed;
		}
		Model.Level.RemoveListener(UpdateView);
	}

	protected override void OnEnable()
	{
		// Also called directly from UpdateView after each rebuild, not only by Unity on enable.
		if (Singleton<GrindManager>.Instance != null && Singleton<GrindManager>.Instance.CashGrind != null)
		{
			int firstNotClaimedLevelIndex = Singleton<GrindManager>.Instance.CashGrind.GetFirstNotClaimedLevelIndex(Model.Level.Value);
			if (firstNotClaimedLevelIndex != -1)
			{
				// StartCoroutine needs an active object, so an inactive row is not centred.
				if (gameObject.activeSelf)
				{
					StartCoroutine(CenterOnActiveCard(firstNotClaimedLevelIndex));
				}
			}
			else
			{
				// When no index is found (-1), the row scrolls to its right end.
				_scrollRect.horizontalNormalizedPosition = 1;
			}
		}
	}

	private void OnCashGrindPointsAdded(string tableGID, CashGrindStatus cashGrindStatus, bool levelUp)
	{
		UpdateMilestoneData(Singleton<GrindManager>.Instance.CashGrind);
	}

	private void OnMove(bool move)
	{
		// Horizontal scrolling is disabled while the swipeable page reports movement.
		_scrollRect.horizontal = !move;
	}

	private IEnumerator CenterOnActiveCard(int index)
	{
		// Waits one frame so the newly created cards have layout positions.
		yield return null;
		RectTransform rect = _cards[index].GetComponent<RectTransform>();
		float contentWidth = _scrollRect.content.rect.width;
		float viewWidth = _scrollRect.content.parent.GetComponent<RectTransform>().rect.width;
		// For example, content 2000 wide, viewport 500 and card at x 1000 give (1000 - 250) / 1500
		// = 0.5, the middle of the scroll range.
		float value = (rect.anchoredPosition.x - viewWidth / 2) / (contentWidth - viewWidth);
		_scrollRect.horizontalNormalizedPosition = value;
	}

	private void SetOffests()
	{
		RectTransform rect = gameObject.GetComponent<RectTransform>();
		rect.offsetMin = new Vector2(0, rect.offsetMin.y);
		rect.offsetMax = new Vector2(0, rect.offsetMax.y);
	}

	private void UpdateView(int value)
	{
		// The Level value indexes the CashGrind collection list, the collection assets and the
		// collection sprites alike.
		_currentMilestone = value;
		// Each collection shown takes the grind events, once each, also after a ring claimed in the
		// row shown before left them.
		Singleton<GrindManager>.Instance.OnCashGrindChanged -= UpdateMilestoneData;
		Singleton<GrindManager>.Instance.OnCashGrindChanged += UpdateMilestoneData;
		Singleton<GrindManager>.Instance.OnCashGrindPointsAdded -= OnCashGrindPointsAdded;
		Singleton<GrindManager>.Instance.OnCashGrindPointsAdded += OnCashGrindPointsAdded;
		Singleton<GrindManager>.Instance.OnCashGrindMilestoneClaimChanged -= OnMilestoneClaimed;
		Singleton<GrindManager>.Instance.OnCashGrindMilestoneClaimChanged += OnMilestoneClaimed;
		// Count and claimed flag are read before CreateCollection and UpdateMilestoneData, which
		// both use them.
		_cardsCount = Singleton<GrindManager>.Instance.CashGrind.collection[_currentMilestone].levels_count;
		_isClaimedCollection = Singleton<GrindManager>.Instance.CashGrind.collection[_currentMilestone].claimed;
		CreateCollection();
		UpdateMilestoneData(Singleton<GrindManager>.Instance.CashGrind);
		OnEnable();
		_collectionImage.sprite = _collectionSprites[Model.Level.Value];
		// Names are one-based, so level 0 uses IDS_RING_NAME_1.
		_collectionName.IDS = "IDS_RING_NAME_" + (Model.Level.Value + 1).ToString();
	}

	private void CreateCollection()
	{
		ClearCollection();

		// Child order is the info card, then cards 0 to count minus 1, then the ring; CardSprites
		// needs at least as many sprites as there are cards.
		Instantiate(_infoCardPrefab, _scrollRect.content, false);
		for (int number = 0; number < _cardsCount; number++)
		{
			GameObject cardObj = Instantiate(_cashGrindCardPrefab.gameObject, _scrollRect.content, false);
			CashGrindCard cashGrindCard = cardObj.GetComponent<CashGrindCard>();
			cashGrindCard.UpdateMilestoneNumber(_currentMilestone);
			cashGrindCard.ItemNumber = number;
			cashGrindCard.SetView(_collectionAssets[_currentMilestone].CardSprites[number]);
			cashGrindCard.OnItemClickAction += ClaimLevel;
			_cards.Add(cashGrindCard);
		}

		GameObject ringObj = Instantiate(_cashGrindRingPrefab.gameObject, _scrollRect.content, false);
		_ring = ringObj.GetComponent<CashGrindRing>();
		_ring.UpdateMilestoneNumber(_currentMilestone);
		_ring.SetView(_collectionAssets[_currentMilestone].RingSprite);
		_ring.OnItemClickAction += ClaimMilestone;
	}

	private void ClearCollection()
	{
		foreach (Transform child in _scrollRect.content)
		{
			// Removes every child, info card and ring too; _ring is replaced by CreateCollection.
			Destroy(child.gameObject);
		}

		_cards.Clear();
	}

	private void UpdateMilestoneData(CashGrind cashGrind)
	{
		bool ringLocked = false;
		List<CashGrindMilestoneItem> milestones = cashGrind.milestone;
		int level = cashGrind.GetCurrentLevel();
		foreach (CashGrindCard card in _cards)
		{
			// Without milestone data every card counts as claimed with 0 of 0 points.
			bool claimed = milestones == null || milestones[card.ItemNumber].claimed;
			bool isClaimed = (_isClaimedCollection || claimed);
			// Cards numbered above the current level are locked unless the whole collection is
			// claimed; with level 2, cards 3 and up are locked.
			bool locked = !_isClaimedCollection && level < card.ItemNumber;
			long points = milestones != null ? milestones[card.ItemNumber].points : 0;
			long pointsRequired = milestones != null ? milestones[card.ItemNumber].points_required : 0;
			card.UpdateCradState(isClaimed, locked, points, pointsRequired, cashGrind != null);
			if (!claimed && !_isClaimedCollection)
			{
				// Any unclaimed card keeps the ring locked.
				ringLocked = true;
			}

			if (cashGrind != null)
			{
				// A null prize list leaves the card's prizes as they were, since UpdatePrizes
				// ignores it.
				card.UpdatePrizes(milestones != null ? milestones[card.ItemNumber].prizes : null);
			}
			else
			{
				card.UpdatePrizes(null);
			}
		}

		// The ring counts as claimed only through the collection flag.
		_ring.UpdateCardState(_isClaimedCollection, ringLocked, cashGrind != null);
	}

	private void OnMilestoneClaimed(int milestone)
	{
		// The milestone argument is not used; any claim marks the shown collection claimed.
		if (Singleton<GrindManager>.Instance)
		{
			// Once the ring is claimed, grind updates no longer reach this row, until it shows
			// another collection.
			Singleton<GrindManager>.Instance.OnCashGrindMilestoneClaimChanged -= OnMilestoneClaimed;
			Singleton<GrindManager>.Instance.OnCashGrindChanged -= UpdateMilestoneData;
			Singleton<GrindManager>.Instance.OnCashGrindPointsAdded -= OnCashGrindPointsAdded;
		}
		_isClaimedCollection = true;
		// Passes unlocked and animated, so the ring flips if its stored state differs.
		_ring.UpdateCardState(_isClaimedCollection, false, true);
	}

	private void ClaimLevel(int cardNumber)
	{
		// Cards reach here through the OnItemClickAction hooked up in CreateCollection.
		Controller.ClaimCashGrindLevel(cardNumber);
	}

	private void ClaimMilestone()
	{
		Controller.ClaimMilestone();
	}
}
