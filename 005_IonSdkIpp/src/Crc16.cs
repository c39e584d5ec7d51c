using System.Collections.Generic;

namespace Ion.Sdk.Ipp
{
    /// <summary>
    /// CRC16 generator class.
    /// </summary>
    internal class Crc16
    {
        #region Constructors

        public Crc16()
        {
            Initialize();
        }

        #endregion

        // The CRC polynomial is what makes this CRC unique, many CRC16
        // implementations only differ in this polynomial.
        private const ushort CRC_POLYNOMINAL = 0x8408;
        // The CRC lookup table.
        private ushort[] crc16Table;

        #region Methods

        /// <summary>
        /// Generates the CRC16 lookup table.
        /// </summary>
        private void GenerateCrc16Table()
        {
            crc16Table = new ushort[256];

            for (ushort i = 0; i < 256; i++)
            {
                ushort crc = i;

                for (ushort j = 8; j > 0; j--)
                {
                    // Reverted calculation
                    if ((crc & 1) == 1)
                        crc = (ushort)((crc >> 1) ^ CRC_POLYNOMINAL);
                    else
                        crc >>= 1;
                }

                crc16Table[i] = crc;
            }
        }

        /// <summary>
        /// Calculates a new CRC value from the given byte and the old CRC.
        /// </summary>
        /// <param name="oldCrc"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private ushort GetCrc16(ushort oldCrc, byte data)
        {
            ushort crc = (ushort)(((oldCrc >> 8) & 0xFFFFFF) ^ crc16Table[(oldCrc ^ data) & 0xff]);
            return crc;
        }

        /// <summary>
        /// Calculates the CRC16 for the given buffer.
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public ushort CalculateCrc16(IList<byte> buffer)
        {
            ushort crc = 0xffff;

            for (int length = 0; length < buffer.Count; length++)
                crc = GetCrc16(crc, buffer[length]);

            crc = (ushort)(crc ^ 0xffff);

            return crc;
        }

        /// <summary>
        /// Initializes the CRC16 lookup table.
        /// </summary>
        private void Initialize()
        {
            GenerateCrc16Table();
        }

        #endregion
    }
}
