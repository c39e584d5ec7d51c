using System;
using System.IO;
using System.Xml.Linq;

namespace Ion.Sdk.Ipp
{
    /// <summary>
    /// Access to library settings.
    /// </summary>
    public class Settings
    {
        #region Public Members

        /// <summary>
        /// Instance access to the settings parameters.
        /// </summary>
        public static Settings Instance
        {
            get { return settings; }
        }

        /// <summary>
        /// Trace settings.
        /// </summary>
        public TraceSettings Trace { get; } = new TraceSettings();

        #endregion

        #region Private Members

        private static readonly Settings settings;

        private Settings()
        {
        }

        #endregion

        #region Initialization

        static Settings()
        {
            settings = new Settings();

            if (File.Exists(Constants.SETTINGS_FILENAME))
            {
                try
                {
                    using (FileStream stream = File.OpenRead(Constants.SETTINGS_FILENAME))
                    {
                        XElement settignsElement = XDocument.Load(stream).Element(Constants.SETTINGS_ELEMENT);
                        if (settignsElement != null)
                        {
                            ParseSettings(settignsElement);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// In the XML settings file the boolean values are written in lower case.
        /// But for C# parseble.
        /// </summary>
        private static string ToCSBoolString(string xmlBoolString)
        {
            return xmlBoolString.Substring(0, 1).ToUpperInvariant() + xmlBoolString.Substring(1).ToLowerInvariant();
        }

        private static void ParseDebugLevel(XElement element, DebugLevelSettings debugLevel)
        {
            // ShowNormal attribute
            try
            {
                debugLevel.ShowNormal = bool.Parse(ToCSBoolString(element.Attribute(Constants.SHOW_NORMAL_ATTRIBUTE).Value));
            }
            catch
            {
            }

            // ShowWarnings attribute
            try
            {
                debugLevel.ShowWarnings = bool.Parse(ToCSBoolString(element.Attribute(Constants.SHOW_WARNINGS_ATTRIBUTE).Value));
            }
            catch
            {
            }

            // ShowErrors attribute
            try
            {
                debugLevel.ShowErrors = bool.Parse(ToCSBoolString(element.Attribute(Constants.SHOW_ERRORS_ATTRIBUTE).Value));
            }
            catch
            {
            }
        }

        private static void ParseCommunication(XElement element)
        {
            // Enabled attribute
            try
            {
                settings.Trace.Communication.Enabled = bool.Parse(ToCSBoolString(element.Attribute(Constants.ENABLED_ATTRIBUTE).Value));
            }
            catch
            {
            }

            // IncomingPackets attribute
            try
            {
                settings.Trace.Communication.IncomingPackets = bool.Parse(ToCSBoolString(element.Attribute(Constants.INCOMING_PACKETS_ATTRIBUTE).Value));
            }
            catch
            {
            }

            // OutgoingPackets attribute
            try
            {
                settings.Trace.Communication.OutgoingPackets = bool.Parse(ToCSBoolString(element.Attribute(Constants.OUTGOING_PACKETS_ATTRIBUTE).Value));
            }
            catch
            {
            }

            // IncomingRawData attribute
            try
            {
                settings.Trace.Communication.IncomingRawData = bool.Parse(ToCSBoolString(element.Attribute(Constants.INCOMING_RAW_DATA_ATTRIBUTE).Value));
            }
            catch
            {
            }

            // FileName element
            XElement fileNameElement = element.Element(Constants.FILENAME_ELEMENT);
            if (fileNameElement != null)
            {
                settings.Trace.Communication.FileName = fileNameElement.Value;
            }

            // DebugLevel element
            XElement debugLevelElement = element.Element(Constants.DEBUG_LEVEL_ELEMENT);
            if (debugLevelElement != null)
            {
                ParseDebugLevel(debugLevelElement, settings.Trace.Communication.DebugLevel);
            }
        }

        private static void ParseWorkflow(XElement element)
        {
            // Enabled attribute
            try
            {
                settings.Trace.Workflow.Enabled = bool.Parse(ToCSBoolString(element.Attribute(Constants.ENABLED_ATTRIBUTE).Value));
            }
            catch
            {
            }

            // FileName element
            XElement fileNameElement = element.Element(Constants.FILENAME_ELEMENT);
            if (fileNameElement != null)
            {
                settings.Trace.Workflow.FileName = fileNameElement.Value;
            }

            // DebugLevel element
            XElement debugLevelElement = element.Element(Constants.DEBUG_LEVEL_ELEMENT);
            if (debugLevelElement != null)
            {
                ParseDebugLevel(debugLevelElement, settings.Trace.Workflow.DebugLevel);
            }
        }

        private static void ParseTrace(XElement element)
        {
            // Direct attribute
            try
            {
                settings.Trace.Direct = bool.Parse(ToCSBoolString(element.Attribute(Constants.DIRECT_ATTRIBUTE).Value));
            }
            catch
            {
            }

            // Communication element
            XElement communicationElement = element.Element(Constants.COMMUNICATION_ELEMENT);
            if (communicationElement != null)
            {
                ParseCommunication(communicationElement);
            }

            // Workflow element
            XElement workflowElement = element.Element(Constants.WORKFLOW_ELEMENT);
            if (workflowElement != null)
            {
                ParseWorkflow(workflowElement);
            }
        }

        private static void ParseSettings(XElement element)
        {
            // Trace element
            XElement traceElement = element.Element(Constants.TRACE_ELEMENT);
            if (traceElement != null)
            {
                ParseTrace(traceElement);
            }
        }

        #endregion

        #region Public Classes

        /// <summary>
        /// Debug levels of trace.
        /// </summary>
        public class DebugLevelSettings
        {
            /// <summary>
            /// Normal messages will be shown.
            /// </summary>
            public bool ShowNormal { get; set; }

            /// <summary>
            /// Warning messages will be shown.
            /// </summary>
            public bool ShowWarnings { get; set; }

            /// <summary>
            /// Error messages will be shown.
            /// </summary>
            public bool ShowErrors { get; set; }
        }

        /// <summary>
        /// Settings of traces.
        /// </summary>
        public abstract class TraceSettingsBase
        {
            /// <summary>
            /// Trace activation.
            /// </summary>
            public bool Enabled { get; set; }

            /// <summary>
            /// File name of trace.
            /// If setted to <c>null</c> or empty string then all traces will be shown within debug devices.
            /// </summary>
            public string FileName
            {
                get { return fileName; }
                set
                {
                    fileName = value;
                    try
                    {
                        string directory = Path.GetDirectoryName(fileName);
                        if (!(string.IsNullOrEmpty(directory)) &&
                          (!(Directory.Exists(directory))))
                        {
                            Directory.CreateDirectory(directory);
                        }
                        if (File.Exists(fileName))
                        {
                            File.Delete(fileName);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            private string fileName;

            /// <summary>
            /// Debug levels.
            /// </summary>
            public DebugLevelSettings DebugLevel { get; }


            /// <summary>
            /// Initializes a settings instance for trace.
            /// </summary>
            protected TraceSettingsBase()
            {
                this.DebugLevel = new DebugLevelSettings();
            }
        }


        /// <summary>
        /// Settings of communication trace.
        /// </summary>
        public class TraceCommunicationSettings : TraceSettingsBase
        {
            /// <summary>
            /// Default value of the <c cref="TraceSettingsBase.FileName">FileName</c> property.
            /// </summary>
            private const string DEFAULT_FILENAME = Settings.Constants.DEFAULT_COMMUNICATION_TRACE_FILENAME;


            /// <summary>
            /// Indicates that incoming packets will be logged.
            /// </summary>
            public bool IncomingPackets { get; set; }

            /// <summary>
            /// Indicates that outgoing packets will be logged.
            /// </summary>
            public bool OutgoingPackets { get; set; }

            /// <summary>
            /// Indicates that incoming raw data bytes will be logged.
            /// </summary>
            public bool IncomingRawData { get; set; }


            /// <summary>
            /// Initializes a settings instance for communication trace.
            /// </summary>
            public TraceCommunicationSettings()
                : base()
            {
                this.FileName = DEFAULT_FILENAME;
            }
        }


        /// <summary>
        /// Settings of workflow trace.
        /// </summary>
        public class TraceWorkflowSettings : TraceSettingsBase
        {
            /// <summary>
            /// Default value of the <c cref="TraceSettingsBase.FileName">FileName</c> property.
            /// </summary>
            private const string DEFAULT_FILENAME = Settings.Constants.DEFAULT_WORKFLOW_TRACE_FILENAME;


            /// <summary>
            /// Initializes a settings instance for workflow trace.
            /// </summary>
            public TraceWorkflowSettings()
                : base()
            {
                this.FileName = DEFAULT_FILENAME;
            }
        }


        /// <summary>
        /// Trace settings.
        /// </summary>
        public class TraceSettings
        {
            /// <summary>
            /// Indicates that the traces will processed directly within the transmit/receive thread (otherwise they will be collcted and processed within a dedicated thread). 
            /// </summary>
            /// <remarks>
            /// Direct mode is slow and should not be used in production. It may be used sometimes to debug applications.
            /// </remarks>
            public bool Direct { get; set; }

            /// <summary>
            /// Settings of communication trace.
            /// </summary>
            public TraceCommunicationSettings Communication { get; }

            /// <summary>
            /// Settings of workflow trace.
            /// </summary>
            public TraceWorkflowSettings Workflow { get; }


            /// <summary>
            /// Initializes the settings.
            /// </summary>
            public TraceSettings()
            {
                this.Communication = new TraceCommunicationSettings();
                this.Workflow = new TraceWorkflowSettings();
            }
        }

        #endregion


        #region Constants

        /// <summary>
        /// Constants that are needed to read the settings.
        /// </summary>
        internal static class Constants
        {
            /// <summary>
            /// Default value of the <c cref="Settings.TraceCommunicationSettings.FileName">Settings.TraceCommunicationSettings.FileName</c> property.
            /// </summary>
            public const string DEFAULT_COMMUNICATION_TRACE_FILENAME = "communication.txt";

            /// <summary>
            /// Default value of the <c cref="Settings.TraceWorkflowSettings.FileName">Settings.TraceWorkflowSettings.FileName</c> property.
            /// </summary>
            public const string DEFAULT_WORKFLOW_TRACE_FILENAME = "workflow.txt";


            /// <summary>
            ///  Name of settings XML element.
            /// </summary>
            public const string SETTINGS_ELEMENT = "Settings";

            /// <summary>
            ///  Name of trace XML element.
            /// </summary>
            public const string TRACE_ELEMENT = "Trace";

            /// <summary>
            ///  Name of communication XML element.
            /// </summary>
            public const string COMMUNICATION_ELEMENT = "Communication";

            /// <summary>
            /// Name of workflow XML element.
            /// </summary>
            public const string WORKFLOW_ELEMENT = "Workflow";

            /// <summary>
            /// Name of filename XML element.
            /// </summary>
            public const string FILENAME_ELEMENT = "FileName";

            /// <summary>
            /// Name of debug level XML element.
            /// </summary>
            public const string DEBUG_LEVEL_ELEMENT = "DebugLevel";

            /// <summary>
            /// Name of direct XML attribute.
            /// </summary>
            public const string DIRECT_ATTRIBUTE = "Direct";

            /// <summary>
            /// Name of enabled XML attribute.
            /// </summary>
            public const string ENABLED_ATTRIBUTE = "Enabled";

            /// <summary>
            ///  Name of incoming packets XML attribute.
            /// </summary>
            public const string INCOMING_PACKETS_ATTRIBUTE = "IncomingPackets";

            /// <summary>
            /// Name of outgoing packets XML attribute.
            /// </summary>
            public const string OUTGOING_PACKETS_ATTRIBUTE = "OutgoingPackets";

            /// <summary>
            /// Name of incoming raw data XML attribute.
            /// </summary>
            public const string INCOMING_RAW_DATA_ATTRIBUTE = "IncomingRawData";

            /// <summary>
            /// Name of show normal messages XML attribute.
            /// </summary>
            public const string SHOW_NORMAL_ATTRIBUTE = "ShowNormal";

            /// <summary>
            /// Name of show warning messages XML attribute.
            /// </summary>
            public const string SHOW_WARNINGS_ATTRIBUTE = "ShowWarnings";

            /// <summary>
            /// Name of show error messages XML attribute.
            /// </summary>
            public const string SHOW_ERRORS_ATTRIBUTE = "ShowErrors";

            /// <summary>
            /// XML settings file name.
            /// </summary>
            public const string SETTINGS_FILENAME = "ipplib.settings";
        }

        #endregion
    }
}
