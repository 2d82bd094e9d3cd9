/*
 * Draws the small tab button for one open table in the multitable strip, and clicking it asks the
 * controller to switch to that table's GID. Bound model fields refresh the move timer ring, the
 * icons and colours, and a win glow. The Selected flag, set by MiniTableList, swaps the normal and
 * selected colours and hides the timer. The win glow is a DOTween sequence targeted at the glow
 * image, so killing tweens on the image also stops the whole sequence.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MiniGameTableView : View<MiniGameTableModel, MiniGameTableController<MiniGameTableModel>>
{
	[SerializeField]
	private Button _tableButton;

	[SerializeField]
	private Color _normalColor;

	[SerializeField]
	private Color _normalIconColor;

	[SerializeField]
	private Color _selectedColor;

	[SerializeField]
	private Color _selectedIconColor;

	[SerializeField]
	private Image _observerIcon;

	[SerializeField]
	private Image _cardsIcon;

	[SerializeField]
	private Image _gameIcon;

	[SerializeField]
	private Image _timer;

	[SerializeField]
	private Image _winGlow;

	private bool _selected;

	[SerializeField]
	private float _animationDuration = 0.25f;

	[SerializeField]
	private float _animationAlpha = 0.5f;

	[SerializeField]
	private int _animationLoops = 2;

	/// <summary>
	/// Every assignment repaints colours and icons and re-evaluates timer visibility, even when the
	/// value is unchanged.
	/// </summary>
	public bool Selected
	{
		get
		{
			return _selected;
		}
		set
		{
			_selected = value;
			UpdateState();
			UpdateTimerPanelState();
		}
	}

	protected override void Awake()
	{
		base.Awake();
		_tableButton.onClick.AddListener(delegate
		{
			Controller.SwitchCurrentTable(Model.TableGID);
		});
	}

	protected override void Start()
	{
		base.Start();
		_timer.gameObject.SetActive(false);
		UpdateTimerPanelState();
		_winGlow.gameObject.SetActive(false);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		_tableButton.onClick.RemoveAllListeners();
	}

	protected override void Bind()
	{
		base.Bind();
		Model.TimeToMakeMove.AddListener(delegate
		{
			UpdateTimerProgress();
		}, t: true);
		Model.Win.AddListener(delegate(bool value)
		{
			if (value)
			{
				ShowWinnerAnimation();
			}
		}, t: true);
		Model.IsHeroOnTable.AddListener(delegate
		{
			UpdateState();
		}, t: true);
		Model.HaveCards.AddListener(delegate
		{
			UpdateState();
		}, t: true);
	}

	protected override void Unbind()
	{
		base.Unbind();
		Model.TimeToMakeMove.RemoveAllListeners(this);
		Model.Win.RemoveAllListeners(this);
		Model.IsHeroOnTable.RemoveAllListeners(this);
		Model.HaveCards.RemoveAllListeners(this);
		_winGlow.DOKill();
	}

	private void ShowWinnerAnimation()
	{
		// Kills a running glow so a repeated win restarts the effect instead of stacking
		// sequences.
		_winGlow.DOKill();
		_winGlow.gameObject.SetActive(true);
		// With the defaults, the sequence runs 0.25 s fade in, then 2 × 0.5 s pulses, then 0.25 s
		// fade out, 1.5 s in all.
		Sequence s = DOTween.Sequence().SetTarget(_winGlow);
		s.Append(ShowGlow());
		s.Append(Glow(_animationLoops));
		s.Append(HideGlow());
	}

	private Tween ShowGlow()
	{
		// The colour is reset to transparent white when the sequence is built, not when this step
		// starts.
		_winGlow.color = new Color(1f, 1f, 1f, 0f);
		return _winGlow.DOFade(1f, _animationDuration).SetEase(Ease.Linear);
	}

	private Tween Glow(int loops)
	{
		// A Yoyo loop with 2 loops fades down to _animationAlpha and back up to full.
		return _winGlow.DOFade(_animationAlpha, _animationDuration * 2f).SetLoops(loops, LoopType.Yoyo).SetEase(Ease.Linear);
	}

	private Tween HideGlow()
	{
		return _winGlow.DOFade(0f, _animationDuration).OnComplete(delegate
		{
			_winGlow.gameObject.SetActive(false);
		}).SetEase(Ease.Linear);
	}

	private void UpdateTimerProgress()
	{
		if (Model.TimeToMakeMove.Value > 0f)
		{
			// Sounds once as the remaining time crosses below 2 s in this update; for example,
			// 1.99 plus a deltaTime of 0.02 gives 2.01 ≥ 2.
			if (Model.TimeToMakeMove.Value < 2f && Model.TimeToMakeMove.Value + Time.deltaTime >= 2f)
			{
				Singleton<SoundManager>.Instance.PlaySound(SoundName.slot_timer, SoundType.SFX, Model.TableGID);
			}
			// The fill is the fraction of time left; for example, 15 of 30 seconds gives 0.5.
			_timer.fillAmount = Model.TimeToMakeMove.Value / Model.MaxTimeToMakeMove;
		}
		UpdateTimerPanelState();
	}

	private void UpdateState()
	{
		UpdateTimerPanelState();
		UpdateColorAndIcon();
	}

	private void UpdateTimerPanelState()
	{
		// The null check covers calls made while no model is bound. The ring shows only with time
		// left, the hero seated, cards held, and the tab not selected.
		bool active = Model != null && Model.TimeToMakeMove.Value > 0f && Model.IsHeroOnTable.Value && Model.HaveCards.Value;
		_timer.gameObject.SetActive(!_selected && active);
	}

	private void UpdateColorAndIcon()
	{
		_tableButton.image.color = ((!_selected) ? _normalColor : _selectedColor);
		_cardsIcon.color = ((!_selected) ? _normalIconColor : _selectedIconColor);
		_observerIcon.color = ((!_selected) ? _normalIconColor : _selectedIconColor);
		_gameIcon.color = ((!_selected) ? _normalIconColor : _selectedIconColor);
		// Exactly one icon is shown: the observer icon when the hero is not seated, otherwise the
		// cards icon or the game icon depending on HaveCards.
		if (!Model.IsHeroOnTable.Value)
		{
			_cardsIcon.gameObject.SetActive(false);
			_observerIcon.gameObject.SetActive(true);
			_gameIcon.gameObject.SetActive(false);
		}
		else
		{
			_observerIcon.gameObject.SetActive(false);
			_cardsIcon.gameObject.SetActive(Model.HaveCards.Value);
			_gameIcon.gameObject.SetActive(!Model.HaveCards.Value);
		}
	}
}
