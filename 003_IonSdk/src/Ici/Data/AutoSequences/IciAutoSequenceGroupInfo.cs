/*
 * Wraps the path of a group and derives its name and directory from the last '\' or '/' in it. The
 * only way to create one is through CreateFrom, and Copy wraps the same path again.
 */
using System.IO;

namespace Ion.Sdk.Ici.Data.AutoSequences {
    class IciAutoSequenceGroupInfo : IciDataObject<IciAutoSequenceGroupInfo> {
        private readonly string fullPath;

        /// <summary>
        /// The name is the text after the last separator, for example "a/b\c.x" gives "c.x". With
        /// no separator the index is -1, so the whole path is returned. A null path gives null.
        /// </summary>
        public string Name => fullPath?.Substring(fullPath.LastIndexOfAny(new[] { '\\', '/' }) + 1);
        /// <summary>
        /// The directory is the text before the last separator, for example "a/b\c.x" gives "a/b".
        /// With no separator, Max turns -1 into 0, which gives an empty string.
        /// </summary>
        internal string Directory => fullPath?.Substring(0, System.Math.Max(0, fullPath.LastIndexOfAny(new[] { '\\', '/' })));
        internal string FullPath => fullPath;

        public override IciAutoSequenceGroupInfo Copy() { return new IciAutoSequenceGroupInfo(fullPath); }

        private IciAutoSequenceGroupInfo(string path) {
            fullPath = path;
        }

        internal static IciAutoSequenceGroupInfo CreateFrom(string path) {
            return new IciAutoSequenceGroupInfo(path);
        }
    }
}
