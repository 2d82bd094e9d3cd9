/*
 * Shrinks this object evenly on Awake when the screen is narrower than ExpectedAspectRatio; wider
 * screens keep scale one.
 */
using UnityEngine;

public class AspectRatioScaler : MonoBehaviour
{
    public float ExpectedAspectRatio;

    private void Awake()
    {
        float actualAspectRatio = Screen.width / (float) Screen.height;
        float scale = Mathf.Clamp(actualAspectRatio / ExpectedAspectRatio, 0f, 1f);

        transform.localScale = Vector3.one * scale;
    }
}
