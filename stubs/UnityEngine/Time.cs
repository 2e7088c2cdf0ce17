// Stand-in for UnityEngine (Time, Application, Debug): clock advanced by EngineHost.Step, console logging.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static double T, U;
        public static float time => (float)T;
        public static float deltaTime { get; internal set; } = EngineHost.FrameTime;
        public static float unscaledTime => (float)U;
        public static float unscaledDeltaTime { get; internal set; } = EngineHost.FrameTime;
        public static float realtimeSinceStartup => (float)U;
        public static float fixedDeltaTime => EngineHost.FrameTime;
        public static int frameCount => EngineHost.frame;
        public static float timeScale { get; set; } = 1f;
    }

    public static class Application
    {
        /// <summary>
        /// isPlaying is fixed to true in this stub, while Unity returns false in the editor outside
        /// play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
        public static void LogException(Exception e) => LogError($"{e.GetType().Name}: {e.Message} {e.StackTrace?.Split('\n')[0].Trim()}");
    }
}
