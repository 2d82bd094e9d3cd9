// Stand-in for Unity's UnityEngine.Texture, Texture2D, ImageConversion (+ FilterMode, TextureWrapMode,
// TextureFormat): textures keep their RGBA pixels (row 0 at the bottom, as Unity); PNG/JPG via StbImage.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2,
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    public class Texture2D : Texture
    {
        private int _width;
        private int _height;
        private Color32[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// Ignores format and mipChain, so pixels always keep four channels and an RGB24 texture
        /// keeps the alpha it is given, unlike Unity, where RGB24 reads back alpha 1.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
        }

        public override int width
        {
            get { return _width; }
            set { }
        }

        public override int height
        {
            get { return _height; }
            set { }
        }

        public bool Resize(int w, int h)
        {
            _width = Math.Max(0, w);
            _height = Math.Max(0, h);
            _pixels = new Color32[_width * _height];
            return true;
        }

        public Color GetPixel(int x, int y)
        {
            if (_width == 0 || _height == 0) return Color.clear;
            // Clamps out-of-range coordinates even when wrapMode is Repeat, unlike Unity, which
            // wraps them around in that mode.
            x = Mathf.Clamp(x, 0, _width - 1);
            y = Mathf.Clamp(y, 0, _height - 1);
            return _pixels[y * _width + x];
        }

        public Color[] GetPixels() => GetPixels(0, 0, _width, _height);

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > _width || y + blockHeight > _height)
                throw new ArgumentException("Texture rectangle is out of bounds");
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = _pixels[(y + j) * _width + x + i];
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != _pixels.Length)
                throw new ArgumentException("SetPixels: array size does not match the texture");
            for (int i = 0; i < colors.Length; i++) _pixels[i] = colors[i];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= _width || y >= _height) return;
            _pixels[y * _width + x] = color;
        }

        /// <summary>
        /// Empty, unlike Unity, which uploads the pixel changes to the GPU here.
        /// </summary>
        public void Apply() { }

        public void Apply(bool updateMipmaps) { }

        /// <summary>No screen here: the area read is blank (transparent black).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                    SetPixel(destX + i, destY + j, Color.clear);
        }

        /// <summary>Decodes PNG/JPG data into this texture (resizing it).</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (image == null) return false;
            Resize(image.Width, image.Height);
            byte[] d = image.Data;
            for (int row = 0; row < _height; row++)
            {
                int srcRow = _height - 1 - row; // image rows run top-down, Unity's bottom-up
                for (int x = 0; x < _width; x++)
                {
                    int s = (srcRow * _width + x) * 4;
                    _pixels[row * _width + x] = new Color32(d[s], d[s + 1], d[s + 2], d[s + 3]);
                }
            }
            return true;
        }

        private byte[] TopDownBytes(int components)
        {
            var bytes = new byte[_width * _height * components];
            for (int row = 0; row < _height; row++)
            {
                int srcRow = _height - 1 - row;
                for (int x = 0; x < _width; x++)
                {
                    Color32 p = _pixels[srcRow * _width + x];
                    int o = (row * _width + x) * components;
                    bytes[o] = p.r;
                    bytes[o + 1] = p.g;
                    bytes[o + 2] = p.b;
                    if (components == 4) bytes[o + 3] = p.a;
                }
            }
            return bytes;
        }

        public byte[] EncodeToPNG()
        {
            using var stream = new MemoryStream();
            new ImageWriter().WritePng(TopDownBytes(4), _width, _height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        public byte[] EncodeToJPG(int quality)
        {
            using var stream = new MemoryStream();
            new ImageWriter().WriteJpg(TopDownBytes(3), _width, _height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream,
                Mathf.Clamp(quality, 1, 100));
            return stream.ToArray();
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(Texture2D tex, byte[] data) => tex != null && tex.LoadImage(data);
    }
}
