/*
 * Wraps a full file path and derives its file name and directory by splitting at the last slash or
 * backslash.
 */
using System.IO;

namespace Ion.Sdk.Ici.Data.Projects
{
    internal class IciProjectInfo : IciDataObject<IciProjectInfo>
    {
        private string fullPath;

        /// <summary>
        /// For "a/b/c.prj" the last separator is at 3, giving "c.prj". With no separator, -1 + 1 =
        /// 0 returns the whole string.
        /// </summary>
        public string Name => fullPath?.Substring(fullPath.LastIndexOfAny(new[] { '\\', '/' }) + 1);

        /// <summary>
        /// Max(0, …) turns a missing separator (-1) into length 0, giving an empty Directory.
        /// </summary>
        internal string Directory => fullPath?.Substring(0, System.Math.Max(0, fullPath.LastIndexOfAny(new[] { '\\', '/' })));

        internal string FullPath => fullPath;

        public override IciProjectInfo Copy()
        {
            return new IciProjectInfo(fullPath);
        }

        private IciProjectInfo(string fullPath)
        {
            this.fullPath = fullPath;
        }

        internal static IciProjectInfo CreateFrom(string fullPath)
        {
            return new IciProjectInfo(fullPath);
        }
    }
}
