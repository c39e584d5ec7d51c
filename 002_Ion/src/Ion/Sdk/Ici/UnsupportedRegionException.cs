using System;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// The exception that is thrown when an operation fails because
    /// a region is not supported.
    /// </summary>
    internal class UnsupportedRegionException : Exception
    {
        public UInt32 MasterRegionId { get; }
        public UInt32 ChildRegionId { get; }

        internal UnsupportedRegionException(UInt32 masterRegionId, UInt32 childRegionId)
            : base("Firmware location unrecognized by software.")
        {
            MasterRegionId = masterRegionId;
            ChildRegionId = childRegionId;
        }
    }
}
