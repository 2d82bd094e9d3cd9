// Part of the Unity engine stand-in (not a Unity type): the frame loop that drives the MonoBehaviours, coroutines
// and timers, in place of the engine's player loop.
using System;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>Raised each frame after all Update calls, before LateUpdate.</summary>
        public static event Action AfterUpdate;

        /// <summary>Raised by Reset after every object is gone and the clock restarted.</summary>
        public static event Action Resetting;

        /// <summary>Number of frames run since the start (or the last Reset).</summary>
        public static int FrameCount { get; private set; }

        /// <summary>Runs one frame: Start, Update, AfterUpdate, LateUpdate, coroutines, InvokeRepeating,
        /// end-of-frame coroutines, then the destroys asked for during the frame.</summary>
        public static void RunFrame()
        {
            FrameCount++;
            Time.BeginFrame();
            Input.BeginFrame();
            Lifecycle.RunStarts();
            Lifecycle.RunMessage(false);
            RaiseSafely(AfterUpdate);
            Lifecycle.RunMessage(true);
            Coroutines.Tick(false);
            Invokes.Tick();
            Coroutines.Tick(true);
            Lifecycle.ProcessPendingDestroys();
        }

        /// <summary>Runs frames, paced to Application.targetFrameRate (about 100 fps when not set), until the
        /// condition holds (true), Application.Quit() was called or the time limit passed (false).</summary>
        public static bool Run(Func<bool> until = null, float timeoutSeconds = float.PositiveInfinity)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                if (until != null && until()) return true;
                if (Application.QuitRequested) return false;
                if (clock.Elapsed.TotalSeconds >= timeoutSeconds) return false;
                double frameStart = clock.Elapsed.TotalSeconds;
                RunFrame();
                int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 100;
                double wait = frameStart + 1.0 / fps - clock.Elapsed.TotalSeconds;
                double left = timeoutSeconds - clock.Elapsed.TotalSeconds;
                if (wait > left) wait = left;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
        }

        /// <summary>Moves the clock forward by the given seconds, as if they had passed (waits and invokes that
        /// fall due run on the next frame).</summary>
        public static void Skip(float seconds) => Time.Skip(seconds);

        /// <summary>For tests: destroys every object (DontDestroyOnLoad ones too), stops coroutines and timers,
        /// restarts the clock, clears the quit flag and input, rereads PlayerPrefs; keeps the scene builders.</summary>
        public static void Reset()
        {
            Lifecycle.ProcessPendingDestroys();
            Lifecycle.DestroyAll(true);
            Lifecycle.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Input.Reset();
            Application.ResetState();
            PlayerPrefs.Invalidate();
            Time.Reset();
            FrameCount = 0;
            RaiseSafely(Resetting);
        }

        /// <summary>Sends OnApplicationPause(paused) to every live MonoBehaviour (the app going to/from background).</summary>
        public static void SendApplicationPause(bool paused) => Lifecycle.Broadcast("OnApplicationPause", paused);

        private static void RaiseSafely(Action handlers)
        {
            if (handlers == null) return;
            foreach (Action h in handlers.GetInvocationList())
            {
                try
                {
                    h();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
