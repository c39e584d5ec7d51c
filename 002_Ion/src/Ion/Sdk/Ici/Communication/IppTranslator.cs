using System.Collections.Generic;
using Ion.Sdk.Ici.Communication.Padfx;
using Ion.Sdk.Ici.Data.Projects;

namespace Ion.Sdk.Ici.Communication
{
    /// <summary>
    /// Thin entry point that forwards to PadfxTranslator in both directions.
    /// </summary>
    internal static class IppTranslator
    {
        public static IciProject Compile(IEnumerable<IciProjectResource> resources)
        {
            return PadfxTranslator.Compile(resources);
        }

        public static IEnumerable<IciProjectResource> Decompile(IciProject project)
        {
            return PadfxTranslator.Decompile(project);
        }
    }
}
