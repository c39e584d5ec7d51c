using System;
using System.Xml.Serialization;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Framework.Mapper;
using System.Threading.Tasks;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Caching.Memory;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// A quick class for holding information about an AutoSequenceGroup file attached to a part
    /// </summary>
    [DebuggerDisplay("AutoSequenceGroupInfo: {" + nameof(Name) + "}")]
    public class AutoSequenceGroupInfo : ICloneable, IObjectInitializer<IciAutoSequenceGroupInfo>
    {
        [Map(Property = nameof(Name), Source = "FullPath")]
        private string fullPath;

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                // Only the last path segment is returned, so "C:\parts\g1.asg" gives "g1.asg". A
                // null path gives null.
                return fullPath?.Substring(fullPath.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            } // Name
        } // Name property

        /// <summary>
        /// Prevents a default instance of the <see cref="AutoSequenceGroupInfo"/> class from being created.
        /// </summary>
        internal AutoSequenceGroupInfo() { }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Strings are immutable, so sharing fullPath leaves the clone fully independent.
            return new AutoSequenceGroupInfo() { fullPath = fullPath };
        } // Clone method

        IciAutoSequenceGroupInfo IObjectInitializer<IciAutoSequenceGroupInfo>.ToObject()
        {
            return IciAutoSequenceGroupInfo.CreateFrom(fullPath);
        }

        Task<IciAutoSequenceGroupInfo> IObjectInitializer<IciAutoSequenceGroupInfo>.ToObjectAsync()
        {
            // CreateFrom runs synchronously, so any exception it throws surfaces at the call
            // rather than inside the returned task.
            return Task.FromResult(IciAutoSequenceGroupInfo.CreateFrom(fullPath));
        }

        object IObjectInitializer<IciAutoSequenceGroupInfo>.From(IciAutoSequenceGroupInfo a, params object[] b)
        {
            // Fills this instance from a through the mapper instead of building a new one. Extra
            // arguments in b are not used.
            return Map<IdiContext>.From(a).To<AutoSequenceGroupInfo>(this);
        }

        Task<object> IObjectInitializer<IciAutoSequenceGroupInfo>.FromAsync(IciAutoSequenceGroupInfo a, params object[] b)
        {
            return Task.FromResult<object>(Map<IdiContext>.From(a).To<AutoSequenceGroupInfo>(this));
        }
    } // AutoSequenceGroupInfo class

} // Ion.Sdk.Idi namespace
