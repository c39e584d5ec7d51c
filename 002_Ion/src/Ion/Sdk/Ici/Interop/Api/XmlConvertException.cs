/*
 * Turns a numeric error code from a native conversion call into an exception, with its message
 * looked up in a fixed code table.
 */
using System;
using System.Collections.Generic;

namespace Ion.Sdk.Ici.Interop.Api
{
    public class XmlConvertException : Exception
    {
        /// <summary>
        /// Dictionary of defined native error codes and messages
        /// </summary>
        private static readonly Dictionary<int, String> errorCodeMessageMap = new Dictionary<int, String>()
        {
            { 1, "Cannot convert numeric value to string" },
            { 2, "Failed to invoke native API" },
            { 3, "Failed to allocated memory for numeric value property." },
            { 4, "The numeric value exceeds valid integer range." },
            { 5, "Cannot convert provided string into numeric value." }
        };

        /// <summary>
        /// Codes 1 to 5 use their mapped text; any other code, such as 9, gives the message
        /// "General error 9".
        /// </summary>
        public XmlConvertException(Int32 error) : base(errorCodeMessageMap.ContainsKey(error) ? errorCodeMessageMap[error] : String.Format("General error {0}", error))
        {
        }
    }
}
