using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ion.Sdk.Ipp
{
    /// <summary>
    /// Binary IPP package, created by <c cref="DataIppLink">DataIppLink</c> for standard communication with devices, requesting
    /// processing of this type of package.
    /// </summary>
    /// <remarks>
    /// Remarks
    /// <list type="bullet">
    /// <item>
    /// <term>Command character</term>
    /// <description>
    /// <c>S</c>
    /// </description>
    /// </item>
    /// <item>
    /// <term>Acknowledgement</term>
    /// <description>
    /// 	<c>Required</c>
    /// </description>
    /// </item>
    /// </list>
    /// </remarks>
    internal class StandardIppPackage : DataIppPackage
    {
        /// <summary>
        /// Command.
        /// </summary>
        public const char COMMAND = 'S';


        /// <summary>
        /// Gets the package's command character.
        /// </summary>
        protected override char Command
        {
            get
            {
                return COMMAND;
            }
        }

        /// <summary>
        /// Gets the data of additional field.
        /// </summary>
        protected override byte[] AdditionalData
        {
            get
            {
                return base.AdditionalData;
            }
        }


        /// <summary>
        /// Initializes an instance of <c>StandardIppPackage</c> class.
        /// </summary>
        /// <param name="fromDevice">Device ID. This field must be 'H'.</param>
        /// <param name="toDevice">Device ID. This field must be in range 'A' to 'Z'.</param>
        /// <param name="srcPort">Number of port from which the package was sent. Must be 0.</param>
        /// <param name="dstPort">Number of port to which the package was send. Must be 0.</param>
        /// <param name="content">Content of package.</param>
        /// <param name="encoding">Encoding of data.</param>
        public StandardIppPackage(char fromDevice, char toDevice, char srcPort, char dstPort, IList<byte> content, Encoding encoding)
            : base(fromDevice, toDevice, srcPort, dstPort, content, encoding)
        {
        }

        /// <summary>
        /// Initializes an instance of <c>StandardIppPackage</c> class.
        /// </summary>
        /// <param name="serializedPackage">Serialized binary data of no fixed length.</param>
        public StandardIppPackage(byte[] serializedPackage)
            : base(serializedPackage)
        {
        }
    }
}
