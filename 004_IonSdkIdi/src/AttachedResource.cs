/*
 * Wraps a project resource so that its bytes come from one of three backings: a file on disk, an
 * in-memory byte array, or an existing project resource such as a zip entry. Each backing reads
 * its bytes only when Read or ReadAsync is called. Conversion in both directions goes through
 * IObjectInitializer: the non-generic members dispatch on the runtime kind to the nested class's
 * typed implementation, and Init copies the name and path. Resource constraints act on the wrapper
 * through ITarget. Each applied constraint stores replacement bytes in dataOverride and records
 * its type, and Read returns the override instead of the backing data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Ion.Sdk.Ici.Data.Projects;
using static Ion.Sdk.Ici.Data.Projects.ResourceConstraint;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// A wrapper around an <see cref="IciProjectResource"/> that abstracts the underlying data source,
    /// reading the data from it only when it is requested.
    /// It is identified by the <see cref="IciProjectResource"/>'s name and relative path.
    /// </summary>
    public abstract class AttachedResource
        : IObjectInitializer<IciProjectResource>, IResource, ITarget
    {
        /// <summary>
        /// Shared by every instance and applied in list order by ApplyConstraints, so a later
        /// constraint's replacement data overwrites an earlier one's.
        /// </summary>
        private static readonly List<ResourceConstraint> Constraints = new List<ResourceConstraint>
        {
            new ImageExactSize(),
        };

        public class File
            : AttachedResource, IObjectInitializer<IciProjectResource.File>
        {
            public FileInfo FileInfo { get; private set; }

            public override long Length => FileInfo.Length;

            /// <summary>
            /// A File whose path no longer exists on disk reports itself as virtual instead of
            /// failing here.
            /// </summary>
            public override bool IsVirtual => !System.IO.File.Exists(FileInfo.FullName);

            /// <summary>
            /// Parameterless constructor used by the factory paths, which set Name, RelativePath
            /// and FileInfo afterwards through From or FromAsync.
            /// </summary>
            internal File() { }

            public File(string name, string relativePath, FileInfo file)
                : base(name, relativePath)
            {
                if (file == null)
                    throw new ArgumentNullException(nameof(file));

                FileInfo = file;
            }
            
            protected override byte[] ReadData() => System.IO.File.ReadAllBytes(FileInfo.FullName);

            protected override async Task<byte[]> ReadDataAsync()
            {
                // The buffer is sized from the stream's length when it is opened, so the file is
                // read with one allocation of its full size.
                using (var stream = new FileStream(FileInfo.FullName, FileMode.Open, FileAccess.Read))
                {
                    var buffer = new byte[stream.Length];

                    await stream.ReadAsync(buffer, 0, buffer.Length);

                    return buffer;
                }
            }

            IciProjectResource.File IObjectInitializer<IciProjectResource.File>.ToObject() =>
                new IciProjectResource.File(Name, RelativePath, FileInfo);
            Task<IciProjectResource.File> IObjectInitializer<IciProjectResource.File>.ToObjectAsync() =>
                Task.FromResult(new IciProjectResource.File(Name, RelativePath, FileInfo));

            /// <summary>
            /// Copies identity through Init and shares the source's FileInfo; no bytes are read
            /// until Read is called.
            /// </summary>
            object IObjectInitializer<IciProjectResource.File>.From(IciProjectResource.File source, params object[] parameters)
            {
                Init(this, source);

                FileInfo = source.FileInfo;

                return this;
            }
            Task<object> IObjectInitializer<IciProjectResource.File>.FromAsync(IciProjectResource.File source, params object[] parameters)
            {
                Init(this, source);

                FileInfo = source.FileInfo;

                return Task.FromResult<object>(this);
            }
        }

        public class Buffer : AttachedResource, IObjectInitializer<IciProjectResource.Buffer>
        {
            /// <summary>
            /// Holds the whole payload in memory; an empty array makes the resource virtual, while
            /// null is rejected by the public constructor.
            /// </summary>
            private byte[] data;

            public override long Length => data.Length;
            public override bool IsVirtual => data.Length < 1;
            internal Buffer() { }
            public Buffer(string name, string relativePath, byte[] data)
                : base(name, relativePath)
            {
                if (data == null)
                    throw new ArgumentNullException(nameof(data));

                this.data = data;
            }

            protected override byte[] ReadData() => data;
            protected override Task<byte[]> ReadDataAsync() => Task.FromResult(data);

            IciProjectResource.Buffer IObjectInitializer<IciProjectResource.Buffer>.ToObject() =>
                new IciProjectResource.Buffer(Name, RelativePath, data);
            Task<IciProjectResource.Buffer> IObjectInitializer<IciProjectResource.Buffer>.ToObjectAsync() =>
                Task.FromResult(new IciProjectResource.Buffer(Name, RelativePath, data));

            object IObjectInitializer<IciProjectResource.Buffer>.From(IciProjectResource.Buffer source, params object[] parameters)
            {
                Init(this, source);

                // Unlike File and ZipEntry, initialization reads the source's bytes eagerly, so
                // later changes to the source are not seen.
                data = ((IciProjectResource)source).Read();

                return this;
            }
            async Task<object> IObjectInitializer<IciProjectResource.Buffer>.FromAsync(IciProjectResource.Buffer source, params object[] parameters)
            {
                Init(this, source);

                data = await ((IciProjectResource)source).ReadAsync();

                return this;
            }
        }
        public class ZipEntry : AttachedResource, IObjectInitializer<IciProjectResource.ZipEntry>
        {
            /// <summary>
            /// Keeps a reference to the source resource itself and delegates Length and every read
            /// to it, so data is pulled from it on each call.
            /// </summary>
            private IciProjectResource zipEntry;

            public override long Length => zipEntry.Length;

            public override bool IsVirtual => false;
            internal ZipEntry() { }
            protected override byte[] ReadData() => zipEntry.Read();
            protected override Task<byte[]> ReadDataAsync() => zipEntry.ReadAsync();

            object IObjectInitializer<IciProjectResource.ZipEntry>.From(IciProjectResource.ZipEntry source, params object[] parameters)
            {
                Init(this, source);

                zipEntry = source;

                return this;
            }

            Task<object> IObjectInitializer<IciProjectResource.ZipEntry>.FromAsync(IciProjectResource.ZipEntry source, params object[] parameters)
            {
                Init(this, source);

                zipEntry = source;

                return Task.FromResult<object>(this);
            }

            /// <summary>
            /// Returns a Copy of the held resource rather than the instance itself, so the caller
            /// gets a separate object.
            /// </summary>
            IciProjectResource.ZipEntry IObjectInitializer<IciProjectResource.ZipEntry>.ToObject() =>
                (IciProjectResource.ZipEntry)zipEntry.Copy();
            Task<IciProjectResource.ZipEntry> IObjectInitializer<IciProjectResource.ZipEntry>.ToObjectAsync() =>
                Task.FromResult((IciProjectResource.ZipEntry)zipEntry.Copy());
        }

        /// <summary>
        /// The overriden data.
        /// </summary>
        private byte[] dataOverride;

        /// <summary>
        /// Records each constraint type applied to this resource, one entry per type. Init does not
        /// clear it, so re-initialized resources keep their earlier entries.
        /// </summary>
        private readonly HashSet<Type> appliedConstraints = new HashSet<Type>();

        protected internal AttachedResource() { }
        protected AttachedResource(string name, string relativePath)
        {
            Name = name;
            RelativePath = relativePath;
        }

        public string Name { get; private set; }
        public string RelativePath { get; private set; }
        /// <summary>
        /// Both slash kinds are normalized to the platform separator. For example, RelativePath
        /// "img/icons" and Name "a.png" give "img\icons\a.png" on Windows.
        /// </summary>
        public string FullName => Path.Combine(RelativePath, Name).Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar);
        public abstract long Length { get; }
        public abstract bool IsVirtual { get; }

        protected abstract byte[] ReadData();
        protected abstract Task<byte[]> ReadDataAsync();

        /// <summary>
        /// Reads the associated data, overridden with constraints present.
        /// </summary>
        /// <returns>The overriden data, otherwise the associated data.</returns>
        public virtual byte[] Read()
        {
            return dataOverride ?? ReadData();
        }

        /// <summary>
        /// Reads the associated data asynchronously, overridden with constraints present.
        /// </summary>
        /// <returns>The overriden data, otherwise the associated data.</returns>
        public virtual Task<byte[]> ReadAsync()
        {
            // Mirrors Read: an existing override is wrapped in a completed task, so no I/O
            // happens.
            return dataOverride is null ? ReadDataAsync() : Task.FromResult(dataOverride);
        }

        internal void ApplyConstraints() => ApplyConstraints(this);

        /// <summary>
        /// Each nested class implements its typed interface, so the first three arms cover File,
        /// ZipEntry and Buffer. Any other subclass falls back to a Buffer snapshot of its current
        /// data, including any override.
        /// </summary>
        IciProjectResource IObjectInitializer<IciProjectResource>.ToObject() =>
            this switch
            {
                IObjectInitializer<IciProjectResource.File> file => file.ToObject(),
                IObjectInitializer<IciProjectResource.ZipEntry> zipEntry => zipEntry.ToObject(),
                IObjectInitializer<IciProjectResource.Buffer> buffer => buffer.ToObject(),
                _ => new IciProjectResource.Buffer(Name, RelativePath, Read())
            };
        async Task<IciProjectResource> IObjectInitializer<IciProjectResource>.ToObjectAsync() =>
            this switch
            {
                IObjectInitializer<IciProjectResource.File> file => await file.ToObjectAsync(),
                IObjectInitializer<IciProjectResource.ZipEntry> zipEntry => await zipEntry.ToObjectAsync(),
                IObjectInitializer<IciProjectResource.Buffer> buffer => await buffer.ToObjectAsync(),
                _ => new IciProjectResource.Buffer(Name, RelativePath, (await ReadAsync())),
            };
        /// <summary>
        /// The source is cast with as, so it must be the same kind as this instance. A mismatched
        /// source becomes null, and Init then throws when it reads the name from it.
        /// </summary>
        object IObjectInitializer<IciProjectResource>.From(IciProjectResource source, params object[] parameters) =>
            (object)this switch
            {
                File file => file.From((source as IciProjectResource.File)),
                ZipEntry zipEntry => zipEntry.From((source as IciProjectResource.ZipEntry)),
                Buffer buffer => (object)buffer.From((source as IciProjectResource.Buffer)),
                _ => null
            };
        /// <summary>
        /// Unlike the synchronous version, every kind other than File and ZipEntry is treated as a
        /// Buffer here.
        /// </summary>
        async Task<object> IObjectInitializer<IciProjectResource>.FromAsync(IciProjectResource source, params object[] parameters) =>
            (object)this switch
            {
                File file => (object)await file.FromAsync((source as IciProjectResource.File)),
                ZipEntry zipEntry => (object)await zipEntry.FromAsync((source as IciProjectResource.ZipEntry)),
                _ => (object)await (this as Buffer).FromAsync((source as IciProjectResource.Buffer)),
            };

        IEnumerable<Type> ITarget.GetAppliedConstraints() => appliedConstraints;
        bool ITarget.WasApplied<TConstraint>() => appliedConstraints.Contains(typeof(TConstraint));
        /// <summary>
        /// Overwrites any earlier override, so after several constraints the last applied data is
        /// what Read returns.
        /// </summary>
        void ITarget.Apply<TConstraint>(byte[] data)
        {
            dataOverride = data;

            var type = typeof(TConstraint);

            if (!appliedConstraints.Contains(type))
                appliedConstraints.Add(type);
        }
        /// <summary>
        /// Does the same as Apply and completes synchronously; no work is awaited.
        /// </summary>
        Task ITarget.ApplyAsync<TConstraint>(byte[] data)
        {
            dataOverride = data;

            var type = typeof(TConstraint);

            if (!appliedConstraints.Contains(type))
                appliedConstraints.Add(type);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Clearing dataOverride makes a reused instance read from its new source instead of bytes
        /// left by constraints on the old one.
        /// </summary>
        internal static void Init(AttachedResource a, IciProjectResource b)
        {
            a.Name = b.Name;
            a.RelativePath = b.RelativePath;
            a.dataOverride = null;
        }

        /// <summary>
        /// Picks the wrapper that matches the source's runtime kind and initializes it from that
        /// source. Any other kind is read immediately into a new Buffer with the same name and
        /// path.
        /// </summary>
        internal static AttachedResource From(IciProjectResource a) =>
            a switch
            {
                IciProjectResource.File file => new File().From(file),
                IciProjectResource.Buffer buffer => new Buffer().From(buffer),
                IciProjectResource.ZipEntry zipEntry => new ZipEntry().From(zipEntry),
                _ => new Buffer(a.Name, a.RelativePath, a.Read()),
            };
        /// <summary>
        /// Asynchronous counterpart of From, with the same mapping; the fallback awaits the
        /// source's ReadAsync before building the Buffer.
        /// </summary>
        internal static async Task<AttachedResource> FromAsync(IciProjectResource a) =>
            a switch
            {
                IciProjectResource.File file => await new File().FromAsync(file),
                IciProjectResource.Buffer buffer => await new Buffer().FromAsync(buffer),
                IciProjectResource.ZipEntry zipEntry => await new ZipEntry().FromAsync(zipEntry),
                _ => new Buffer(a.Name, a.RelativePath, (await a.ReadAsync())),
            };

        private static void ApplyConstraints(AttachedResource a)
        {
            // The global switch turns off every constraint at once; the resource then keeps its
            // unmodified data and an unchanged applied set.
            if (ResourceConstraint.ConstraintsDisabled)
                return;

            var resource = a;

            // Each constraint receives the resource as its target and can call back into
            // ITarget.Apply to replace the data.
            Constraints.ForEach(c => c.Apply(resource));
        }
        private static async Task ApplyConstraintsAsync(AttachedResource a)
        {
            if (ResourceConstraint.ConstraintsDisabled)
                return;

            // Constraints are awaited one at a time in list order, so each one runs after the
            // previous constraint's data has been stored.
            foreach (var c in Constraints)
                await c.ApplyAsync(a);
        }
    }
}
