// Stand-in for UnityEngine (Unity engine): Time, the clock the engine loop (Engine.RunFrame)
// advances. Game time is kept in double precision inside.
namespace UnityEngine
{
    public static class Time
    {
        internal static double gameTime;
        internal static double realTime;
        internal static float frameDelta;
        internal static bool inFixedStep;
        static float scale = 1f;

        /// <summary>Seconds the last frame took, capped by maximumDeltaTime and scaled by timeScale
        /// (fixedDeltaTime while FixedUpdate runs, like Unity).</summary>
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get { return (float)realTime; } }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        internal static void Reset()
        {
            gameTime = 0; realTime = 0; frameDelta = 0f; inFixedStep = false;
            scale = 1f; unscaledDeltaTime = 0f; frameCount = 0;
            fixedDeltaTime = 0.02f; maximumDeltaTime = 0.3333333f;
        }
    }
}
