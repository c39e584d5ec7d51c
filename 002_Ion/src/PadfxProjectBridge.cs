/*
 * Passes project work straight to PadfxTranslator, turning a set of project resources into an
 * IciProject and back again. Each direction has a blocking form and a task-returning form, and
 * none adds logic of its own.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Communication.Padfx;

internal static class PadfxProjectBridge
{
    public static IciProject CompileProject( IEnumerable<IciProjectResource> resources )
        => PadfxTranslator.Compile( resources );

    public static Task<IciProject> CompileProjectAsync( IEnumerable<IciProjectResource> resources )
        => PadfxTranslator.CompileAsync( resources );

    /// <summary>
    /// Inverse of CompileProject: splits an IciProject back into its list of resources.
    /// </summary>
    public static IEnumerable<IciProjectResource> DecompileProject( IciProject project )
        => PadfxTranslator.Decompile( project );

    public static Task<IEnumerable<IciProjectResource>> DecompileProjectAsync( IciProject project )
        => PadfxTranslator.DecompileAsync( project );
}
