using System.Collections.Generic;

namespace Ion.Sdk.Ipp
{
    /// <summary>
    /// Generic IPP package - abstraction of packages used in IPP protocol.
    /// </summary>
    internal interface IIppPackage
    {
        /// <summary>
        /// Indicates that receipt confirmation is required.
        /// </summary>
        bool DemandAcknowledge { get; }

        /// <summary>
        /// Gets serialized data for network transmit..
        /// </summary>
        byte[] Serialize();

        IList<byte> GetContent();
    }
}
