/*
 * Message texts for fuse configuration errors, written as composite format strings whose {0} and
 * {1} items the caller fills in.
 */
namespace Ion.Sdk.Ddr.Resources
{
    /// <summary>
    /// Messages of the fuse configuration.
    /// </summary>
    internal static class Idi
    {
        public const string ExceptionNoSection = "The fuse config section is empty.";
        public const string ExceptionMissingType = "The fuse config type {0} is missing.";
        public const string ExceptionValueType = "The fuse config value type {0} does not match {1}.";
        public const string ExceptionValueAssociation = "The fuse config value association {0} does not match {1}.";
        /// <summary>
        /// The expected count goes in {0} and the given count in {1}.
        /// </summary>
        public const string ExceptionValueCount = "The fuse config expects {0} values, but {1} are given.";
    }
}
