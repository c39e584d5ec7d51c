/*
 * Opens the file at the stored path as a zip archive, wraps each entry that has a file name as a
 * project resource, and compiles those resources through PadfxTranslator into a project. The
 * project is renamed after the requested project info before it is returned. A missing file, and
 * any exception while reading or compiling, reaches the caller as an
 * InstrumentChannelCommunicationException. DoWork only delegates to DownloadProject.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

using Ion.Sdk.Ici.Data.Projects;

namespace Ion.Sdk.Ici.Communication.Padfx
{
    internal class PadfxDownloadProjectWorker : InstrumentChannelWorkerBase<IciProject>
    {
        private string filePath;
        private IciProjectInfo projectInfo;

        protected override Task<IciProject> DoWork() => DownloadProject();

        public PadfxDownloadProjectWorker(string filePath, IciProjectInfo projectInfo, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.filePath = filePath;
            this.projectInfo = projectInfo;
        }

        private async Task<IciProject> DownloadProject()
        {
            IciProject project;

            if (!File.Exists(filePath))
            {
                // A missing file is reported as a communication error with no inner exception.
                throw new InstrumentChannelCommunicationException((System.Exception)null);
            }

            try
            {
                // The compile is awaited inside the using block, so the archive stays open while
                // the resources built from its entries are compiled.
                using (var archive = ZipFile.OpenRead(filePath))
                {
                    var resources = new System.Collections.Generic.List<IciProjectResource>(
                                        archive.Entries
                                            .Where(entry => !string.IsNullOrEmpty(Path.GetFileName(entry.FullName)))
                                            .Select(entry => new IciProjectResource.ZipEntry(filePath, entry)));

                    var (compiledProject, success) = await PadfxTranslator.CompileButNotThrowOnFailAsync(resources);
                    project = compiledProject;
                    // The compiled project's own name is replaced by the name from the requested
                    // project info.
                    project.Name = projectInfo.Name;                        
                }
            }
            catch (System.Exception e)
            {
                // Every failure inside the try, including compile failures, is wrapped the same
                // way.
                throw new InstrumentChannelCommunicationException(e);
            }

            return project;                
        }
    }
}
