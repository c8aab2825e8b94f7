// Stand-in for FMOD for Unity's RuntimeManager: hands out the one core and studio system and creates event instances.
namespace FMODUnity
{
    public static class RuntimeManager
    {
        public static FMOD.System CoreSystem { get; } = new FMOD.System();
        public static FMOD.Studio.System StudioSystem { get; } = new FMOD.Studio.System();

        public static FMOD.Studio.EventInstance CreateInstance(string path)
        {
            return new FMOD.Studio.EventInstance(path);
        }
    }
}
