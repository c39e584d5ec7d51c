/*
 * Declares the public and internal contracts and enumerations for instrument communication; there
 * is no logic here, only declarations. A worker can either be awaited through a task or started
 * and observed through its progress and finished events, and it can be cancelled. The internal
 * channel interfaces hand out an IppConnection. The translator contracts turn raw text into an
 * object plus a TranslateErrors code, and turn measurement lines into tests while recording
 * per-measurement errors in a list the caller supplies.
 */
namespace Ion.Sdk.Ici
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Two ways to run are offered: await ExecuteAsync for the result, or call BeginExecute and
    /// receive the outcome through the Finished event instead of a returned task.
    /// </summary>
    public interface IInstrumentChannelWorker<TResult>
    {
        event EventHandler<IWorkerFinishedEventArgs<TResult>> Finished;
        event EventHandler<IWorkerProgressEventArgs> Progress;
        Task<TResult> ExecuteAsync();
        void BeginExecute();
        bool IsInProgress { get; }
        void Cancel();
    }

    public interface IInstrumentInfo
    {
        /// <summary>
        /// The same instrument data is exposed in two shapes: raw properties keyed by integer, and
        /// properties keyed by string.
        /// </summary>
        IEnumerable<KeyValuePair<int, string>> GetAllRawProperties();
        IEnumerable<KeyValuePair<string, string>> GetAllProperties();
    }

    public interface IProgressReporter
    {
        void Use(ProgressIndicator progress);
    }

    public interface ISerialConnectionInfo : IConnectionInfo
    {
        string Port { get; }
        int Speed { get; }
        bool IsBluetoothConnection { get; }
    }

    /// <summary>
    /// The outcome arrives as data rather than a thrown exception, so a handler tells completion,
    /// failure and cancellation apart by reading Exception and WasCanceled alongside Result.
    /// </summary>
    public interface IWorkerFinishedEventArgs<T>
    {
        T Result { get; }
        Exception Exception { get; }
        bool WasCanceled { get; }
    }

    public interface IWorkerProgressEventArgs
    {
        /// <summary>
        /// The interface declares no range for Percentage, so any bounds belong to the implementing
        /// class.
        /// </summary>
        int Percentage { get; }
    }

    public enum ProgressOperationMode
    {
        Working,
        RetrievingData,
        LoadingData,
        TransferingData
    }

    public enum ProtocolType
    {
        Unknown,
        Ipp,
        Padfx,
        Atmpx,
        MI3102,
        MI3309,
        MI3310,
        MI3295,
        MI3108
    }

    public enum TransferMode
    {
        Auto,
        Bin,
        Xml
    }
}

namespace Ion.Sdk.Ici.Communication
{
    using Ion.Sdk.Ipp;

    internal interface IConnectedChannel
    {
        IppConnection GetIppConnection();
    }
}

namespace Ion.Sdk.Ici.Communication.Atmpx
{
    internal static class AtmpxUtility
    {
        public static class Information
        {
            /// <summary>
            /// Each extension keeps its leading dot, so joining the default name and the group
            /// extension as strings gives "ATs.atmp".
            /// </summary>
            public const string ATMPX_FILE_EXTENSION_TEXT = ".atmpx";
            public const string AUTOTEST_GROUP_FILE_EXTENSION = ".atmp";
            public const string AUTOTEST_GROUP_FILE_DEFAULT_NAME = "ATs";
        }
    }
}

namespace Ion.Sdk.Ici.Communication.Ipp
{
    using Ion.Sdk.Ipp;

    internal interface IIppInstrumentChannel
    {
        IppConnection Connection { get; }
    }

    internal enum IppCommandErrorType
    {
        /// <summary>
        /// Without explicit values Standard is 0, so an unset field of this type reads as Standard,
        /// not None.
        /// </summary>
        Standard,
        None
    }

    internal enum IppCommandResultType
    {
        Value,
        ValuesList,
        Done,
        Ser,
        None,
        Custom
    }

    internal enum IppFileType
    {
        /// <summary>
        /// The explicit numbers fix the mapping when an integer is cast to this type, so 1 always
        /// becomes Directory.
        /// </summary>
        File = 0,
        Directory = 1
    }
}

namespace Ion.Sdk.Ici.Communication.Standard
{
    using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
    using Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects;
    using Ion.Sdk.Ici.Data;
    using Ion.Sdk.Ici.Data.Projects;
    using Ion.Sdk.Ici.Data.Tests;
    using System.Collections.Generic;
    using System.Text;

    internal interface ILegacyInstrumentLoader
    {
        bool CanDecompile { get; }
        IciProject LoadLegacyInstruments(List<string> instrument, List<string> data);
        IEnumerable<IciProjectResource> Decompile(IciProject project);
    }

    internal interface IMainProjectTranslator
    {
        /// <summary>
        /// The status comes back as the return value and the parsed object through the out
        /// parameter; skipCrcCheck defaults to false when omitted.
        /// </summary>
        TranslateErrors TranslateRawData(string data, Encoding encoding, out EurotestXeObject euroTestXe, bool skipCrcCheck = false);
        /// <summary>
        /// Tests come back as the return value, while measurement problems are appended to the
        /// errors list the caller passes in; protVer may be null.
        /// </summary>
        List<IciTest> TranslateMeasurementLines(EurotestXeObject euroTestXe, int? protVer, IciInstrument instrument, RegionChildMask regionChMask, List<MeasurementTranslateError> errors);
    }
}

namespace Ion.Sdk.Ici.Communication.Standard.BaseTranslator
{
    public enum ErrorType
    {
        MeasurementNotCompatible
    }

    /// <summary>
    /// NoError is 0, so default(TranslateErrors) equals NoError, and the explicit numbers keep
    /// codes stable when compared or stored as integers.
    /// </summary>
    internal enum TranslateErrors
    {
        NoError = 0,
        SchemaFileDoesntExistsOrReadError = 1,
        ParsingCrcError = 2,
        ParsingUnknownException = 3,
        EmptyLine = 4,
        ParametersCountMismatch = 5,
        MissingOrParsingInstrumentXmlError = 6,
        MissingTranslatedMeasurement = 7,
        ParsingInstrumentError = 8,
        InternalInstrumentMemoryError = 9,
        MissingTranslatedObject = 10,
        UploadError = 11,
        NoElements = 12,
        MissingNamingParameterOrValue = 13,
        NameValueToLong = 14,
        GuIdValueToLong = 15,
        ValueEmpty = 16,
        GuIdAlreadyUsed = 17,
        ObjectNotSupported = 18
    }
}

namespace Ion.Sdk.Ici.Communication.Standard.MI3102.Translator
{
    internal enum TranslatingEntityType
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no named member.
        /// </summary>
        Result = 1,
        Limit = 2,
        MeasParameter = 3,
        StructParameter = 4,
        Status = 5,
        SubResult = 6,
        GeneralStatus = 7,
    }
}

namespace Ion.Sdk.Ici.Communication.Standard.MI3310
{
    internal static class MI3310Utility
    {
        public static class Defaults
        {
            public const string STORED_MEASUREMENT_RESULTS_NAME_TEXT = "results";
        }

        public static class Information
        {
            public const string MI_NUMBER_TEXT = "3310";
        }
    }
}

namespace Ion.Sdk.Ici
{
    internal enum OldInstrumentFamilyId
    {
        /// <summary>
        /// Unknown is 0, so an uninitialised value of this type reads as Unknown.
        /// </summary>
        Unknown = 0,
        EurotestXe = 1,
        DeltaPat = 2,
        StepContactMeter = 3,
        VirtualAtXa = 4,
        EurotestPv = 5
    }
}
