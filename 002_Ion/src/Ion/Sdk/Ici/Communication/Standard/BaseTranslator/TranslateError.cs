/*
 * Holds one translation failure: an error kind, an optional exception, notes and the failing line
 * text. The two value constructors differ only in whether an exception is kept, and the
 * parameterless one leaves every property at its default.
 */
using Ion.Sdk.Ici.Communication.Standard.MI3102.Translator;
using System;

namespace Ion.Sdk.Ici.Communication.Standard.BaseTranslator
{
    internal class TranslateError
    {
        public TranslateError() { }

        public TranslateError(TranslateErrors err, Exception ex, string notes = null, string errorLine = null)
        {
            Error = err;
            Exception = ex;
            Notes = notes;
            ErrorLineText = errorLine;
        }

        public TranslateError(TranslateErrors err, string notes = null, string errorLine = null)
        {
            Error = err;
            Exception = null;
            Notes = notes;
            ErrorLineText = errorLine;
        }

        public Exception Exception { get; set; }

        public string Notes { get; set; }
        /// <summary>
        /// No constructor sets Context, so it stays null unless assigned afterwards.
        /// </summary>
        public string Context { get; set; }

        public TranslateErrors Error { get; set; }

        public string ErrorLineText { get; set; }
    }
}
