/*
 * Fills an image and writes a whole percentage, wrapped in a rich-text color tag, from one
 * progress fraction.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardGrindProgressBar : MonoBehaviour
{
	[SerializeField] private Text _percent = null;
	[SerializeField] private Image _slider = null;
	[SerializeField] private Color _percentValueColor = Color.white;

	public void SetLevelAndProgress(float progress)
	{
		_slider.fillAmount = progress;
		// The cast truncates, so 0.999 shows as 99, and values above 1 show more than 100.
		_percent.text = GetTextWithColor(((int)(progress * 100)).ToString(), _percentValueColor) + "%";
	}

	private string GetTextWithColor(string text, Color color)
	{
		string hexColor = ColorUtility.ToHtmlStringRGBA(color);
		return "<color=#" + hexColor + ">" + text + "</color>";
	}
}
