using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ion.Sdk.Ici.Communication.Standard.MI3295.Translator;
using Ion.Sdk.Ici.Data.Projects;

namespace Ion.Sdk.Ici.Communication.Standard
{
    internal class LegacyInstrumentLoader3295 : ILegacyInstrumentLoader
    {
        /// <summary>
        /// A line starting with "P" opens a new result record and one starting with "S" opens a new
        /// name record. Every other line extends the open result record, and lines other than "P"
        /// lines extend the open name record. Lines before the first "P" or "S" are dropped.
        /// Example: P1, a, S1, b gives the result "P1\ra\rS1\rb\r" and the name "S1\rb\r".
        /// </summary>
        public IciProject LoadLegacyInstruments(List<string> instrument, List<string> data)
        {
            var tempResultLine = "";
            var tempNameLine = "";
            var resultLines = new List<string>();
            var nameLines = new List<string>();
            foreach(var line in data)
            {
                if(line.StartsWith("P"))
                {
                    if(!string.IsNullOrEmpty(tempResultLine))
                        resultLines.Add(tempResultLine);
                    tempResultLine = WithTrailingCarriageReturn(line);
                }
                else
                {
                    if(!string.IsNullOrEmpty(tempResultLine))
                        tempResultLine += WithTrailingCarriageReturn(line);

                    if(line.StartsWith("S"))
                    {
                        if(!string.IsNullOrEmpty(tempNameLine))
                            nameLines.Add(tempNameLine);
                        tempNameLine = WithTrailingCarriageReturn(line);
                    }
                    else
                    {
                        if(!string.IsNullOrEmpty(tempNameLine))
                            tempNameLine += WithTrailingCarriageReturn(line);

                    }
                }
            }
            if(!string.IsNullOrEmpty(tempResultLine))
                resultLines.Add(tempResultLine);
            if(!string.IsNullOrEmpty(tempNameLine))
                nameLines.Add(tempNameLine);
            // Records are joined with "\r\r\n" and instrument lines with "\r"; the instrument
            // lines are not given trailing carriage returns.
            var resources = new List<IciProjectResource>(2)
            {
                new IciProjectResource.Buffer("results", "", Encoding.UTF8.GetBytes(string.Join("\r\r\n", resultLines))),
                new IciProjectResource.Buffer("names", "", Encoding.UTF8.GetBytes(string.Join("\r\r\n", nameLines))),
                new IciProjectResource.Buffer("instrumentData", "", Encoding.UTF8.GetBytes(string.Join("\r", instrument))),
            };

            var translator = new Mi3295MainProjectTranslator();
            return translator.Compile(resources);
        }

        public IEnumerable<IciProjectResource> Decompile(IciProject project)
        {
            var translator = new Mi3295MainProjectTranslator();
            return translator.Decompile(project);
        }

        public bool CanDecompile { get; } = true;

        /// <summary>
        /// "x" and "x\r" both become "x\r".
        /// </summary>
        internal static string WithTrailingCarriageReturn(string line)
        {
            if(line.EndsWith("\r"))
                return line;
            return line + "\r";
        }
    }
}
