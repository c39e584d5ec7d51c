/*
 * Builds the Padfx autotest XML for an auto sequence, wrapping its header, properties, steps,
 * footer, status and optional comment in one element. Header and footer both send their commands
 * through the command dispatcher, which picks measurement or standard generation by runtime type.
 * Step and command lists are started together and awaited with Task.WhenAll, which keeps results
 * in input order. Optional parts are passed as null, which LINQ to XML ignores, so they are left
 * out of the output.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ion.Sdk.Idi;
using Ion.Sdk.Ici.Data.AutoSequences;

namespace Ion.Sdk.Ici.Communication.Padfx
{
    internal static partial class PadfxTranslator
    {
        /// <summary>
        /// Generates the autotest xml.
        /// </summary>
        /// <param name="autosequence">The autosequence.</param>
        /// <returns>The generated xml</returns>
        public static async Task<XElement?> GenerateAutotestAsync(IciAutoSequence autosequence)
        {
            // A null Guid becomes an empty attribute rather than being dropped, while a null
            // BaseGuid or InstrumentGuid and an empty Comment remove their elements entirely.
            // Status is written as the enum's integer value, so a member with value 3 gives "3".
            var xAutotest = new XElement(
                Padfx.XmlTags.AUTOTEST,
                new XAttribute(Padfx.XmlTags.GUID, autosequence.Guid ?? ""),
                new XElement(Padfx.XmlTags.AUTOTEST_TYPE, 2),
                autosequence.BaseGuid == null ? null : new XElement(Padfx.XmlTags.AUTOTEST_BASEGUID, autosequence.BaseGuid),
                autosequence.InstrumentGuid == null ? null : new XElement(Padfx.XmlTags.AUTOSEQUENCE_INSTRUMENT_GUID, autosequence.InstrumentGuid),
                await GenerateAutotestHeaderAsync(autosequence.Header),
                new XElement(Padfx.XmlTags.AUTOTEST_PROPERTIES, autosequence.Properties.Select(GenerateAutotestProperty)),
                new XElement(Padfx.XmlTags.STEPS, await Task.WhenAll(autosequence.Steps.Select(GenerateAutotestStepAsync))),
                await GenerateAutotestFooterAsync(autosequence.Footer),
                new XElement(Padfx.XmlTags.AUTOTEST_STATUS, ((int)autosequence.Status).ToString()),
                string.IsNullOrEmpty(autosequence.Comment) ? null : new XElement(Padfx.XmlTags.COMMENT, autosequence.Comment));
            return xAutotest;
        }

        /// <summary>
        /// Generates the autotest footer.
        /// </summary>
        /// <param name="footer">The footer.</param>
        /// <returns>The generated xml</returns>
        public static async Task<XElement?> GenerateAutotestFooterAsync(IciAutoSequenceFooter footer)
        {
            // Unlike the header name, an empty footer name removes the element instead of writing
            // an empty one; the commands element is always written, even with no commands.
            var xFooter = new XElement(
                Padfx.XmlTags.FOOTER,
                string.IsNullOrEmpty(footer.Name) ? null : new XElement(Padfx.XmlTags.FOOTER_NAME, footer.Name),
                new XElement(Padfx.XmlTags.COMMANDS, await Task.WhenAll(footer.Commands.Select(GenerateAutotestCommandAsync))));
            return xFooter;
        }

        /// <summary>
        /// Generates the autotest header.
        /// </summary>
        /// <param name="header">The header.</param>
        /// <returns>
        /// The Header
        /// </returns>
        public static async Task<XElement?> GenerateAutotestHeaderAsync(IciAutoSequenceHeader header)
        {
            // Null content still creates the element, so name, description and image always
            // appear, left empty when their value is null or empty.
            var xHeader = new XElement(
                Padfx.XmlTags.HEADER,
                new XElement(Padfx.XmlTags.HEADER_NAME, string.IsNullOrEmpty(header.Name) ? null : header.Name),
                new XElement(Padfx.XmlTags.HEADER_DESCRIPTION, string.IsNullOrEmpty(header.Description) ? null : header.Description),
                new XElement(Padfx.XmlTags.HEADER_IMAGE, string.IsNullOrEmpty(header.Image) ? null : header.Image),
                GenerateConfigurator(header.Configurator),
                new XElement(Padfx.XmlTags.COMMANDS, await Task.WhenAll(header.Commands.Select(GenerateAutotestCommandAsync))));
            return xHeader;
        }

        /// <summary>
        /// Measurement commands are checked first, and theirs is the only awaited branch; any other
        /// command type yields null, which the enclosing commands element skips.
        /// </summary>
        public static async Task<XElement?> GenerateAutotestCommandAsync(IciAutoSequenceCommand command) =>
           command is IciMeasurementAutoSequenceCommand measurement
               ? await GenerateMeasurementAutoSequenceCommandAsync(measurement)
               : command is IciStandardAutoSequenceCommand standardAutoSequenceCommand
                   ? GenerateStandardAutoSequenceCommand(standardAutoSequenceCommand)
                   : null;
    }
}
