using System.Collections.Generic;
using System.Text;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Communication.Standard;
using Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects;
using System.Linq;

internal class LegacyInstrumentLoader : ILegacyInstrumentLoader
{
    public bool CanDecompile
    {
        get => canDecompile;
    }

    public IciProject LoadLegacyInstruments(List<string> instrument, List<string> data)
    {
        var regions = "";
        var instructions = "";
        var regionBlocks = new List<string>();
        var instructionBlocks = new List<string>();
        // A region block keeps collecting every following line, instruction lines included, until
        // another region line arrives. For [Regions a, Instructions b, c], regions ends as
        // "Regions a Instructions b c " and instructions as "Instructions b c ".
        foreach (var line in data)
        {
            if (line.StartsWith(ProjectResourceKeys.Regions))
            {
                if (!string.IsNullOrEmpty(regions)) regionBlocks.Add(regions);
                regions = EnsureTrailingMarker(line);
            }
            else
            {
                if (!string.IsNullOrEmpty(regions)) regions += EnsureTrailingMarker(line);
                if (line.StartsWith(ProjectResourceKeys.Instructions))
                {
                    if (!string.IsNullOrEmpty(instructions)) instructionBlocks.Add(instructions);
                    instructions = EnsureTrailingMarker(line);
                }
                else
                {
                    if (!string.IsNullOrEmpty(instructions)) instructions += EnsureTrailingMarker(line);
                }
            }
        }

        // Saves the blocks left open at the end of the input, which would otherwise be dropped.
        if (!string.IsNullOrEmpty(regions) && regions.StartsWith(ProjectResourceKeys.Regions)) regionBlocks.Add(regions);
        if (!string.IsNullOrEmpty(instructions) && instructions.StartsWith(ProjectResourceKeys.Instructions)) instructionBlocks.Add(instructions);
        // Blocks already end in a space, so the space join leaves two between them; instrument
        // lines are joined as given.
        var resources = new List<IciProjectResource>
        {
            new IciProjectResource.Buffer(ProjectResourceKeys.Regions, string.Empty, Encoding.UTF8.GetBytes(string.Join(" ", regionBlocks))),
            new IciProjectResource.Buffer(ProjectResourceKeys.Instructions, string.Empty, Encoding.UTF8.GetBytes(string.Join(" ", instructionBlocks))),
            new IciProjectResource.Buffer(ProjectResourceKeys.Instruments, string.Empty, Encoding.UTF8.GetBytes(string.Join(" ", instrument)))
        };
        var mainTranslator = new LegacyMainProjectTranslator();
        var project = mainTranslator.g(resources);
        return project;
    }

    public IEnumerable<IciProjectResource> Decompile(IciProject project)
    {
        var mainTranslator = new LegacyMainProjectTranslator();
        var matricesData = mainTranslator.a(project);
        return matricesData;
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly bool canDecompile = true;

    /// <summary>
    /// Adds a trailing space unless present, so "abc" becomes "abc " and later appended lines stay
    /// separated.
    /// </summary>
    internal static string EnsureTrailingMarker(string line)
    {
        return line.EndsWith(" ") ? line : line + " ";
    }

}
