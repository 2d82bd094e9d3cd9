// Stand-in for Unity's UnityEngine.Gradient, GradientColorKey and GradientAlphaKey: colour ramp evaluated linearly.
namespace UnityEngine
{
    /// <summary>
    /// Evaluate only blends linearly between the keys that bracket the time, as Unity's default
    /// Blend mode does; this stub has no mode setting for Fixed stepping and takes any number of
    /// keys, where Unity allows at most eight colour and eight alpha keys.
    /// </summary>
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient
    {
        private GradientColorKey[] _colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] _alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            _colorKeys = colorKeys != null ? (GradientColorKey[])colorKeys.Clone() : new GradientColorKey[0];
            _alphaKeys = alphaKeys != null ? (GradientAlphaKey[])alphaKeys.Clone() : new GradientAlphaKey[0];
            System.Array.Sort(_colorKeys, (p, q) => p.time.CompareTo(q.time));
            System.Array.Sort(_alphaKeys, (p, q) => p.time.CompareTo(q.time));
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = _colorKeys.Length;
            if (n > 0)
            {
                if (time <= _colorKeys[0].time) c = _colorKeys[0].color;
                else if (time >= _colorKeys[n - 1].time) c = _colorKeys[n - 1].color;
                else
                    for (int i = 0; i < n - 1; i++)
                    {
                        GradientColorKey p = _colorKeys[i], q = _colorKeys[i + 1];
                        if (time >= p.time && time <= q.time)
                        {
                            float t = q.time > p.time ? (time - p.time) / (q.time - p.time) : 0f;
                            c = Color.Lerp(p.color, q.color, t);
                            break;
                        }
                    }
            }
            float a = 1f;
            int m = _alphaKeys.Length;
            if (m > 0)
            {
                if (time <= _alphaKeys[0].time) a = _alphaKeys[0].alpha;
                else if (time >= _alphaKeys[m - 1].time) a = _alphaKeys[m - 1].alpha;
                else
                    for (int i = 0; i < m - 1; i++)
                    {
                        GradientAlphaKey p = _alphaKeys[i], q = _alphaKeys[i + 1];
                        if (time >= p.time && time <= q.time)
                        {
                            float t = q.time > p.time ? (time - p.time) / (q.time - p.time) : 0f;
                            a = p.alpha + (q.alpha - p.alpha) * t;
                            break;
                        }
                    }
            }
            c.a = a;
            return c;
        }
    }
}
