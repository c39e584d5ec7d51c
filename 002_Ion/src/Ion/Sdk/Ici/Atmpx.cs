using System;
using System.Reactive.Linq;
using System.Threading.Tasks;

using Ion.Sdk.Ddr;
using Ion.Sdk.Idi;

namespace Ion.Sdk.Ici {
    public static partial class Channel {
        /// <summary>
        /// Provides access to download and upload auto sequence groups to and from instruments.
        /// </summary>
        public static partial class Atmpx {
            #region Public Methods

            /// <summary>
            /// Asynchronously downloads the auto sequence group from an instrument.
            /// </summary>
            /// <param name="fileNamePath">The file name and path of the instrument.</param>
            public static async Task<AutoSequenceGroup> DownloadAsync(string fileNamePath) {
                using var timeTransferTaskSource = Channel.Atmpx.Open(fileNamePath);
                return await timeTransferTaskSource.DownloadAutoSequenceGroupAsync();
            }

            /// <summary>
            /// Asynchronously uploads the auto sequence group to an instrument.
            /// </summary>
            /// <param name="autoSequenceGroup">The auto sequence group.</param>
            /// <param name="fileNamePath">The file name and path of the instrument.</param>
            /// <param name="cancellationToken">A cancellation token, if specified, to allow the task operation to be cancelled.</param>
            public static async Task UploadAsync(AutoSequenceGroup autoSequenceGroup, string fileNamePath, System.Threading.CancellationToken? cancellationToken = null) {
                using var timeTransferTaskSource = Channel.Atmpx.Open(fileNamePath);
                await timeTransferTaskSource.UploadAutoSequenceGroup(autoSequenceGroup, cancellationToken);
            }
            #endregion
        }
    }
}
