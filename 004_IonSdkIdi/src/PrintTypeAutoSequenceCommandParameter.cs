/*
 * Holds an optional set of print flags for an auto sequence command alongside a
 * semicolon-separated text form of them. Setting Type stores the value and passes its text to
 * SetText, while OnTextSet parses text back into the value. Null maps to empty text, which is also
 * the default, and empty text maps back to null.
 */
using System;
using System.Linq;

namespace Ion.Sdk.Idi
{
    /// <summary> The print type parameter. </summary>
    public class PrintTypeAutoSequenceCommandParameter : AutoSequenceCommandParameter   // printType = "0;1"
    {
        /// <summary> The print type. Combinations are possible. </summary>
        [Flags]
        public enum PrintType
        {
            /// <summary> Automatically save the data of qualifying test results to disk. </summary>
            AutoSave = 1,
            /// <summary> Automatically print qualifying test results. </summary>
            AutoPrint = 2,
        }

        private PrintType? printType = null;

        protected internal override int Id => ID;

        internal const int ID = 21;

        internal PrintTypeAutoSequenceCommandParameter() { }

        public PrintType? Type { get => printType; 
            internal set
            {
                printType = value;
                SetText(PrintTypeToText(value));
            }
        }
        protected override string GetDefaultText() => string.Empty;
        protected override void OnTextSet(string text) => printType = TextToPrintType(text);

        /// <summary>
        /// Flags come out in ascending numeric order, so AutoSave|AutoPrint (3) becomes
        /// "AutoSave;AutoPrint".
        /// </summary>
        private static PrintType[] GetFlags(PrintType input) => Enum.GetValues(typeof(PrintType)).Cast<PrintType>()
            .Where(d => input.HasFlag(d)).OrderBy(d => (int)d).ToArray();
        private static string PrintTypeToText(PrintType? input)
        {
            if (input == null)
            {
                return string.Empty;
            }

            // A value of zero matches no flag and also yields empty text.
            string s = string.Empty;
            PrintType[] pts = GetFlags(input.Value);
            for (int j = 0; j < pts.Length; j++)
            {
                s += Enum.GetName(typeof(PrintType), pts[j]);
                if (j != pts.Length - 1)
                {
                    s += ";";
                }
            }

            return s;
        }
        private static PrintType? TextToPrintType(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return null;
            }

            string[] id = input.Split(';');
            PrintType pt = (PrintType)0;

            foreach (string v in id)
            {
                // Each part must be a name or number that Enum.Parse accepts, otherwise it throws;
                // parts are OR-ed together, so duplicates are harmless.
                pt |= (PrintType)Enum.Parse(typeof(PrintType), v);
            }

            return pt;
        }
    }
}
