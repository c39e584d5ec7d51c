using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Google.FlatBuffers;

using Ion.Sdk.Ddr;
using Ion.Sdk.Idi;

namespace Ion.Sdk.Ici {
    public static partial class Channel {
        /// <summary>
        /// Provides file read and write access to inspection definitions as a collection.
        /// </summary>
        public static class Indf {
            /// <summary>
            /// Initializes a new instance of <see cref="IInspectionDefinitionsTaskSource"/> that uses the specified file name and path.
            /// </summary>
            /// <param name="fileNamePath">The file name and path of the instrument.</param>
            public static IInspectionDefinitionsTaskSource Open(string fileNamePath) => new InspectionSource(fileNamePath);

            /// <summary>
            /// Asynchronously reads a collection of inspection definitions from an instrument.
            /// </summary>
            /// <param name="fileNamePath">The file name and path of the instrument.</param>
            public static async Task<IEnumerable<CustomInspection>> ReadAsync(string fileNamePath) {
                using var inspectionDefinitionsTaskSource = Channel.Indf.Open(fileNamePath);
                return await inspectionDefinitionsTaskSource.DownloadInspectionsAsync();
            }

            /// <summary>
            /// Asynchronously writes a collection of inspection definitions to an instrument.
            /// </summary>
            /// <param name="inspections">The collection of inspection definitions.</param>
            /// <param name="fileNamePath">The file name and path of the instrument.</param>
            /// <param name="cancellationToken">A cancellation token, if specified, to allow the task operation to be cancelled.</param>
            public static async Task WriteAsync(IEnumerable<CustomInspection> inspections, string fileNamePath, System.Threading.CancellationToken? cancellationToken = null) {
                using var inspectionDefinitionsTaskSource = Channel.Indf.Open(fileNamePath);
                await inspectionDefinitionsTaskSource.UploadInspectionsAsync(inspections);
            }
        }
    }
}
