namespace Ion.Sdk.Ici
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Ion.Sdk.Logging;
    using Serilog;

    /// <summary>
    /// Firmware update information.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The firware version is retrieved from the instrument and then the manifest on the remote update repository is parsed
    /// for the entry that corresponds to the instrument type. If the firmware update version number is greater then the
    /// current firmware version then an instance of this class is returned. Callers should check the Version number to determine
    /// the priority of the update (i.e. major vs minor vs patch).
    /// </para>
    /// </remarks>
    public sealed class FirmwareUpdate
    {
        /// <summary>
        /// Holds the firmware update change log as fetched from the repository.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string changeLog;

        /// <summary>
        /// Holds the description name of the firmware as fetched from the repository.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string description;

        /// <summary>
        /// Holds the update importance as fetched from the repository.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string importance;

        /// <summary>
        /// Holds the firmware update version as fetched from the repository.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private VersionInfo version;

        /// <summary>
        /// Holds the update URL as fetched from the repository.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string updateUrl;

        /// <summary>
        /// Holds the update release notes URL as fetched from the repository.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string releaseNotesUrl;

        /// <summary>
        /// The registry key for the software produce name (of this workstation SW application).
        /// </summary>
        private const string RegKeyProduct = "ION.SDK";

        /// <summary>
        /// The registry sub-key for the software develop name (of this workstation SW application).
        /// </summary>
        private const string RegKeyUpdate = "firmware";

        /// <summary>
        /// Holds the default update manifest filename.
        /// </summary>
        private const string ManifestFilename = "update.info";

        /// <summary>
        /// Binding for Restclient for api Calls.
        /// </summary>
        private static readonly HttpClient Client;

        /// <summary>
        /// Firmware Updates logger.
        /// </summary>
        private static readonly ILogger Logger;

        /// <summary>
        /// Gets the firmware update description name.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return this.description; }
            private set { this.description = value; }
        }

        /// <summary>
        /// Gets the firmware update change log.
        /// </summary>
        /// <value>The log.</value>
        public string ChangeLog
        {
            get { return this.changeLog; }
            private set { this.changeLog = value; }
        }

        /// <summary>
        /// Gets the update importance.
        /// </summary>
        /// <value>The importance.</value>
        public string Importance
        {
            get { return this.importance; }
            private set { this.importance = value; }
        }

        /// <summary>
        /// Gets the firmware update version.
        /// </summary>
        /// <value>The version.</value>
        public VersionInfo Version
        {
            get { return this.version; }
            private set { this.version = value; }
        }

        /// <summary>
        /// Gets the firmware update URL.
        /// </summary>
        /// <value>The update URL.</value>
        public string UpdateUrl
        {
            get { return this.updateUrl; }
            private set { this.updateUrl = value; }
        }

        /// <summary>
        /// Gets the firmware release notes URL.
        /// </summary>
        /// <value>The release note URL.</value>
        public string ReleaseNotesUrl
        {
            get { return this.releaseNotesUrl; }
            private set { this.releaseNotesUrl = value; }
        }

        /// <summary>
        /// Holds the update file name as read from the manifest.
        /// </summary>
        private string updateFile = string.Empty;

        /// <summary>
        /// Holds the update type as read from the manifest.
        /// </summary>
        private string updateType = string.Empty;

        /// <summary>
        /// Holds the release notes file name as read from the manifest.
        /// </summary>
        private string releaseNotesFile = string.Empty;

        /// <summary>
        /// Holds the release date as read from the manifest.
        /// </summary>
        private string releaseDate = string.Empty;

        /// <summary>
        /// Prevents a default instance of the <see cref="FirmwareUpdate"/> class from being created.
        /// </summary>
        private FirmwareUpdate()
        {
        }

        /// <summary>
        /// Parses the update manifest and populates the public properties.
        /// </summary>
        /// <param name="updateManifestElement">The update manifest element.</param>
        /// <returns>This instance.</returns>
        private FirmwareUpdate ParseManifest(System.Xml.Linq.XElement updateManifestElement)
        {
            /* 
             * <Update>
             *  <Product/>
             *  <Update/>
             *  <Type/>
             *  <ReleaseNotes/>
             *  <ReleaseDate/>
             *  <Description/>
             *  <ChangeLog/>
             *  <Importance/>
             *  <Version/>
             * </Update>    
             */
            if (string.Compare(updateManifestElement.Element("Product")?.Value ?? string.Empty, RegKeyProduct, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return this;
            }

            this.updateFile = updateManifestElement.Element("Update")?.Value ?? string.Empty;
            this.updateType = updateManifestElement.Element("Type")?.Value ?? string.Empty;
            this.releaseNotesFile = updateManifestElement.Element("ReleaseNotes")?.Value ?? string.Empty;
            this.releaseDate = updateManifestElement.Element("ReleaseDate")?.Value ?? string.Empty;
            this.Description = updateManifestElement.Element("Description")?.Value ?? string.Empty;
            this.ChangeLog = updateManifestElement.Element("ChangeLog")?.Value ?? string.Empty;
            this.Importance = updateManifestElement.Element("Importance")?.Value ?? string.Empty;
            this.Version = VersionInfo.Parse(updateManifestElement.Element("Version")?.Value ?? string.Empty);
            return this;
        }

        /// <summary>
        /// Initializes static members of the <see cref="FirmwareUpdate"/> class.
        /// </summary>
        static FirmwareUpdate()
        {
            Client = new HttpClient();
            Logger = new Logger().ForContext<FirmwareUpdate>();

            try
            {
                Version softwareVersion = typeof(FirmwareUpdate).Assembly.GetName().Version;
                Client.DefaultRequestHeaders.UserAgent.Add(new System.Net.Http.Headers.ProductInfoHeaderValue("Ion.Sdk.Ici.dll", softwareVersion.ToString()));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception thrown in static initialiser");
            }
        }

        /// <summary>
        /// Check for a firmware update relative to the current instrument.
        /// </summary>
        /// <param name="instrumentInfo">The instrument information.</param>
        /// <returns>An instance of this class containing the firmware upate information,
        /// an empty instance if the manifest request fails, or null if the remote
        /// version is invalid or the firmware is currently up-to-date.</returns>
        public static async Task<FirmwareUpdate> Check(IInstrumentInfo instrumentInfo)
        {
            var log = Logger.ForContextMember<FirmwareUpdate>();
            var firmwareUpdate = new FirmwareUpdate();

            log.Debug("Getting instrument info");

            var instrumentCode = instrumentInfo.GetAllProperties()
                .Where(prop => prop.Key == InstrumentInfo.KnownIds.GetName(InstrumentInfo.KnownIds.InventoryCode))
                .Select(prop => prop.Value)
                .FirstOrDefault();

            var updateServerLocationUrl = DealerInfo.DefaultHttpUpdateRepositoryBaseUrl.Trim();
            if (!updateServerLocationUrl.EndsWith("/"))
            {
                updateServerLocationUrl += "/";
            }

            var manifestDownloadLocation = 
                updateServerLocationUrl + RegKeyUpdate + "/" + instrumentCode + "/" + ManifestFilename;

            log.Debug("Getting firmware update manifest from {baseUrl}", updateServerLocationUrl);
            var getStringResponse = await Client.GetAsync(manifestDownloadLocation);
            if (!getStringResponse.IsSuccessStatusCode)
            {
                log.Warning("Firmware update manifest request failed: {HttpStatusCode}", getStringResponse.StatusCode);
                return firmwareUpdate;
            }

            System.Xml.Linq.XElement updateManifestRootElement = null;
            try
            {
                log.Debug("Read updates manifest...");
                updateManifestRootElement = System.Xml.Linq.XDocument.Parse(await getStringResponse.Content.ReadAsStringAsync()).Root;
            }
            catch (Exception ex)
            {
                log.Error(ex, "Problem retriving manifest");
                throw new UpdateInfoReadException(
                    "Failed during retrieval of update manifest, check for network connectivity or implement retry.",
                    ex);
            }

            firmwareUpdate.ParseManifest(updateManifestRootElement);

            // As the manifest version numbers can be overridden remotely, 
            // we'll do a sanity check on the update version numbers here to debug any issues (#8974).
            if (firmwareUpdate.Version.Major <= 0 && firmwareUpdate.Version.Minor <= 0 && firmwareUpdate.Version.Patch <= 0)
            {
                log.Warning("Unexpected remote firmware version {major}.{minor}.{patch}", 
                    firmwareUpdate.Version.Major, firmwareUpdate.Version.Minor, firmwareUpdate.Version.Patch);
                return null;
            }

            log.Debug("Get instrument firmware version...");
            var firmwareVersion = instrumentInfo.GetAllProperties()
                .Where(prop => prop.Key == InstrumentInfo.KnownIds.GetName(InstrumentInfo.KnownIds.FirmwareVersion))
                .Select(prop => prop.Value)
                .FirstOrDefault() ?? string.Empty;

            log.Debug("Instrument firmware version {version}...", firmwareVersion);

            if (firmwareUpdate.Version.CompareTo(VersionInfo.Parse(firmwareVersion)) <= 0)
            {
                log.Information("Instrument firmware version is current");
                return null;
            }

            // Set the update URL and release notes URL when an update is available.
            firmwareUpdate.UpdateUrl = updateServerLocationUrl + RegKeyUpdate + "/" + instrumentCode + "/" + firmwareUpdate.updateFile;
            firmwareUpdate.ReleaseNotesUrl = updateServerLocationUrl + RegKeyUpdate + "/" + instrumentCode + "/" + firmwareUpdate.releaseNotesFile;

            log.Information("Firmware update URL: {updateUrl}", firmwareUpdate.UpdateUrl);
            log.Information("Firmware release notes URL: {relnoteUrl}", firmwareUpdate.ReleaseNotesUrl);

            return firmwareUpdate;
        }

        /// <summary>
        /// Represents a firmware update information retrieval exceptions.
        /// </summary>
        public class UpdateInfoReadException : Exception
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="UpdateInfoReadException"/> class.
            /// </summary>
            /// <param name="message">The message.</param>
            internal UpdateInfoReadException(string message)
                : base(message)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="UpdateInfoReadException"/> class.
            /// </summary>
            /// <param name="message">The message.</param>
            /// <param name="inner">The inner exception.</param>
            internal UpdateInfoReadException(string message, Exception inner)
                : base(message, inner)
            {
            }
        }
    }
}
