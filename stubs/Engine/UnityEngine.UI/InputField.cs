// Stand-in for Unity's UnityEngine.UI.InputField: an editable text; onEndEdit is invoked with the text
// when editing ends. There is no keyboard here: a caller sets text and invokes onEndEdit as the user would.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		private string _text = string.Empty;
		private SubmitEvent _onEndEdit = new SubmitEvent();

		public string text
		{
			get { return _text; }
			set { _text = value ?? string.Empty; }
		}

		public SubmitEvent onEndEdit
		{
			get { return _onEndEdit; }
			set { _onEndEdit = value; }
		}

		/// <summary>Ends editing. Without an on-screen keyboard no edit session is open, so there is nothing to close.</summary>
		public void DeactivateInputField()
		{
		}
	}
}
