using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets a click through only where the sprite pixel, multiplied by the image tint alpha, is not
/// fully transparent.
/// </summary>
public class AlphaRaycastFilter : MonoBehaviour, ICanvasRaycastFilter {

    // Button RectTransform
    private RectTransform rectTransform;

    // Image to test
    private Image image;

    // Unity API method - init variables
    void Awake() {
        rectTransform = transform as RectTransform;
        image = GetComponent<Image>();
    }

    // Unity API method - check if raycast is valid
    // When returns false, target pixel is transparent, ignore future passes in the hierarchy
    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) {

        // Take picture
        Texture2D tex = image.sprite.texture;

        // Convert screen point to rect coordinates
        Vector2 localPoint;
        // The point is mapped into the rect's local space first, because GetPixel needs texture
        // coordinates rather than screen coordinates.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, eventCamera, out localPoint);

        // Shift the point so it is relative to the bottom-left corner of the rect
        localPoint -= rectTransform.rect.min;

        // Normalize rect coordinates to <0..1>
        localPoint.x /= rectTransform.rect.width;
        localPoint.y /= rectTransform.rect.height;

        // For example, a normalized x of 0.5 on a 256-px texture samples column 128. This assumes
        // the sprite covers the whole texture.
        int pixelX = (int)(localPoint.x * tex.width);
        int pixelY = (int)(localPoint.y * tex.height);

        // Check pixel at position
        Color pixelColor = tex.GetPixel(pixelX, pixelY);
        Color imageColor = image.color;
        // A tint alpha of 0 makes every pixel rejected, even opaque ones.
        float result = pixelColor.a * imageColor.a;

        // Alpha value is bigger than 0 - raycast is valid
        return result > 0f;
    }
}
