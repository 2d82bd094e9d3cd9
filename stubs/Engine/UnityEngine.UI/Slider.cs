// Stand-in for Unity's UnityEngine.UI.Slider: a value kept between minValue and maxValue; a change
// invokes onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		private float _minValue;
		private float _maxValue = 1f;
		private float _value;
		private SliderEvent _onValueChanged = new SliderEvent();

		public SliderEvent onValueChanged
		{
			get { return _onValueChanged; }
			set { _onValueChanged = value; }
		}

		public float minValue
		{
			get { return _minValue; }
			set
			{
				if (_minValue == value)
				{
					return;
				}
				_minValue = value;
				Set(_value);
			}
		}

		public float maxValue
		{
			get { return _maxValue; }
			set
			{
				if (_maxValue == value)
				{
					return;
				}
				_maxValue = value;
				Set(_value);
			}
		}

		public virtual float value
		{
			get { return _value; }
			set { Set(value); }
		}

		private void Set(float input)
		{
			float clamped = ClampValue(input);
			if (_value == clamped)
			{
				return;
			}
			_value = clamped;
			_onValueChanged.Invoke(clamped);
		}

		private float ClampValue(float input)
		{
			// As Unity's slider: Mathf.Clamp against min then max, so while min is above max (e.g. min
			// set before max) the value goes to min.
			return Mathf.Clamp(input, _minValue, _maxValue);
		}
	}
}
