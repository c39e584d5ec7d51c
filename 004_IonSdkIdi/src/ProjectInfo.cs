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
                return Path.GetFileName(fullPath);
            }
        }

        internal string Directory
        {
            get { return Path.GetDirectoryName(fullPath); }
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
