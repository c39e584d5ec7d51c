using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Represents an empty fuse, used when a line is not fuse protected.
    /// </summary>
    public sealed class EmptyFuse : FuseBase
    {
        /// <inheritdoc />
        internal override void ApplyTo(EmptyMeasurement measurement)
        {
        }

        /// <inheritdoc />
        internal override Task ApplyToAsync(EmptyMeasurement measurement)
        {
            return Task.CompletedTask;
        }
    }
}
