using UnityEngine;

public static class TransformExtensions
{
    /// <summary>
    /// Puts the transform back at its parent's origin, unrotated and unscaled.
    /// </summary>
    public static void ResetTransform(this Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }
}
