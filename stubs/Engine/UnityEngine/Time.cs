// Stand-in for Unity's UnityEngine.Time: frame times from a real clock (EngineLoop sets them each frame).
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private const double MaximumDeltaTime = 1.0 / 3.0;
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static double _frameStart;
        private static float _deltaTime;
        private static bool _firstFrame = true;
        private static double _skipped;

        /// <summary>Seconds since the start (of the last EngineLoop.Reset) at the beginning of this frame.</summary>
        public static float time => (float)_frameStart;

        /// <summary>Seconds the last frame took (capped at 1/3 s, as Unity does).</summary>
        public static float deltaTime => _deltaTime;

        /// <summary>Real seconds since the start (of the last EngineLoop.Reset).</summary>
        public static float realtimeSinceStartup => (float)Now;

        internal static double Now => Clock.Elapsed.TotalSeconds + _skipped;

        /// <summary>Moves the clock forward (EngineLoop.Skip); the next frame's delta stays capped.</summary>
        internal static void Skip(double seconds) => _skipped += seconds;

        internal static void BeginFrame()
        {
            double now = Now;
            double delta = _firstFrame ? 0.0 : now - _frameStart;
            if (delta > MaximumDeltaTime) delta = MaximumDeltaTime;
            if (delta < 0) delta = 0;
            _deltaTime = (float)delta;
            _frameStart = now;
            _firstFrame = false;
        }

        internal static void Reset()
        {
            Clock.Restart();
            _skipped = 0;
            _frameStart = 0;
            _deltaTime = 0f;
            _firstFrame = true;
        }
    }
}
