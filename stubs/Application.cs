// Stand-in for Unity's UnityEngine.Application: targetFrameRate is kept (the host's frames are
// fixed at 60 a second anyway).
namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
    }
}
