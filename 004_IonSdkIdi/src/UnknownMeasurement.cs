/*
 * Represents a measurement that always reports itself invalid and unmodifiable, keeping its id and
 * region while refusing any reset.
 */
using System;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    using ID = Int32;
    using Ddr = Ion.Sdk.Ddr;

    internal class UnknownMeasurement : Measurement
    {
        public override bool IsValid { get => false; }
        
        internal override bool IsModifiable { get => false; }

        internal void SetStatus(Ddr.GeneralStatus newStatus) => status = newStatus;
        
        /// <summary>
        /// Passes null as the base's first argument and stores the id directly in BaseId.
        /// </summary>
        internal UnknownMeasurement(ID mid, Region r) : base(null, r) => BaseId = mid;

        /// <summary>
        /// An unknown measurement keeps the values it was read with.
        /// </summary>
        public override void ResetToDefault() => throw new UnmodifiableException();

        /// <summary>
        /// Not an async method, so the exception is thrown at the call itself rather than through
        /// the returned task.
        /// </summary>
        public override Task ResetToDefaultAsync() => throw new UnmodifiableException();
    }
}
