namespace Ion.Sdk.Framework
{
    /// <summary>
    /// Resource names, record prefixes, delimiters and formats of the legacy (MWH) instrument data that
    /// BaseMainProjectTranslator reads and writes. The resource names are those the download workers write
    /// (Mi3102Utility.Defaults, MI3108Utility.Defaults); the record prefixes, separators and formats are those
    /// the MI3295 translator spells out for the same records.
    /// </summary>
    internal static class Constants
    {
        public const string ProjectStructureInfo = "instrumentData";
        public const string DDO_MeasurementLines = "results";
        public const string DDO_AutoTestHeaders = "names";
        public const string DDO_MeasurementLinesAll = "names";
        public const string DDO_PvModuleList = "pvmodules";

        // Blocks (one stored result or name with its lines) are separated by CR LF, lines inside a block by CR.
        public const string MwhRowDelimiter = "\r\n";
        public const string DDO_LineSeparator = "\r";
        // A line's CRC follows ";!" as four upper-case hex digits.
        public const string MwhControlSeparator = ";!";
        public const string DDO_ControlSeparator = ";!";
        public const string InvariantCulture = "X4";

        public const string IDM_AutoTestResult = "A";
        public const string IDM_AutoTestHeader = "P";
        public const string IDM_AutoTestLevels = "P2";
        public const string IDM_SimpleObject = "S";
        public const string IDM_OpenSimpleObject = "S2";
        public const string IDM_MeasurementRow = "F";

        public const string DateFullFormat = "dd-MM-yyyy";
        public const string TimeFullFormat = "HH-mm-ss";
        // A field that starts with this marker is the CRC, not a measurement guid.
        public const string PAR_MeasurementGuId = "!";
        public const string PAR_MeasurementGuIdFormat = "{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}{6}{7}{8}";

        // Not known from the code: a PV-module line gets no header and an empty third field.
        public const string WM_LineHeader = "";
        public const string WM_DefaultValue = "";

        // Profile codes of the instruments that get their own region; the profile tables are hidden
        // (InstrumentDecoderHelper), so these match no instrument.
        public const string MIC_CS1_MIC_DT1201 = "MIC_CS1_MIC_DT1201";
        public const string MIC_CI1 = "MIC_CI1";
    }
}
