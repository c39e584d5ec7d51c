using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Tests;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// One line of the black-box text protocol: elements separated by ';', each one read by
    /// <see cref="SettingLine"/> ("PRIMARY ALTERNATE (DETAIL) "TRAILER""). The first element holds the
    /// command name, and its alternate and detail are the command's id and value (its trailer, else its
    /// detail, is the comment).
    /// </summary>
    internal class BlackBoxCommand
    {
        private const char Separator = ';';

        public List<SettingLine> Parameters { get; } = new List<SettingLine>();

        public string Name => Parameters.FirstOrDefault()?.Primary;

        public string Id => GetParameter()?.Alternate;

        public string Value => GetParameter()?.Detail;

        public string Comment => string.IsNullOrEmpty(GetParameter()?.Trailer) ? Value : GetParameter().Trailer;

        protected BlackBoxCommand(string name, string alternate = null, string detail = null)
        {
            Add(name, alternate, detail);
        }

        private BlackBoxCommand()
        {
        }

        /// <summary>
        /// The element that carries the id and the value; responses point it at their own element.
        /// </summary>
        protected virtual SettingLine GetParameter() => Parameters.FirstOrDefault();

        /// <summary>
        /// Elements set after construction (through the properties of a command), sent after the others.
        /// </summary>
        protected virtual IEnumerable<SettingLine> GetOptions() => Enumerable.Empty<SettingLine>();

        protected void Add(string primary, string alternate = null, string detail = null)
            => Parameters.Add(new SettingLine(primary, string.IsNullOrEmpty(alternate) ? null : alternate, string.IsNullOrEmpty(detail) ? null : detail));

        /// <summary>
        /// An optional element; null (not sent) when it carries no value.
        /// </summary>
        protected static SettingLine Line(string primary, string alternate = null, string detail = null)
            => string.IsNullOrEmpty(alternate) && string.IsNullOrEmpty(detail) ? null : new SettingLine(primary, alternate, detail);

        protected static SettingLine Flag(string primary, bool value) => Line(primary, value ? "1" : "0");

        /// <summary>
        /// Reads one received line; null when it is empty or an element does not parse.
        /// </summary>
        public static BlackBoxCommand Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;

            var command = new BlackBoxCommand();
            foreach (string element in Split(text))
            {
                SettingLine line = SettingLine.Parse(element);
                if (line == null)
                    return null;
                command.Parameters.Add(line);
            }

            return command.Parameters.Count == 0 ? null : command;
        }

        public string Serialize()
            => string.Join(Separator.ToString(), Parameters.Concat(GetOptions()).Where(line => line != null).Select(Compose));

        private static string Compose(SettingLine line)
        {
            var text = new StringBuilder(line.Primary);
            if (!string.IsNullOrEmpty(line.Alternate))
                text.Append(' ').Append(line.Alternate);
            if (!string.IsNullOrEmpty(line.Detail))
                text.Append(" (").Append(line.Detail).Append(')');
            return text.ToString();
        }

        /// <summary>
        /// Splits at the separators that stand outside quotes and parentheses.
        /// </summary>
        private static IEnumerable<string> Split(string text)
        {
            int depth = 0, start = 0;
            bool quoted = false;
            for (int i = 0; i <= text.Length; i++)
            {
                char c = i < text.Length ? text[i] : Separator;
                if (c == '"')
                    quoted = !quoted;
                else if (!quoted && c == '(')
                    depth++;
                else if (!quoted && c == ')' && depth > 0)
                    depth--;
                else if (!quoted && depth == 0 && c == Separator)
                {
                    string element = text.Substring(start, i - start).Trim();
                    if (element.Length > 0)
                        yield return element;
                    start = i + 1;
                }
            }
        }

        internal sealed class Status : BlackBoxCommand
        {
            public Status() : base("STATUS") { }
        }

        internal sealed class Reset : BlackBoxCommand
        {
            public Reset() : base("RESET") { }
        }

        internal sealed class WakeUp : BlackBoxCommand
        {
            public WakeUp() : base("WAKEUP") { }
        }

        /// <summary>
        /// Switches the black-box mode on (with the session configuration and the protocol version) or off.
        /// </summary>
        internal sealed class Enable : BlackBoxCommand
        {
            public Enable(bool enable, Channel.BlackBox.IConfiguration configuration, VersionInfo version)
                : base("BLACKBOX", enable ? "ON" : "OFF")
            {
                if (!enable)
                    return;
                Parameters.Add(Line("VERSION", null, version?.ToString()));
                if (configuration == null)
                    return;
                Parameters.Add(Line("PASSWORD", null, configuration.BlackBoxPassword));
                Parameters.Add(Flag("INTERMEDIATE_RESULTS", configuration.SendIntermediateResults));
                Parameters.Add(Flag("MEASURING_STATUSES", configuration.SendMeasuringStatuses));
                Parameters.Add(Flag("MEASURING_ICONS", configuration.SendMeasuringIcons));
                Parameters.Add(Flag("ACTIONS", configuration.SendActions));
                Parameters.Add(Flag("TOUCH_TEST", configuration.TouchTestEnabled));
            }
        }

        internal sealed class Help : BlackBoxCommand
        {
            public Help(string topic) : base("HELP", topic) { }
        }

        internal sealed class Action : BlackBoxCommand
        {
            public Action(string action) : base("ACTION", null, action) { }
        }

        internal sealed class Key : BlackBoxCommand
        {
            public Key(string key) : base("KEY", null, key) { }
        }

        /// <summary>
        /// The reply to the message <paramref name="id"/>: a pressed button or an entered text.
        /// </summary>
        internal sealed class Message : BlackBoxCommand
        {
            public Message(string id, string kind, string reply)
                : base("MSG", id)
            {
                Add(kind, null, reply);
            }
        }

        internal sealed class StartSingleTest : BlackBoxCommand
        {
            public string HvPassword { get; set; }

            public bool SendIntermediateResults { get; set; }

            public bool TouchTest { get; set; }

            public string ConfiguratorLocation { get; set; }

            /// <summary>
            /// Sends the measurement to run with the values of its parameters.
            /// </summary>
            public StartSingleTest(IciSingleTest test)
                : base("ST")
            {
                Add("START", test.Measurement.MeasurementId.ToString(CultureInfo.InvariantCulture));
                foreach (var parameter in test.Measurement.Parameters.OfType<IciBaseParameterWithGeneralValue>())
                    Add("PARAMETER", parameter.ParameterId.ToString(CultureInfo.InvariantCulture), parameter.Value);
            }

            protected override IEnumerable<SettingLine> GetOptions() => new[]
            {
                Line("HV_PASSWORD", null, HvPassword),
                Flag("INTERMEDIATE_RESULTS", SendIntermediateResults),
                Flag("TOUCH_TEST", TouchTest),
                Line("CONFIGURATOR_LOCATION", null, ConfiguratorLocation),
            };
        }

        internal sealed class StartAutoSequence : BlackBoxCommand
        {
            public string HvPassword { get; set; }

            public bool SaveToMemoryOrganizer { get; set; }

            public SingleTestOptions SingleTest { get; } = new SingleTestOptions();

            public StartAutoSequence(string name)
                : base("AT")
            {
                Add("START", null, name);
            }

            protected override IEnumerable<SettingLine> GetOptions() => new[]
            {
                Line("HV_PASSWORD", null, HvPassword),
                Flag("SAVE_TO_MO", SaveToMemoryOrganizer),
                Flag("INTERMEDIATE_RESULTS", SingleTest.SendIntermediateResults),
                Flag("STEP_INFO", SingleTest.SendSequenceStepInfo),
            };

            internal sealed class SingleTestOptions
            {
                public bool SendIntermediateResults { get; set; }

                public bool SendSequenceStepInfo { get; set; }
            }
        }

        /// <summary>
        /// The answers to an inspection the instrument asked for.
        /// </summary>
        internal static class Inspection
        {
            /// <summary>
            /// The status given to one node of the inspection tree.
            /// </summary>
            internal sealed class CheckBox : BlackBoxCommand
            {
                public CheckBox(Ion.Sdk.Idi.IInspection inspection)
                    : base("IS")
                {
                    Add("CHECK_BOX");
                    Add("ID", null, inspection.Guid);
                    Add("STATUS", null, BlackBox.BlackBoxService.GetStatusText(inspection.Status));
                }
            }

            /// <summary>
            /// The overall status of the inspection.
            /// </summary>
            internal sealed class GeneralStatus : BlackBoxCommand
            {
                public GeneralStatus(Ion.Sdk.Idi.IInspection inspection)
                    : base("IS")
                {
                    Add("GENERAL_STATUS", null, BlackBox.BlackBoxService.GetStatusText(inspection.Status));
                }
            }
        }
    }
}
