// Stand-in for Unity's UnityEngine.UI.Text: a label holding its string.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		private string _text = string.Empty;

		public virtual string text
		{
			get { return _text; }
			set
			{
				string newText = value ?? string.Empty;
				if (_text == newText)
				{
					return;
				}
				_text = newText;
				SetVerticesDirty();
			}
		}
	}
}
