// Stand-in for the Unity engine (not the engine itself): game time advanced by the host, and the log.
namespace UnityEngine
{
    public static class Time
    {
        internal static double preciseTime;

        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static float smoothDeltaTime { get; private set; }

        public static int frameCount { get; private set; }

        // One frame of dt seconds (EngineHost.Step).
        internal static void Advance(float dt)
        {
            deltaTime = dt;
            preciseTime += dt;
            time = (float)preciseTime;
            smoothDeltaTime = frameCount == 0 ? dt : smoothDeltaTime + (dt - smoothDeltaTime) * 0.2f;
            frameCount++;
        }

        internal static void Reset()
        {
            preciseTime = 0;
            time = 0f;
            deltaTime = 0f;
            smoothDeltaTime = 0f;
            frameCount = 0;
        }
    }

    // One line each on Console.Out (unless EngineHost.echo is off), and into EngineHost.log.
    public static class Debug
    {
        public static void Log(object message)
        {
            EngineHost.Write(Text(message));
        }

        public static void LogWarning(object message)
        {
            EngineHost.Write("Warning: " + Text(message));
        }

        public static void LogError(object message)
        {
            EngineHost.Write("Error: " + Text(message));
        }

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }
}
