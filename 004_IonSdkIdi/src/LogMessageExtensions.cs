namespace Ion.Sdk.Idi
{
   using System;

   /// <summary>
   /// Provides extension methods for the <see cref="ILogMessage"/> type.
   /// </summary>
   public static class LogMessageExtensions
   {
      /// <summary>
      /// Determines wether the log message is a CANVAS pages error.
      /// </summary>
      /// <param name="logMessage">The log message.</param>
      /// <returns><c>true</c> if the log message is a CANVAS pages error; otherwise, <c>false</c>.</returns>
      public static bool IsPagesError(this ILogMessage logMessage)
      {
         return String.Compare(logMessage.Type, LogMessageType.PAGES_ERROR, StringComparison.OrdinalIgnoreCase) == 0;
      }
   }
}
