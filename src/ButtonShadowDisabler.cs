/*
 * Hides a shadow image while the pointer is held on this object and shows it again on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonShadowDisabler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    [SerializeField] private Image _shadowImage;

    public Image ShadowImage {
        get { return _shadowImage; }
    }

    /// <summary>
    /// Reuses the enable and disable handlers, so disabling the component also hides the shadow and
    /// enabling it shows the shadow again; a missing shadow image is ignored.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) {
        OnDisable();
    }

    public void OnPointerUp(PointerEventData eventData) {
        OnEnable();
    }

    private void OnEnable() {
        if(_shadowImage) _shadowImage.gameObject.SetActive(true);
    }

    private void OnDisable() {
        if (_shadowImage) _shadowImage.gameObject.SetActive(false);
    }
}
