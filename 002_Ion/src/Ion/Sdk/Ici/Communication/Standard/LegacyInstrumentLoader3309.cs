using Ion.Sdk.Ici.Communication.Standard.MI3309.Translator;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Projects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ion.Sdk.Ici.Communication.Standard
{
    internal class LegacyInstrumentLoader3309 : ILegacyInstrumentLoader
    {
        public IciProject LoadLegacyInstruments(List<string> instrument, List<string> data)
        {
            string inputLine = "";
            List<string> legacyInput = new List<string>();
            foreach (string line in data)
            {
                // A new header flushes the previous record; lines before the first header are
                // dropped because inputLine is still empty. Example: ["x", "fileName:DYN:a", "b"]
                // yields one record "fileName:DYN:a\b\".
                if (line.StartsWith("fileName:DYN:"))
                {
                    if (!string.IsNullOrEmpty(inputLine))
                        legacyInput.Add(inputLine);
                    inputLine = AppendTerminator(line);
                }
                else if (!string.IsNullOrEmpty(inputLine))
                    inputLine += AppendTerminator(line);
            }
            // Flushes the last record, which the loop never adds itself.
            if (!string.IsNullOrEmpty(inputLine) && inputLine.StartsWith("fileName:DYN:"))
                legacyInput.Add(inputLine);

            // Records are joined with CRLF, while instrument lines are concatenated with no
            // separator.
            List<IciProjectResource> input = new List<IciProjectResource> {
                    new IciProjectResource.Buffer("3309.main", "", Encoding.UTF8.GetBytes(string.Join("\r\n", legacyInput))),
                    new IciProjectResource.Buffer("3309.inst", "", Encoding.UTF8.GetBytes(string.Join("", instrument))),
                };

            var translator = new Mi3309MainProjectTranslator();

            var project = translator.Compile(input);
            return project;
        }

        internal static string AppendTerminator(string line)
        {
            if (line.EndsWith("\\"))
                return line;
            return line + "\\";
        }

        public IEnumerable<IciProjectResource> Decompile(IciProject project)
        {
            // Not supported
            throw new NotSupportedException();
        }

        public bool CanDecompile { get; } = false;
    }
}
