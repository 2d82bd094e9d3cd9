/*
 * Serves as the base for the cards and the ring in a grind row, keeping their number, claimed,
 * locked, active, progress and ready flags and offering a flip animation. Subclasses override
 * UpdateCard to redraw from those flags, along with the click and lifecycle hooks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public abstract class CashGrindItem : MonoBehaviour
{
	protected const float ROTATE_ITEM_DURATION = 0.3f;

	protected int _itemNumber;
	protected int _milestoneNumber;

	[SerializeField] protected Image _padlock = null;
	[SerializeField] protected Color _inactiveColor = Color.white;
	protected Button _button;
	protected List<CashGrindPrize> _prizes;

	protected bool _claimed;
	protected bool _locked;
	protected bool _active;
	protected float _progress;
	protected bool _readyToClaim;

	public int ItemNumber
	{
		get
		{
			return _itemNumber;
		}
		set
		{
			_itemNumber = value;
		}
	}

	public void UpdateMilestoneNumber(int milestoneNumber)
	{
		_milestoneNumber = milestoneNumber;

	}

	public virtual void SetView(Sprite sprite)
	{
	}

	public virtual void UpdatePrizes(List<CashGrindPrize> prizes)
	{
	}

	protected virtual void Start()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	protected virtual void OnItemClick()
	{
	}

	protected virtual void UpdateCard()
	{
	}

	protected void RotateCard()
	{
		// Squeezes the width to 0.1 and back, 0.3 s each way; UpdateCard runs after each half, so
		// the redraw happens while the item is edge-on and again at the end.
		transform.DOScaleX(0.1f, ROTATE_ITEM_DURATION).SetLoops(2, LoopType.Yoyo).SetEase(Ease.InExpo).OnStepComplete(UpdateCard);
	}
}
