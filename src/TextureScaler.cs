/*
 * Rescales a texture's pixels on the CPU by bilinear interpolation and writes the result back into
 * the same texture object.
 */
using UnityEngine;

/// <summary>
/// Resizes textures in place.
/// </summary>
public static class TextureScaler
{
    /// <summary>
    /// Resizes the texture to width x height, each new pixel interpolated bilinearly from the four
    /// nearest source pixels; the corners of the image map onto each other.
    /// </summary>
    public static void Bilinear(Texture2D texture, int width, int height)
    {
        int sourceWidth = texture.width;
        int sourceHeight = texture.height;
        // Non-positive sizes and an unchanged size leave the texture untouched.
        if (width <= 0 || height <= 0 || (width == sourceWidth && height == sourceHeight))
        {
            return;
        }

        Color[] source = texture.GetPixels(0, 0, sourceWidth, sourceHeight);
        Color[] result = new Color[width * height];

        // The ratios map the first and last target pixels onto the first and last source pixels:
        // resizing 4 wide to 7 gives (4-1)/(7-1) = 0.5, so target x = 6 samples source x = 3. A
        // target of size 1 uses ratio 0 and samples only the first pixel.
        float ratioX = width > 1 ? (sourceWidth - 1f) / (width - 1f) : 0f;
        float ratioY = height > 1 ? (sourceHeight - 1f) / (height - 1f) : 0f;

        for (int y = 0; y < height; y++)
        {
            float sourceY = y * ratioY;
            // The Min clamps keep y0 and y1 inside the source even when sourceY lands on the last
            // row, where both become the last row.
            int y0 = Mathf.Min(Mathf.FloorToInt(sourceY), sourceHeight - 1);
            int y1 = Mathf.Min(y0 + 1, sourceHeight - 1);
            float ty = sourceY - y0;

            for (int x = 0; x < width; x++)
            {
                float sourceX = x * ratioX;
                int x0 = Mathf.Min(Mathf.FloorToInt(sourceX), sourceWidth - 1);
                int x1 = Mathf.Min(x0 + 1, sourceWidth - 1);
                float tx = sourceX - x0;

                // GetPixels returns rows bottom to top in row-major order, so y0 is the lower row.
                // Each row is interpolated along x first, then the two results along y.
                Color bottom = Lerp(source[y0 * sourceWidth + x0], source[y0 * sourceWidth + x1], tx);
                Color top = Lerp(source[y1 * sourceWidth + x0], source[y1 * sourceWidth + x1], tx);
                result[y * width + x] = Lerp(bottom, top, ty);
            }
        }

        // The source pixels were copied out before Resize, since the texture's contents are not
        // kept across it. Apply then uploads the new pixels.
        texture.Resize(width, height);
        texture.SetPixels(result);
        texture.Apply();
    }

    /// <summary>
    /// Interpolates all four channels, alpha included, with t used as given.
    /// </summary>
    private static Color Lerp(Color from, Color to, float t)
    {
        return new Color(
            from.r + (to.r - from.r) * t,
            from.g + (to.g - from.g) * t,
            from.b + (to.b - from.b) * t,
            from.a + (to.a - from.a) * t);
    }
}
