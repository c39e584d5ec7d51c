using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Ion.Sdk.Idi;
using Ion.Sdk.Ici.Data.Projects;

namespace Ion.Sdk.Ici.Communication.Padfx
{
    /// <summary>
    /// This class contains methods which translate between the XML representation of data parsed by PADFX files
    /// and the corresponding data types in the Ici data model.
    /// </summary>
    internal static partial class PadfxTranslator
    {
    }

    /// <summary>
    /// A worker which opens this project file and writes it to the instrument, performing the whole "upload" operation.
    /// </summary>
    internal class PadfxUploadProjectWorker : InstrumentChannelWorkerBase<bool>
    {
        private string filePath;
        private IciProject project;
        private Workspace workspace;

        /// <inheritdoc />
        public PadfxUploadProjectWorker(string filePath, IciProject project, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.filePath = filePath;
            this.project = project ?? throw new ArgumentNullException(nameof(project));
        }

        /// <inheritdoc />
        public PadfxUploadProjectWorker(string filePath, Workspace workspace, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.filePath = filePath;
            this.workspace = workspace ?? throw new ArgumentNullException(nameof(workspace));
        }

        /// <summary>
        /// Encodes the project to a PADFX file and stores it in the related folder on the instrument.
        /// </summary>
        /// <param name="project">The project to upload.</param>
        private async Task<bool> UploadProject(IciProject project)
        {
            try
            {
                var resources = await PadfxTranslator.DecompileAsync(project);
                var intermediateFilePath = Path.ChangeExtension(this.filePath, "padfx.tgz");
                File.Delete(intermediateFilePath);
                using (var archive = ZipFile.Open(intermediateFilePath, ZipArchiveMode.Create))
                {
                    foreach (var resource in resources)
                    {
                        var zipEntry = archive.CreateEntryWithStandardizedPath(Path.Combine(resource.RelativePath, resource.Name));
                        using (var readyForUploadPayload = zipEntry.Open())
                        {
                            var data = await resource.ReadAsync();
                            using (var source = new MemoryStream(data))
                            {
                                if (!StreamCopier.CopyStream(source, data.Length, readyForUploadPayload,
                                    ShouldCancel, ReportProgress))
                                {
                                    HandlePossibleCancelRequest();
                                }
                            }
                        }
                    }
                }

                File.Delete(this.filePath);
                File.Move(intermediateFilePath, this.filePath);
                return true;
            }
            catch (Exception e)
            {
                throw new InstrumentChannelCommunicationException(e);
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Performs the work.
        /// </summary>
        protected override async Task<bool> DoWork()
        {
            this.project = this.project ?? await this.workspace.ToObjectAsync<IciProject>();
            return await UploadProject(this.project);
        }
    }
}
