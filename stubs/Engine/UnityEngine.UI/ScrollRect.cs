// Stand-in for Unity's UnityEngine.UI.ScrollRect: a content rect scrolled inside a viewport. The normalized
// position (0..1 per axis; x 0 = left, y 1 = top) moves the content, assuming content anchored at the
// viewport's top-left as a scroll view's content is; a drag moves it and sets the velocity, which then
// carries on and decays (inertia) each frame until the drag ends or StopMovement.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		// Unity's default deceleration rate: the velocity keeps this share of itself per second.
		private const float DecelerationRate = 0.135f;

		[SerializeField]
		private RectTransform m_Content;

		[SerializeField]
		private RectTransform m_Viewport;

		private bool _horizontal = true;
		private bool _vertical = true;
		private Vector2 _normalizedPosition = new Vector2(0f, 1f);
		private Vector2 _velocity;
		private bool _dragging;
		private ScrollRectEvent _onValueChanged = new ScrollRectEvent();

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public RectTransform viewport
		{
			get { return m_Viewport; }
			set { m_Viewport = value; }
		}

		public bool horizontal
		{
			get { return _horizontal; }
			set { _horizontal = value; }
		}

		public bool vertical
		{
			get { return _vertical; }
			set { _vertical = value; }
		}

		public Vector2 velocity
		{
			get { return _velocity; }
			set { _velocity = value; }
		}

		public ScrollRectEvent onValueChanged
		{
			get { return _onValueChanged; }
			set { _onValueChanged = value; }
		}

		public Vector2 normalizedPosition
		{
			get { return _normalizedPosition; }
			set { SetNormalizedPosition(value); }
		}

		public float horizontalNormalizedPosition
		{
			get { return _normalizedPosition.x; }
			set { SetNormalizedPosition(new Vector2(value, _normalizedPosition.y)); }
		}

		public virtual void StopMovement()
		{
			_velocity = Vector2.zero;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActiveNow())
			{
				return;
			}
			_velocity = Vector2.zero;
			_dragging = true;
		}

		/// <summary>Moves the content with the pointer; the velocity follows the drag speed.</summary>
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!_dragging || eventData.button != PointerEventData.InputButton.Left || !IsActiveNow())
			{
				return;
			}
			Vector2 delta = eventData.delta;
			float dt = Time.deltaTime;
			if (dt > 0f)
			{
				_velocity = new Vector2(_horizontal ? delta.x / dt : 0f, _vertical ? delta.y / dt : 0f);
			}
			MoveContentBy(delta);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			_dragging = false;
		}

		/// <summary>Inertia: after a drag the content keeps moving with a decaying velocity.</summary>
		protected virtual void LateUpdate()
		{
			if (_dragging || (_velocity.x == 0f && _velocity.y == 0f))
			{
				return;
			}
			float dt = Time.deltaTime;
			if (dt <= 0f)
			{
				return;
			}
			float keep = (float)Math.Pow(DecelerationRate, dt);
			_velocity = new Vector2(_velocity.x * keep, _velocity.y * keep);
			if (Mathf.Abs(_velocity.x) < 1f)
			{
				_velocity = new Vector2(0f, _velocity.y);
			}
			if (Mathf.Abs(_velocity.y) < 1f)
			{
				_velocity = new Vector2(_velocity.x, 0f);
			}
			MoveContentBy(new Vector2(_velocity.x * dt, _velocity.y * dt));
		}

		private bool IsActiveNow()
		{
			return enabled && gameObject.activeInHierarchy;
		}

		private RectTransform ViewRect
		{
			get { return m_Viewport != null ? m_Viewport : rectTransformOfThis; }
		}

		private RectTransform rectTransformOfThis
		{
			get { return transform as RectTransform; }
		}

		/// <summary>How far the content reaches past the viewport on each axis (0 when it fits).</summary>
		private Vector2 HiddenSize()
		{
			RectTransform view = ViewRect;
			if (m_Content == null || view == null)
			{
				return Vector2.zero;
			}
			Rect contentRect = m_Content.rect;
			Rect viewRect = view.rect;
			return new Vector2(Math.Max(0f, contentRect.width - viewRect.width), Math.Max(0f, contentRect.height - viewRect.height));
		}

		/// <summary>A pointer movement in pixels turned into a change of normalized position.</summary>
		private void MoveContentBy(Vector2 delta)
		{
			Vector2 hidden = HiddenSize();
			Vector2 position = _normalizedPosition;
			if (_horizontal && hidden.x > 0f)
			{
				position.x = Mathf.Clamp01(position.x - delta.x / hidden.x);
			}
			if (_vertical && hidden.y > 0f)
			{
				position.y = Mathf.Clamp01(position.y - delta.y / hidden.y);
			}
			SetNormalizedPosition(position);
		}

		private void SetNormalizedPosition(Vector2 value)
		{
			if (value.x == _normalizedPosition.x && value.y == _normalizedPosition.y)
			{
				return;
			}
			_normalizedPosition = value;
			Vector2 hidden = HiddenSize();
			if (m_Content != null)
			{
				Vector2 anchored = m_Content.anchoredPosition;
				if (hidden.x > 0f)
				{
					anchored.x = -hidden.x * value.x;
				}
				if (hidden.y > 0f)
				{
					anchored.y = hidden.y * (1f - value.y);
				}
				m_Content.anchoredPosition = anchored;
			}
			_onValueChanged.Invoke(_normalizedPosition);
		}
	}
}
