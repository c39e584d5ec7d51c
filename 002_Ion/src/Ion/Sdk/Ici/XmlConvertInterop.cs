/*
 * Wraps native interop calls that convert data between a binary form and XML and that report which
 * format versions can be converted. Each public conversion method turns a nonzero status code from
 * the native call into an Error log entry and an XmlConvertException, while the query methods log
 * their answer at Debug level. The Command and CommandResult types hold a command's name and
 * parameters, and a command's outcome.
 */
using System;
using Ion.Sdk.Ici.Interop.Api;
using Ion.Tools.Interop;
using JetBrains.Annotations;
using Serilog;

internal static class XmlConvertInterop
{
    private static readonly ILogger Log = new Ion.Sdk.Logging.Logger().ForContext(typeof(XmlConvertInterop));

    /// <summary>
    /// Runs once, before the first use of any member of the class, so the shared interop setup
    /// always happens before any call into the Api.
    /// </summary>
    static XmlConvertInterop ()
    {
        Ion.Sdk.Shared.Interop.Setup ();
    }

    /// <summary>
    /// Each private wrapper passes its arguments unchanged to the matching Api function; the public
    /// methods treat a returned 0 as success.
    /// </summary>
    private static int BinToXml (string? inBin, string outXmlFormatVersion, byte outBinFormatVersion, IntCallback callback)
        => Ion.Sdk.Shared.Interop.Api.XmlConvert_BinToXml (inBin, outXmlFormatVersion, outBinFormatVersion, callback);

    private static int XmlToBin (string? inXml, string? inXmlFragment, string? inBinContext, string outBinFormatVersion, byte flags, bool generateFragmentInfo, IntCallback callback)
        => Ion.Sdk.Shared.Interop.Api.XmlConvert_XmlToBin (inXml, inXmlFragment, inBinContext, outBinFormatVersion, flags, generateFragmentInfo, callback);

    private static bool CanConvertToBin (byte binFormatVersion)
        => Ion.Sdk.Shared.Interop.Api.XmlConvert_CanConvertToBin (binFormatVersion);

    private static bool CanConvertToXml (byte xmlFormatVersion)
        => Ion.Sdk.Shared.Interop.Api.XmlConvert_CanConvertToXml (xmlFormatVersion);

    private static byte GetLatestSupportedBinFormatVersion (bool fragmentVersion)
        => Ion.Sdk.Shared.Interop.Api.XmlConvert_GetLatestSupportedBinFormatVersion (fragmentVersion);

    /// <summary>
    /// Calls BinToXml, and when no callback is given it passes a no-op lambda so the native call
    /// always gets a non-null delegate.
    /// </summary>
    public static void ConvertToBin (string? inBin, string outXmlFormatVersion, byte outBinFormatVersion, IntCallback? xmlConvert_getVersion = null)
    {
        int result = BinToXml (inBin, outXmlFormatVersion, outBinFormatVersion, xmlConvert_getVersion ?? (_ => { }));
        if (result != 0)
        {
            // The member-scoped logger is built only on the failure path, just before the status
            // code is wrapped in the thrown XmlConvertException.
            ILogger log = Ion.Sdk.Logging.LoggerExtensions.ForContextMember (Log, typeof (XmlConvertInterop), nameof (ConvertToBin));
            log.Error ("Available XML conversion for BIN format version \"{version}\" (requested) resulted in error: {error}", result, outBinFormatVersion);
            throw new XmlConvertException (result);
        }
    }

    /// <summary>
    /// Calls XmlToBin with the same no-op callback default; any nonzero result is logged and then
    /// thrown as an XmlConvertException that carries that code.
    /// </summary>
    public static void ConvertToXml (string? inXml, string? inXmlFragment, string? inBinContext, string outBinFormatVersion, byte flags, bool generateFragmentInfo, IntCallback? xmlConvert_getVersion = null)
    {
        int result = XmlToBin (inXml, inXmlFragment, inBinContext, outBinFormatVersion, flags, generateFragmentInfo, xmlConvert_getVersion ?? (_ => { }));
        if (result != 0)
        {
            ILogger log = Ion.Sdk.Logging.LoggerExtensions.ForContextMember (Log, typeof (XmlConvertInterop), nameof (ConvertToXml));
            log.Error ("Available XML conversion for XML format version \"{version}\" (requested) resulted in error: {error}", result, outBinFormatVersion, flags);
            throw new XmlConvertException (result);
        }
    }

    /// <summary>
    /// Returns the Api's answer unchanged and logs it at Debug level, so callers can check a
    /// version before they try a conversion.
    /// </summary>
    public static bool IsConvertibleToBin (byte binFormatVersion)
    {
        bool b = CanConvertToBin (binFormatVersion);
        Log.Debug ("Available XML conversion for BIN format version \"{version}\" (uint8): {available}", "BIN", binFormatVersion, b);
        return b;
    }

    public static bool IsConvertibleToXml (byte xmlFormatVersion)
    {
        bool b = CanConvertToXml (xmlFormatVersion);
        Log.Debug ("Available XML conversion for XML format version \"{version}\" (uint8): {available}", "XML", xmlFormatVersion, b);
        return b;
    }

    /// <summary>
    /// Passes false for fragmentVersion, so the version returned is the latest one for non-fragment
    /// data.
    /// </summary>
    public static byte GetLatestBinFormatVersion ()
    {
        byte retVal = GetLatestSupportedBinFormatVersion (false);
        return retVal;
    }
}

namespace Ion.Sdk.Ici
{
    namespace Communication
    {
        using JetBrains.Annotations;

        /// <summary>
        /// Serialize joins the name and the parameters with one space, or returns only the name
        /// when parameters is null or empty; for example, "get" with "a 1" gives "get a 1", and
        /// "get" with "" gives "get".
        /// </summary>
        internal class Command
        {
            private string name;
            private string parameters;

            [Pure]
            public virtual string Serialize ()
            {
                return String.IsNullOrEmpty (parameters) ? name : name + " " + parameters;
            }

            public Command (string name, string parameters)
            {
                this.name = name;
                this.parameters = parameters;
            }
        }

        /// <summary>
        /// Its values are set only by a constructor and exposed through getters alone, so a result
        /// never changes after it is built.
        /// </summary>
        internal class CommandResult <T>
        {
            private bool      wasCanceled;
            private T?        value;
            private int?      errorLevel;

            /// <summary>
            /// Indicates the execution of the command was cancelled or flagged as canceled.
            /// </summary>
            public bool WasCanceled
            {
                [PublicAPI] get { return wasCanceled; }
            }

            [CanBeNull]
            public T Value
            {
                [PublicAPI] get { return value; }
            }

            /// <summary>
            /// When not null this indicates an error has occured.
            /// </summary>
            [CanBeNull]
            public int? ErrorLevel
            {
                [PublicAPI] get { return errorLevel; }
            }

            /// <summary>
            /// Passes null for errorLevel, which by the ErrorLevel rule means that no error
            /// occurred.
            /// </summary>
            public CommandResult ( bool wasCanceled,
                                   [CanBeNull] T? value) : this (wasCanceled, value, null)
            {
            }

            public CommandResult ( bool wasCanceled,
                                   [CanBeNull] T? value,
                                   [CanBeNull] int? errorLevel)
            {
                this.wasCanceled = wasCanceled;
                this.value       = value;
                this.errorLevel  = errorLevel;
            }
        }
    }
}
