// Stand-in for Unity's UnityEngine.UI.Scrollbar: a 0..1 value and handle size with a direction; a
// change of value invokes onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Scrollbar : Selectable
	{
		public enum Direction
		{
			LeftToRight,
			RightToLeft,
			BottomToTop,
			TopToBottom
		}

		[Serializable]
		public class ScrollEvent : UnityEvent<float>
		{
		}

		private Direction _direction = Direction.LeftToRight;
		private float _value;
		private float _size = 0.2f;
		private ScrollEvent _onValueChanged = new ScrollEvent();

		public Direction direction
		{
			get { return _direction; }
			set { _direction = value; }
		}

		public ScrollEvent onValueChanged
		{
			get { return _onValueChanged; }
			set { _onValueChanged = value; }
		}

		public float value
		{
			get { return _value; }
			set
			{
				float clamped = Mathf.Clamp01(value);
				if (_value == clamped)
				{
					return;
				}
				_value = clamped;
				_onValueChanged.Invoke(clamped);
			}
		}

		/// <summary>The handle's share of the bar, 0..1.</summary>
		public float size
		{
			get { return _size; }
			set { _size = Mathf.Clamp01(value); }
		}
	}
}
