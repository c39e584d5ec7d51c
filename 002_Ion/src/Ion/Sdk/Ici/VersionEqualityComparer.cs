using System;
using System.Collections.Generic;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// Defines class that provides methods to campare two version control instance
    /// </summary>
    public sealed class VersionEqualityComparer : EqualityComparer<VersionInfo>
    {
        /// <summary>
        /// Determines version control equality 
        /// </summary>
        /// <param name="x">Version control instance</param>
        /// <param name="y">Version control instance</param>
        /// <returns>true if instances are equal, otherwise false</returns>
        public override bool Equals(VersionInfo x, VersionInfo y)
        {
            var result = x.Major == y.Major &&
                x.Minor == y.Minor &&
                x.Patch == y.Patch;
            return result;
        }

        /// <summary>
        /// Gets hashcode
        /// </summary>
        /// <param name="obj">version control instance</param>
        /// <returns>hashcode</returns>
        public override int GetHashCode(VersionInfo obj)
        {
            var key = String.Format("{0}.{1}.{2}", obj.Major, obj.Minor, obj.Patch);
            return key.GetHashCode();
        }
    }
}
