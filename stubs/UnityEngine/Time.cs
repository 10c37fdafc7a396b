// Stand-in for Unity's Time (engine not rebuilt): frame clock advanced by EngineHost in fixed 0.02 s steps, scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        const float Step = 0.02f;
        static double scaled;
        static double unscaled;
        static float scale = 1f;

        public static float time => (float)scaled;
        public static float unscaledTime => (float)unscaled;
        /// <summary>
        /// A fixed 0.02 s times timeScale, whatever fixedDeltaTime holds; Unity measures each
        /// frame.
        /// </summary>
        public static float deltaTime => Step * scale;
        public static float unscaledDeltaTime => Step;
        public static float fixedDeltaTime { get; set; } = Step;
        public static float timeSinceLevelLoad => time - EngineHost.levelLoadTime;
        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get => scale;
            set => scale = value < 0f ? 0f : value;
        }

        internal static void Advance()
        {
            scaled += Step * scale;
            unscaled += Step;
        }

        internal static void Clear()
        {
            scaled = 0;
            unscaled = 0;
            scale = 1f;
            fixedDeltaTime = Step;
            frameCount = 0;
        }
    }
}
