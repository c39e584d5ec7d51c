using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace Ion.Sdk.Ici.Data.Projects
{
    /// <summary>
    /// A named file of a project, found by its name and relative path; its bytes are read from a buffer, a file or
    /// a zip archive entry.
    /// </summary>
    internal abstract class IciProjectResource : IciDataObject<IciProjectResource>, IResource
    {
        public string Name { get; }

        public string RelativePath { get; }

        public abstract long Length { get; }

        protected IciProjectResource(string name, string relativePath)
        {
            Name = name;
            RelativePath = relativePath;
        }

        public abstract byte[] Read();

        public abstract Task<byte[]> ReadAsync();

        /// <summary>
        /// Bytes held in memory.
        /// </summary>
        internal class Buffer : IciProjectResource
        {
            private readonly byte[] data;

            public Buffer(string name, string relativePath, byte[] data)
                : base(name, relativePath)
            {
                this.data = data;
            }

            public override long Length => data.Length;

            public override byte[] Read() => data;

            public override Task<byte[]> ReadAsync() => Task.FromResult(data);

            /// <summary>
            /// The copy holds its own array.
            /// </summary>
            public override IciProjectResource Copy() => new Buffer(Name, RelativePath, (byte[])data.Clone());
        }

        /// <summary>
        /// A file on disk, read on each request.
        /// </summary>
        internal class File : IciProjectResource
        {
            public FileInfo FileInfo { get; }

            public File(string name, string relativePath, FileInfo fileInfo)
                : base(name, relativePath)
            {
                FileInfo = fileInfo;
            }

            public override long Length => FileInfo.Length;

            public override byte[] Read() => System.IO.File.ReadAllBytes(FileInfo.FullName);

            public override Task<byte[]> ReadAsync() => System.IO.File.ReadAllBytesAsync(FileInfo.FullName);

            public override IciProjectResource Copy() => new File(Name, RelativePath, new FileInfo(FileInfo.FullName));
        }

        /// <summary>
        /// An entry of a zip archive on disk; named by the entry's file name and relative to the entry's folder.
        /// Each read opens the archive again, so the archive need not stay open.
        /// </summary>
        internal class ZipEntry : IciProjectResource
        {
            private readonly string zipPath;

            private readonly string entryName;

            public ZipEntry(string zipPath, ZipArchiveEntry entry)
                : this(zipPath, entry.FullName, entry.Length)
            {
            }

            private ZipEntry(string zipPath, string entryName, long length)
                : base(Path.GetFileName(entryName), Path.GetDirectoryName(entryName))
            {
                this.zipPath = zipPath;
                this.entryName = entryName;
                Length = length;
            }

            public override long Length { get; }

            public override byte[] Read()
            {
                using (var archive = ZipFile.OpenRead(zipPath))
                using (var stream = archive.GetEntry(entryName).Open())
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }

            public override async Task<byte[]> ReadAsync()
            {
                using (var archive = ZipFile.OpenRead(zipPath))
                using (var stream = archive.GetEntry(entryName).Open())
                using (var memory = new MemoryStream())
                {
                    await stream.CopyToAsync(memory);
                    return memory.ToArray();
                }
            }

            public override IciProjectResource Copy() => new ZipEntry(zipPath, entryName, Length);
        }
    }
}
