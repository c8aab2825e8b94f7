// Stand-in for an FMOD Studio event instance: keeps what it is told (state, volume, parameters, timeline position); no sound.
using System.Collections.Generic;

namespace FMOD.Studio
{
    public class EventInstance
    {
        public readonly string Path;
        PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
        bool paused;
        float volume = 1f;
        int position;
        readonly Dictionary<string, float> parameters = new();

        public EventInstance(string path) { Path = path; }

        public RESULT start() { state = PLAYBACK_STATE.PLAYING; position = 0; return RESULT.OK; }
        public RESULT stop(STOP_MODE mode) { state = PLAYBACK_STATE.STOPPED; return RESULT.OK; }
        public RESULT getPlaybackState(out PLAYBACK_STATE state) { state = this.state; return RESULT.OK; }
        public RESULT setPaused(bool paused) { this.paused = paused; return RESULT.OK; }
        public RESULT getPaused(out bool paused) { paused = this.paused; return RESULT.OK; }
        public RESULT setVolume(float volume) { this.volume = volume; return RESULT.OK; }
        public RESULT getVolume(out float volume) { volume = this.volume; return RESULT.OK; }
        public RESULT setParameterByName(string name, float value) { parameters[name] = value; return RESULT.OK; }

        /// <summary>An unknown name is an error, as no event description defines it.</summary>
        public RESULT getParameterByName(string name, out float value) =>
            parameters.TryGetValue(name, out value) ? RESULT.OK : RESULT.ERR_INVALID_PARAM;

        /// <summary>In milliseconds; the stand-in has no clock, so the position moves only when set.</summary>
        public RESULT setTimelinePosition(int position) { this.position = position; return RESULT.OK; }
        public RESULT getTimelinePosition(out int position) { position = this.position; return RESULT.OK; }

        public RESULT release() => RESULT.OK;
    }
}
