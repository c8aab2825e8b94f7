// Stand-in for FMOD's small types: result codes, speaker modes, studio enums, the studio system and its buses.
namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_PARAM }

    public enum SPEAKERMODE { DEFAULT, MONO, STEREO }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOW_FADEOUT, IMMEDIATE }

    /// <summary>The studio system: takes its global parameters and keeps its buses' volumes.</summary>
    public class System
    {
        readonly global::System.Collections.Generic.Dictionary<string, Bus> buses = new();

        public RESULT setParameterByName(string name, float value) => RESULT.OK;

        public RESULT getBus(string path, out Bus bus)
        {
            if (!buses.TryGetValue(path, out bus))
                buses[path] = bus = new Bus();
            return RESULT.OK;
        }
    }

    /// <summary>A mixer bus: keeps its volume.</summary>
    public class Bus
    {
        float volume = 1f;

        public RESULT setVolume(float volume)
        {
            this.volume = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            volume = this.volume;
            return RESULT.OK;
        }
    }
}
