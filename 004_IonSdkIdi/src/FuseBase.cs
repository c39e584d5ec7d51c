using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Base class for fuses
    /// </summary>
    public abstract class FuseBase
    {
        /// <summary>
        /// Parameter ids shared by every fuse subclass when applying settings.
        /// </summary>
        internal static class ParameterId
        {
            public const int FuseType = 108;
            public const int FuseRatedCurrent = 28;
            public const int FuseDisconnectionTime = 29;
            public const int FuseLimit = 13;
        }

        /// <summary>
        /// Fuse rated current
        /// </summary>
        public string RatedCurrent { get; protected internal set; }

        /// <summary>
        /// Fuse disconnection time
        /// </summary>
        public string DisconnectionTime { get; protected internal set; }

        /// <summary>
        /// Fuse limit value
        /// </summary>
        public string LimitValue { get; protected internal set; }

        /// <summary>
        /// Subclasses write this fuse's settings into an empty measurement, before the test runs.
        /// </summary>
        internal abstract void ApplyTo(EmptyMeasurement measurement);
        /// <summary>
        /// Keep this in step with ApplyTo so both paths write the same parameters.
        /// </summary>
        internal abstract Task ApplyToAsync(EmptyMeasurement measurement);
    }
}
