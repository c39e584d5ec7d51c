/*
 * Exposes the interpreter's message format strings as static properties. Each property looks up
 * the entry of its own name in the embedded resource set Ion.Sdk.Ubasic.Properties.Resources of
 * this assembly.
 */
using System.Resources;

namespace Ion.Sdk.Ubasic.Properties
{
    /// <summary>
    /// Accessor of the format strings in Resources.resx.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Created once for the type. Lookups use the current UI culture and fall back to the
        /// neutral resources.
        /// </summary>
        private static readonly ResourceManager ResourceManager = new ResourceManager("Ion.Sdk.Ubasic.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// Each read does a fresh lookup, and GetString returns null when no entry has that name.
        /// </summary>
        internal static string Interpreter_DebugDumpTokens_Token => ResourceManager.GetString(nameof(Interpreter_DebugDumpTokens_Token));
        internal static string Interpreter_DebugDumpTokens_Prefix => ResourceManager.GetString(nameof(Interpreter_DebugDumpTokens_Prefix));
        internal static string Interpreter_DebugDumpTokens_Separator => ResourceManager.GetString(nameof(Interpreter_DebugDumpTokens_Separator));
        internal static string TokenList_EatToken_Token => ResourceManager.GetString(nameof(TokenList_EatToken_Token));
        internal static string TokenList_EatToken_was_expected => ResourceManager.GetString(nameof(TokenList_EatToken_was_expected));
        internal static string Interpreter_GenerateStatements_DetailText => ResourceManager.GetString(nameof(Interpreter_GenerateStatements_DetailText));
        internal static string Interpreter_GenerateStatements_Message => ResourceManager.GetString(nameof(Interpreter_GenerateStatements_Message));
    }
}
