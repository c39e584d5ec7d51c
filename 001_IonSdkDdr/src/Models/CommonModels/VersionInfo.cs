/*
 * Named entry that holds a version string alongside Model's Id.
 */
namespace Ion.Sdk.Ddr.Models.CommonModels
{
    using System.Diagnostics;
    using Ion.Sdk.Ddr.Models.Base;

    [DebuggerDisplay("VersionInfo: Id = {Id}; Name = {Name}")]
    public class VersionInfo : Model
    {
        public string Version { get; set; }
    }
}
