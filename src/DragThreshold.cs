/*
 * Scales the EventSystem's drag threshold by screen DPI: 5 pixels at 96 DPI becomes 10 at 192.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventSystem))]
public class DragThreshold : MonoBehaviour
{
    [SerializeField]
    private int _baseThreshold = 5;
    [SerializeField]
    private int _basePPI = 96;

    private void Start()
    {
        EventSystem es = GetComponent<EventSystem>();
        es.pixelDragThreshold = _baseThreshold * (int)Screen.dpi / _basePPI;
    }
}
