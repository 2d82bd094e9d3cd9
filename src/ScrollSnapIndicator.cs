/*
 * Keeps one Indicator per scroll item under this object and marks the current one. The panel hides
 * itself when it has fewer than two indicators, unless _showSingleIndicator is set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ScrollSnapIndicator : MonoBehaviour
{
	[SerializeField]
	private Indicator _indicatorPrefab;
	[SerializeField]
	private bool _showSingleIndicator;

	private List<Indicator> _indicators = new List<Indicator>();

	public void AddIndicator()
	{
		Indicator indicator = Instantiate(_indicatorPrefab);
		_indicators.Add(indicator);
		indicator.transform.SetParent(transform, false);

		ActiveIndicatorPanel();
	}

	public void RemoveIndicator()
	{
		// Removes the newest indicator, not a specific one; the list must not be empty, as Last
		// throws then.
		Indicator indicator = _indicators.Last();
		_indicators.Remove(indicator);
		Destroy(indicator.gameObject);

		ActiveIndicatorPanel();
	}

	public void ActiveIndicator(int index)
	{
		for (int i = 0; i < _indicators.Count; i++)
		{
			// An index outside the list leaves every indicator inactive.
			_indicators[i].SetIndicatorActive(i == index);
		}
	}

	private void ActiveIndicatorPanel()
	{
		gameObject.SetActive(_indicators.Count > 1 || _showSingleIndicator);
	}
}
