/*
 * Exposes fixed distributor identification values as read-only static properties, with the backing
 * fields hidden from debugger variable views.
 */
namespace Ion.Sdk.Ici
{
    using System.Diagnostics;

    /// <summary>
    /// Identifying information for a distributor.
    /// </summary>
    public static class DealerInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly string _name = "DrareRio";

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly string _defaultHttpUpdateRepositoryBaseUrl = "http://update.drarerio.com";

        /// <summary>
        /// Id is a constant expression with no backing field.
        /// </summary>
        public static int Id => 0;

        public static string Name => _name;

        public static string DefaultHttpUpdateRepositoryBaseUrl => _defaultHttpUpdateRepositoryBaseUrl;
    }
}
