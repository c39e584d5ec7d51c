using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ipp;

/// <summary>
///     A worker for getting user temporary configurations from the OSA instrument, using the IPP protocol.
/// </summary>
internal class ConfigDownloadChannel : IppInstrumentChannelWorkerBase<string>
{
    #region Private Fields

    private readonly IppConnection ippConnection;

    private string destinationDirectory;

    private const string ConfigDirectoryPath = "__MOS__\\config";

    #endregion

    #region Public Constructors

    /// <summary>
    ///     Constructs a new instance of the <see cref="ConfigDownloadChannel" />
    ///     class.
    /// </summary>
    /// <param name="destinationDirectory">
    ///     The destination directory.
    /// </param>
    /// <param name="ippConnection">
    ///     The ipp connection.
    /// </param>
    /// <param name="parentInstrumentChannel">
    ///     The parent instrument channel.
    /// </param>
    public ConfigDownloadChannel(string destinationDirectory, IppConnection ippConnection, InstrumentChannel parentInstrumentChannel)
        : base(parentInstrumentChannel)
    {
        this.ippConnection = ippConnection;
        this.destinationDirectory = destinationDirectory;
    }

    #endregion

    #region Protected Methods

    protected override Task<string> DoWork()
    {
        return IppTools.UseIppCommunication(this.ippConnection, this.GetConfigurationParameters);
    }

    #endregion

    #region Private Methods

    private static string GetTempPath()
    {
        string tempDirPath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetTempFileName()));

        while (Directory.Exists(tempDirPath))
        {
            tempDirPath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetTempFileName()));
        }

        return tempDirPath;
    }

    /// <summary>
    /// Compresses the downloaded files in a directory specified by path into a zip file.
    /// </summary>
    /// <param name="sourceDirectoryPath">Path to directory containing the files which needs to be archived.</param>
    /// <param name="archiveFilename">Filename of the zip file.</param>
    /// <param name="downloadedFiles">Names of the downloaded files; other files in the directory are left as they are.</param>
    /// <returns>Returns a full path of the zip file (along with it's name).</returns>
    private static string CompressToFile(string sourceDirectoryPath, string archiveFilename, ISet<string> downloadedFiles)
    {
        List<string> allFiles = Directory.EnumerateFiles(sourceDirectoryPath).Where(f => downloadedFiles.Contains(Path.GetFileName(f))).ToList();

        if (!allFiles.Any())
        {
            return string.Empty;
        }

        string fullArchiveFilePath = Path.Combine(sourceDirectoryPath, archiveFilename);
        using (FileStream archiveStream = new FileStream(fullArchiveFilePath, FileMode.Create))
        {
            using (ZipArchive archive = new ZipArchive(archiveStream, ZipArchiveMode.Create))
            {
                foreach (string currentFile in allFiles)
                {
                    ZipArchiveEntry newEntry = archive.CreateEntryWithStandardizedPath(Path.GetFileName(currentFile));

                    using (Stream newEntryStream = newEntry.Open())
                    using (FileStream fileStream = new FileStream(currentFile, FileMode.Open))
                    {
                        fileStream.CopyTo(newEntryStream);
                    }

                    File.Delete(currentFile);
                }
            }
        }

        return fullArchiveFilePath;
    }

    private Task<string> GetConfigurationParameters(IppConnection connection)
    {
        if (string.IsNullOrEmpty(this.destinationDirectory))
        {
            this.destinationDirectory = GetTempPath();
        }

        IppTools.CheckLicense(connection, this.ShouldCancel, this.HandlePossibleCancelRequest);

        this.OpenDownloadUploadMenu(connection);

        HashSet<string> downloadedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        IppCommandResult<bool> osaConfigResponse = IppTools.DownloadDirectory(
            connection,
            OsaDirectoryPaths.RootUserAppDataPath + "\\config",
            this.destinationDirectory,
            this.ShouldCancel,
            this.ReportProgress,
            s =>
            {
                // Instrument paths are separated by backslashes.
                downloadedFiles.Add(s.Substring(s.LastIndexOf('\\') + 1));
                return true;
            });

        if (osaConfigResponse.WasError)
        {
            throw new InstrumentChannelCommunicationException(string.Format(Strings.IPP_CouldNotGetCurrentParameters, osaConfigResponse.ErrorNumber));
        }

        if (osaConfigResponse.WasCanceled)
        {
            this.HandlePossibleCancelRequest();
        }

        return Task.FromResult(CompressToFile(this.destinationDirectory, $"config_{DateTime.Now:yyyyMMdd_HHmmss}.zip", downloadedFiles));
    }

    #endregion
}
