using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// Contains Ion Sdk library version control information.
    /// </summary>
    public sealed class VersionInfo : IComparable
    {
        /// <summary>
        /// Regular expression pattern
        /// </summary>
        static readonly Regex versionPattern = new Regex(@"^((\d+)(?:\.(\d+))?(?:\.(\d+))?)(?:\.\d+)?$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Gets major version
        /// </summary>
        [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Int32 Major { get; private set; }

        /// <summary>
        /// Gets minor version
        /// </summary>
        [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Int32 Minor { get; private set; }

        /// <summary>
        /// Gets revision version
        /// </summary>
        [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Int32 Patch { get; private set; }

        /// <summary>
        /// Returns string represetion of reviison 
        /// </summary>
        /// <returns>String represetion of reviison </returns>
        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}", Major, Minor, Patch);
        }
#pragma warning disable SA1201 // Elements should appear in the correct order
        /// <summary>
        /// Compares current version against other version.
        /// </summary>
        /// <param name="obj">The other version.</param>
        /// <returns>Returns -1 current if current version is less recent than other version; 
        /// 0 if versions are equal; 1 if current version is more recent than other version.</returns>
        public int CompareTo(object obj)
#pragma warning restore SA1201 // Elements should appear in the correct order
        {
            if (obj == null)
            {
                return 1;
            }

            if (!(obj is VersionInfo))
            {
                throw new ArgumentException();
            }

            var version = (VersionInfo)obj;

            if (this.Major > version.Major)
            {
                return 1;
            }

            if (this.Major < version.Major)
            {
                return -1;
            }

            if (this.Minor > version.Minor)
            {
                return 1;
            }

            if (this.Minor < version.Minor)
            {
                return -1;
            }

            if (this.Patch > version.Patch)
            {
                return 1;
            }

            if (this.Patch < version.Patch)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Parse a version string to version control instance.
        /// </summary>
        /// <param name="versionString">Version string to parse. For example, '1.0.0', '1.0.0.0' or '1'.</param>
        /// <returns>Version control instance. If version string cannot be parsed, returns null.</returns>
        public static VersionInfo Parse(string versionString)
        {
            if (!versionPattern.IsMatch(versionString))
            {
                return null;
            }

            var match = versionPattern.Match(versionString);

            var version = new VersionInfo
            {
                Major = Convert.ToInt32(match.Groups[2].Value),
                Minor = string.IsNullOrEmpty(match.Groups[3].Value) ? 0 : Convert.ToInt32(match.Groups[3].Value),
                Patch = string.IsNullOrEmpty(match.Groups[4].Value) ? 0 : Convert.ToInt32(match.Groups[4].Value)
            };

            return version;
        }
    }
}
