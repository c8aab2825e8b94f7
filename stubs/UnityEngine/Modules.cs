// Stand-ins for the small Unity modules the game touches: video (nothing plays; loopPointReached is raised by whoever
// plays it) and the garbage-collector settings (kept and reported back).
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
#pragma warning disable CS0067 // raised by whoever plays the video
        public event EventHandler loopPointReached;
#pragma warning restore CS0067
    }
}

namespace UnityEngine.Scripting
{
    public static class GarbageCollector
    {
        public enum Mode { Disabled, Enabled, Manual }

        public static Mode GCMode { get; set; } = Mode.Enabled;
        public static ulong incrementalTimeSliceNanoseconds { get; set; }
        public static bool isIncremental => true;
        public static bool CollectIncremental(ulong nanoseconds = 0) => false;
    }
}

namespace UnityEngine.Serialization
{
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : System.Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
