using System;

namespace Ion.Sdk.Ipp
{
    /// <summary>
    /// Interface to manage the port.
    /// </summary>
    internal interface IIppLink: IDisposable
    {
		/// <summary>
		/// Starts data exchange. Opens device.
		/// </summary>
        void Open();

		/// <summary>
		/// Stops data exchange. Closes device.
		/// </summary>
        void Close();

		/// <summary>
		/// Performs data transmit.
		/// </summary>
        void Write(byte[] buffer, Int32 offset, Int32 count);

		/// <summary>
		/// Performs data receive.
		/// </summary>
		Int32 Read(Byte[] buffer, Int32 offset, Int32 count);

        /// <summary>
        /// Gets the number of bytes in the port's receive buffer.
        /// </summary>
        Int32 BytesToRead { get; }
        
        /// <summary>
        /// Gets the recommended receive buffer size.
        /// </summary>
		Int32 GetRecommendedReadBufferSize(Int32 suggestedSize);

        /// <summary>
        /// Gets the recommended transmit buffer size.
        /// </summary>
        Int32 GetRecommendedWriteBufferSize(Int32 suggestedSize);

        /// <summary>
        /// Raises when data received.
        /// </summary>
        /// <remarks>
        /// Call Read method to retrieve received data. The <c>sender</c> must be <c>null</c>.
        /// </remarks>
        event EventHandler DataReceived;
    }
}
