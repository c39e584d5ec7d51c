using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ion.Sdk.Ipp
{
    /// <summary>
    /// IPP package that contains a text.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Uses the "Standard" communication.
    /// </para>
    /// </remarks>
    internal class TextualIppPackage : IIppPackage
    {
        /// <summary>
        /// Characters, indicating end of line.
        /// </summary>
        public static readonly char[] PossibleLineTerminators = new char[] { '\n', '\r' };

        /// <summary>
        /// Line terminator of the device console.
        /// </summary>
        public const char StandardLineTerminator = '\r';

        /// <summary>
        /// Writes a text without line terminators.
        /// </summary>
        private void SetContent(string text, Encoding encoding)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            StringBuilder buffer = new StringBuilder(text.Length);

            for (int index = 0; index < text.Length; index++)
            {
                char ch = text[index];

                if (PossibleLineTerminators.All(t => t != ch))
                {
                    buffer.Append(ch);
                }
            }
            string content = buffer.ToString();
            
            if (string.IsNullOrEmpty(content))
            {
                return;
            }

            this.content.AddRange(encoding.GetBytes(content));
        }

        #region Public Members

       
        /// <summary>
        /// Indicates that the package requires acknowledge.
        /// </summary>
        /// <remarks>
        /// <c>Text</c> package does not support acknowledges.
        /// </remarks>
        public bool DemandAcknowledge
        {
            get { return false; }
        }

        /// <summary>
        /// Indicates (for the receiving side) that the answer is expected.
        /// </summary>
        public bool WaitForAnswer
        {
            get
            {
                return waitForAnswer;
            }
        }

        /// <summary>
        /// Gets the data, representing the package.
        /// </summary>
        public byte[] Serialize()
        {
            if (content.LastIndexOf((byte)StandardLineTerminator) < (content.Count - 1))
            {
                content.Add((byte)StandardLineTerminator);
            }
            return content.ToArray();
        }
        
        #endregion

        private bool waitForAnswer;
        private List<byte> content = new List<byte>();

        public TextualIppPackage(string text, Encoding encoding, bool waitForAnswer = false)
        {
            this.waitForAnswer = waitForAnswer;
            SetContent(text, encoding ?? Encoding.UTF8);
        }

        public TextualIppPackage(string text, bool waitForAnswer = false): this(text, Encoding.UTF8, waitForAnswer)
        {
        }

        public TextualIppPackage(IList<byte> serializedPackage)
        {
            waitForAnswer = false;
            foreach (byte ch in serializedPackage)
            {
                if (PossibleLineTerminators.Any(t => (byte)t == ch))
                {
                    continue;
                }
                content.Add(ch);
            }
        }

        public IList<byte> GetContent()
        {
            return content.ToList();
        }
    }
}
