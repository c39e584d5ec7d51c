/*
 * Disposable source that downloads and uploads custom inspection definitions as asynchronous
 * tasks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ion.Sdk.Ici
{
    public interface IInspectionDefinitionsTaskSource : IDisposable
    {
        Task<IEnumerable<Ion.Sdk.Idi.CustomInspection>> DownloadInspectionsAsync();

        Task UploadInspectionsAsync(IEnumerable<Ion.Sdk.Idi.CustomInspection> inspections);
    }
}
