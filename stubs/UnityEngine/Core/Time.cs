// Stand-in for Unity's Time (the engine is not here): the host's frame loop advances it by Host.frameTime.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }
}
