using System;
using System.Collections.Generic;

namespace Ion.Sdk.Ici.Communication.Standard.BaseTranslator
{
    /// <summary>
    /// Thrown when a translator finds errors in the data it compiles or decompiles; carries those errors.
    /// </summary>
    internal class TranslateException : Exception
    {
        public IReadOnlyList<TranslateError> Errors { get; }

        public TranslateException(string message, IEnumerable<TranslateError> errors = null) : base(message)
        {
            Errors = new List<TranslateError>(errors ?? new TranslateError[0]);
        }

        public TranslateException(string message, Exception innerException) : base(message, innerException)
        {
            Errors = new List<TranslateError>();
        }
    }
}
