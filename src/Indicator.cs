/*
 * Swaps one image between an active and an inactive sprite; ScrollSnapIndicator keeps one per
 * scroll item.
 */
using UnityEngine;
using UnityEngine.UI;

public class Indicator : MonoBehaviour
{
	[SerializeField]
	private Image _indicator;

	[SerializeField]
	private Sprite _active;
	[SerializeField]
	private Sprite _inactive;

	public void SetIndicatorActive(bool value)
	{
		_indicator.sprite = value ? _active : _inactive;
	}
}
