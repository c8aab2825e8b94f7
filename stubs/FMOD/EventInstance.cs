// Stand-in for an FMOD Studio event instance: keeps the parameters it is given; plays nothing.
using System.Collections.Generic;

namespace FMOD.Studio
{
    public class EventInstance
    {
        public readonly string Path;
        readonly Dictionary<string, float> parameters = new();

        public EventInstance(string path) { Path = path; }

        public RESULT start() => RESULT.OK;
        public RESULT stop(STOP_MODE mode) => RESULT.OK;
        public RESULT setPaused(bool paused) => RESULT.OK;
        public RESULT setVolume(float volume) => RESULT.OK;
        public RESULT setParameterByName(string name, float value) { parameters[name] = value; return RESULT.OK; }

        /// <summary>An unknown name is an error, as no event description defines it.</summary>
        public RESULT getParameterByName(string name, out float value) =>
            parameters.TryGetValue(name, out value) ? RESULT.OK : RESULT.ERR_INVALID_PARAM;

        public RESULT release() => RESULT.OK;
    }
}
