/*
 * Describes a file on the instrument by name, folder path, type and size, with FullPath joined by
 * IppUtility.Paths.Combine and shown in the debugger.
 */
using System.IO;

namespace Ion.Sdk.Ici.Communication.Ipp
{
    [System.Diagnostics.DebuggerDisplay("{FullPath}")]
    internal class IppFileInfo
    {
        private string name;
        private string path;
        private long size;
        private IppFileType type;

        public string Name => this.name;
        public string Path => this.path;
        public string FullPath => IppUtility.Paths.Combine(this.path, this.name);
        public long Size => size;
        public IppFileType FileType => this.type;

        /// <summary>
        /// Size defaults to 0 when the caller does not pass it.
        /// </summary>
        public IppFileInfo(string name, string path, IppFileType type, long size = 0)
        {
            this.name = name;
            this.path = path;
            this.type = type;
            this.size = size;
        }
    }
}
