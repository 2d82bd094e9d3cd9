/*
 * Passes UI pointer enter and exit events on the mask object to whatever delegates are attached,
 * which TextScroller subscribes to in its Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TextScrollerMask : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public delegate void OnPointerEnterEvent();

	public OnPointerEnterEvent OnPointerEnterEventHandler;

	public delegate void OnPointerExitEvent();

	public OnPointerEnterEvent OnPointerExitEventHandler;

	/// <summary>
	/// Both handlers do nothing when no delegate is attached.
	/// </summary>
	public void OnPointerEnter(PointerEventData eventData)
	{
		if (OnPointerEnterEventHandler != null)
		{
			OnPointerEnterEventHandler();
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (OnPointerExitEventHandler != null)
		{
			OnPointerExitEventHandler();
		}
	}
}
