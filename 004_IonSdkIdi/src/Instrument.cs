using System;
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Idi
{
    public class Instrument
    {
        public string Guid { get;  internal set; }

        /// <summary>
        /// The hardware version number of the instrument.
        /// </summary>
        public string HardwareVersion { get;  internal set; }

        /// <summary>
        /// The Elsalix instrument name that is programmed in the instrument. Such as MI 3207, MI 3278a, MI 3281, ...
        /// </summary>
        [Map(Source = "MiName")]
        public string ElsalixInstrumentName { get; internal set; }

        /// <summary>
        /// The software version number of the instrument.
        /// </summary>
        public string SoftwareVersion { get;  internal set; }

        /// <summary>
        /// User's data that can be stored into the instrument. This field can be used to store some of user's data to provide
        /// more information about this instrument.
        /// </summary>
        public string UserData { get;  internal set; }

        /// <summary>
        /// The serial number of the instrument.
        /// </summary>
        public string SerialNumber { get;  internal set; }

        /// <summary>
        /// The timestamp of the instrument calibration that was made for this instrument.
        /// </summary>
        public DateTime CalibrationDate { get;  internal set; }

        /// <summary>
        /// The profile code that is used by the instrument (selected from the list of available profile codes using the profiles' configurator).
        /// </summary>
        public string ProfileCode { get; set; }

        public string Name { get;  internal set; }
    }
}
