// Stand-in for Unity's UnityEngine.Time: deltaTime and time of the host's fixed 1/60 s frames.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD;

        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float time { get { return (float)timeD; } }
    }
}
