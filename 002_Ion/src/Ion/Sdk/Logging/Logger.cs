using System;
using Serilog;

namespace Ion.Sdk.Logging
{
    /// <summary>
    /// A thin source of Serilog loggers: hands on to the logger configured in <see cref="Log.Logger"/>.
    /// </summary>
    internal sealed class Logger
    {
        public ILogger ForContext<T>() => Log.Logger.ForContext<T>();

        public ILogger ForContext(Type type) => Log.Logger.ForContext(type);

        public ILogger ForContextMember(Type type, string member = null) => Log.Logger.ForContextMember(type, member);
    }

    internal static class LoggerExtensions
    {
        public static ILogger ForContextMember(this ILogger logger, Type type, string member = null) =>
            logger.ForContext(type).ForContext("Member", member);

        public static ILogger ForContextMember<T>(this ILogger logger, string member = null) =>
            logger.ForContextMember(typeof(T), member);
    }
}
