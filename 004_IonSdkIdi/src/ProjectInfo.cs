using System.IO;

namespace Ion.Sdk.Idi
{
    class ProjectInfo
    {
        private string fullPath;

        public string Name
        {
            get
            {
                // The instrument's paths are '\'-separated, whatever the host's separator.
                return fullPath?.Substring(fullPath.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            }
        }

        internal string Directory
        {
            get { return fullPath?.Substring(0, System.Math.Max(0, fullPath.LastIndexOfAny(new[] { '\\', '/' }))); }
        }

        /// <summary>
        /// Project file name including full path.
        /// </summary>
        internal string FullPath => fullPath;

        public ProjectInfo(string absoluteFileName)
        {
            this.fullPath = absoluteFileName;
        }
    }
}
