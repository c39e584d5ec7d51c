using Ion.Sdk.Ici.Communication.Standard.MI3102.Translator;
using System.Collections.Generic;
using System.Text;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects;
using System.Linq;

namespace Ion.Sdk.Ici.Communication.Standard
{
    internal class LegacyInstrumentLoader3102 : ILegacyInstrumentLoader
    {
        public IciProject LoadLegacyInstruments(List<string> instrument, List<string> data)
        {
            var regions = "";
            var instructions = "";

            var regionBlocks = new List<string>();
            var instructionBlocks = new List<string>();

            // Once a region block is open, every later line is appended to it, instruction lines
            // included, until the next region line; lines before the first key line are dropped.
            // For the lines [Regions a, Instructions b, c], regions ends as "Regions a
            // Instructions b c " and instructions as "Instructions b c ".
            foreach (var line in data)
            {
                if (line.StartsWith(ProjectResourceKeys.Regions))
                {
                    if (!string.IsNullOrEmpty(regions)) regionBlocks.Add(regions);
                    regions = EnsureTrailingNewline(line);
                }
                else
                {
                    if (!string.IsNullOrEmpty(regions)) regions += EnsureTrailingNewline(line);
                    if (line.StartsWith(ProjectResourceKeys.Instructions))
                    {
                        if (!string.IsNullOrEmpty(instructions)) instructionBlocks.Add(instructions);
                        instructions = EnsureTrailingNewline(line);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(instructions)) instructions += EnsureTrailingNewline(line);
                    }
                }
            }

            // Flushes the blocks still open when input ends; without this the last block of each
            // kind would be lost.
            if (!string.IsNullOrEmpty(regions) && regions.StartsWith(ProjectResourceKeys.Regions)) regionBlocks.Add(regions);
            if (!string.IsNullOrEmpty(instructions) && instructions.StartsWith(ProjectResourceKeys.Instructions)) instructionBlocks.Add(instructions);
            // Each block already ends in a space, so joining with another space leaves two spaces
            // between blocks. Instrument lines get no trailing space of their own, and empty lists
            // yield empty buffers.
            var resources = new List<IciProjectResource>
            {
                new IciProjectResource.Buffer(ProjectResourceKeys.Regions, string.Empty, Encoding.UTF8.GetBytes(string.Join(" ", regionBlocks))),
                new IciProjectResource.Buffer(ProjectResourceKeys.Instructions, string.Empty, Encoding.UTF8.GetBytes(string.Join(" ", instructionBlocks))),
                new IciProjectResource.Buffer(ProjectResourceKeys.Instruments, string.Empty, Encoding.UTF8.GetBytes(string.Join(" ", instrument)))
            };

            var mainTranslator = new Mi3102MainProjectTranslator();
            var project = mainTranslator.Compile(resources);
            return project;
        }

        public IEnumerable<IciProjectResource> Decompile(IciProject project)
        {
            var inst = project.Instruments.First();
            // First throws when the project has no instruments, Single throws unless exactly one
            // variant matches the profile code, and [0] throws on an empty region list.
            var region = DataDisplayInfos.InstrumentVariantInfoList.Single(i => i.Code == inst.ProfileCode).SimpleRegionInfoList[0];
            var mainTranslator = new Mi3102MainProjectTranslator();
            var matricesData = mainTranslator.Decompile(project, new RegionChildMask(region.Id, region.ChildMask));
            return matricesData;
        }

        public bool CanDecompile { get; } = true;

        /// <summary>
        /// Adds a space unless one is already there, so appended lines stay apart: "abc" becomes
        /// "abc ", while "abc " is returned unchanged.
        /// </summary>
        internal static string EnsureTrailingNewline(string line)
        {
            return line.EndsWith(" ") ? line : line + " ";
        }
    }
}
