/*
 * Fills a configurable news card from plain values: title, description, background image URL, a
 * button with label, color and click action, and an optional countdown. Title, description and
 * background hide themselves when given an empty value. Colors arrive as names and map to
 * positions in two inspector arrays, one used for the button body and timer and one for the button
 * label and icon. The countdown subscribes to the shared TimerService, updates its text from each
 * tick's timestamp and calls the stored end action once a tick reaches the end time. OnDestroy
 * drops that subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CrmView : NewsItemView<Model, EmptyController<Model>>
{
	/// <summary>
	/// Positions in _buttonColors and _labelColors; each array needs at least seven entries, since
	/// white reads index 6.
	/// </summary>
	private const int indexRed = 0;
	private const int indexYellow = 1;
	private const int indexGreen = 2;
	private const int indexBlue = 3;
	private const int indexGray = 4;
	private const int indexBlack = 5;
	private const int indexWhite = 6;

	[SerializeField]
	private Image _background;
	[SerializeField]
	private Image _button;
	[SerializeField]
	private Text _buttonLabel;
	[SerializeField]
	private Image _buttonIcon;
	[SerializeField]
	private Text _title;
	[SerializeField]
	private Text _description;
	[SerializeField]
	private GameObject _timer;
	[SerializeField]
	private Image _timerIcon;
	[SerializeField]
	private Text _timerValue;

	[SerializeField]
	private Color[] _buttonColors;
	[SerializeField]
	private Color[] _labelColors;

	/// <summary>
	/// End time that TimerUpdate compares against each tick's timestamp.
	/// </summary>
	private long _endTimestamp;
	private UnityAction _timeEnd;

	public void SetTitle(string text)
	{
		_title.gameObject.SetActive(!string.IsNullOrEmpty(text));
		_title.text = text;
	}

	public void SetDescription(string text)
	{
		_description.gameObject.SetActive(!string.IsNullOrEmpty(text));
		_description.text = text;
	}

	public void SetBackground(string url)
	{
		_background.gameObject.SetActive(!string.IsNullOrEmpty(url));
		// The URL is handed to the downloader even when empty; only the image's visibility depends
		// on it.
		SpriteFromUrlDownloader spriteDownloader = _background.GetComponent<SpriteFromUrlDownloader>();
		spriteDownloader.URL = url;
	}

	public void SetButton(string label, string color, bool showIcon, UnityAction onClick)
	{
		// A null or empty label falls back to the localized IDS_OK text.
		_buttonLabel.text = string.IsNullOrEmpty(label) ? LocalizationManager.GetText("IDS_OK") : label;

		_buttonIcon.gameObject.SetActive(showIcon);

		// Icon and label read the label palette and the button body reads the button palette, so
		// "blue" picks index 3 in both arrays.
		_buttonIcon.color = GetColorFromDescription(color, _labelColors);
		_button.color = GetColorFromDescription(color, _buttonColors);
		_buttonLabel.color = GetColorFromDescription(color, _labelColors);

		Button button = _button.GetComponent<Button>();
		// The earlier click handler goes, so a click runs only the action set last.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(onClick);
	}

	public void SetTimer(bool visible, long endTimestamp, string color, UnityAction onTimeEnd)
	{
		_timeEnd = onTimeEnd;
		// An earlier subscription goes first. The timer shows only when asked for and the end is
		// still in the future; otherwise no timer subscription is made.
		Singleton<TimerService>.Instance.Unsubscribe(TimerUpdate);
		// Example: end 1000 with now 990 gives 10 > 0 and the timer shows; end 990 with now 1000
		// gives -10 and it hides.
		if (visible && endTimestamp - TimeUtils.GetTimestampNow() > 0)
		{
			_timer.gameObject.SetActive(true);
			_endTimestamp = endTimestamp;
			Singleton<TimerService>.Instance.Subscribe(TimerUpdate);
			// The timer icon and text use the button palette, not the label palette.
			_timerIcon.color = GetColorFromDescription(color, _buttonColors);
			_timerValue.color = GetColorFromDescription(color, _buttonColors);
		}
		else
		{
			_timer.gameObject.SetActive(false);
		}
	}

	protected override void OnDestroy()
	{
		// Unsubscribing is skipped when no TimerService instance is reported.
		if (Singleton<TimerService>.Instance != null)
		{
			Singleton<TimerService>.Instance.Unsubscribe(TimerUpdate);
		}

		base.OnDestroy();
	}

	private void TimerUpdate(long timestamp)
	{
		// At or past the end, the text is left as it was and _timeEnd runs; before that, the
		// remaining difference is formatted, e.g. end 500 at tick 440 formats 60.
		if (timestamp >= _endTimestamp)
		{
			if (_timeEnd != null)
			{
				_timeEnd();
			}
		}
		else
		{
			_timerValue.text = TimeUtils.ConvertTimestampToSignificantParts(_endTimestamp - timestamp);
		}
	}

	private Color GetColorFromDescription(string colorName, Color[] colors)
	{
		// Null, empty or unknown names all yield the yellow entry, e.g. "purple" returns
		// colors[1]; matching is case-sensitive, so "Red" also falls to yellow.
		if (string.IsNullOrEmpty(colorName))
		{
			return colors[indexYellow];
		}

		switch (colorName)
		{
			case "red":
				return colors[indexRed];
			case "yellow":
				return colors[indexYellow];
			case "green":
				return colors[indexGreen];
			case "blue":
				return colors[indexBlue];
			case "gray":
				return colors[indexGray];
			case "black":
				return colors[indexBlack];
			case "white":
				return colors[indexWhite];
			default:
				return colors[indexYellow];
		}
	}
}
