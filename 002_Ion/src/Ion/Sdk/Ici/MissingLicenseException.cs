using System;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// The exception that is thrown when an operation fails because
    /// not all licenses are present on an instrument.
    /// </summary>
    internal class MissingLicenseException : Exception
    {
        internal MissingLicenseException() : base("Firmware license missing while attempting to download software.") { }
    }
}
