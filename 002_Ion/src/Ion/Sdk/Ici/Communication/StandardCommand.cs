/*
 * A command that also carries a text encoding, an optional reply check and whether a reply is
 * expected. The constructors differ only in whether the encoding is passed (otherwise UTF-8); both
 * default to waiting for an answer with no reply check.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace Ion.Sdk.Ici.Communication
{
    internal class StandardCommand : Command
    {
        Encoding Encoding = Encoding.UTF8;
        /// <summary>
        /// Predicate over reply lines; null when none is given.
        /// </summary>
        private Func<IEnumerable<string>, bool> checkForProperReplyMethod;
        bool waitForAnswer = true;

        public Func<IEnumerable<string>, bool> CheckForProperReplyMethod => checkForProperReplyMethod;
        public bool WaitForAnswer => waitForAnswer;


        public StandardCommand(string name, Encoding encoding, string parameters = null, Func<IEnumerable<string>, bool> checkForProperReplyMethod = null, bool waitForAnswer = true)
            : base(name, parameters)
        {
            this.checkForProperReplyMethod = checkForProperReplyMethod;
            Encoding = encoding;
            this.waitForAnswer = waitForAnswer;
        }

        public StandardCommand(string name, string parameters = null, Func<IEnumerable<string>, bool> checkForProperReplyMethod = null, bool waitForAnswer = true)
            : base(name, parameters)
        {
            this.checkForProperReplyMethod = checkForProperReplyMethod;
            Encoding = Encoding.UTF8;
            this.waitForAnswer = waitForAnswer;
        }
    }
}
