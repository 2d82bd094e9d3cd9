// Stand-in for Unity's UnityEngine.UI.Toggle: an on/off control; a change of isOn invokes onValueChanged,
// and a toggle turned on inside a ToggleGroup turns the group's other toggles off.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		private bool _isOn;
		private ToggleGroup _group;
		private ToggleEvent _onValueChanged = new ToggleEvent();

		public ToggleEvent onValueChanged
		{
			get { return _onValueChanged; }
			set { _onValueChanged = value; }
		}

		public ToggleGroup group
		{
			get { return _group; }
			set
			{
				if (_group == value)
				{
					return;
				}
				if (_group != null)
				{
					_group.UnregisterToggle(this);
				}
				_group = value;
				if (_group != null)
				{
					_group.RegisterToggle(this);
					if (_isOn)
					{
						_group.NotifyToggleOn(this);
					}
				}
			}
		}

		public bool isOn
		{
			get { return _isOn; }
			set { Set(value, true); }
		}

		internal void Set(bool value, bool sendCallback)
		{
			if (_isOn == value)
			{
				return;
			}
			_isOn = value;
			if (value && _group != null)
			{
				_group.NotifyToggleOn(this);
			}
			if (sendCallback)
			{
				_onValueChanged.Invoke(value);
			}
		}

		/// <summary>A left click on an active, interactable toggle flips it.</summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			if (!IsInteractableNow())
			{
				return;
			}
			isOn = !isOn;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (_group != null)
			{
				_group.RegisterToggle(this);
			}
		}

		protected override void OnDestroy()
		{
			if (_group != null)
			{
				_group.UnregisterToggle(this);
			}
			base.OnDestroy();
		}
	}
}
