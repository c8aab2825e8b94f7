// Stand-in for FMOD's core system: picks an output driver from a list the host or a test fills; plays nothing.
using System.Collections.Generic;

namespace FMOD
{
    public class System
    {
        /// <summary>The output devices, as a test or host sets them (the stand-in's hook); empty by default.</summary>
        public readonly List<(string name, global::System.Guid guid, int systemRate, SPEAKERMODE speakerMode, int channels)> Drivers = new();

        int driver = -1;

        public RESULT getNumDrivers(out int numdrivers)
        {
            numdrivers = Drivers.Count;
            return RESULT.OK;
        }

        /// <summary>The name is cut to fit a buffer of namelen characters, its terminator included.</summary>
        public RESULT getDriverInfo(int id, out string name, int namelen, out global::System.Guid guid, out int systemrate, out SPEAKERMODE speakermode, out int speakermodechannels)
        {
            var d = Drivers[id];
            name = d.name.Length < namelen ? d.name : d.name.Substring(0, namelen - 1);
            guid = d.guid;
            systemrate = d.systemRate;
            speakermode = d.speakerMode;
            speakermodechannels = d.channels;
            return RESULT.OK;
        }

        public RESULT setDriver(int driver)
        {
            if (driver < 0 || driver >= Drivers.Count)
                return RESULT.ERR_INVALID_PARAM;
            this.driver = driver;
            return RESULT.OK;
        }

        /// <summary>-1 until setDriver picks one.</summary>
        public RESULT getDriver(out int driver)
        {
            driver = this.driver;
            return RESULT.OK;
        }
    }
}
