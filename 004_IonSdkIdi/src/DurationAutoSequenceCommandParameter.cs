/*
 * Represents a duration parameter whose text looks like "30 s", with INFINITE_TIME (-1) written as
 * "inf". Parsing and formatting both turn zero and negative numbers into the infinite case.
 */
namespace Ion.Sdk.Idi
{
    public class DurationAutoSequenceCommandParameter : IntAutoSequenceCommandParameter
    {
        private const string INFINITE_TIME_TEXT = "inf";
        public const int INFINITE_TIME = -1;
        internal const int ID = 0;
        protected internal override int Id => ID;
        public int Duration { get => Value; internal set => Value = value; }
        protected override void OnTextSet(string text)
        {
            if (IsInfiniteTime(text))
            {
                Value = INFINITE_TIME;
                return;
            }
            // Every 's' is removed before parsing, so "30 s" and "30s" both give 30; text that is
            // still not a number makes int.Parse throw.
            var value = int.Parse(text.Replace("s", string.Empty).Trim());
            // Zero or a negative number, for example "-5", is stored as INFINITE_TIME rather than
            // as the number.
            if (value > 0)
            {
                Value = value;
            }
            else
            {
                Value = INFINITE_TIME;
            }
        }
        protected override string GetDefaultText()
        {
            return ValueToText(DefaultValue);
        }
        protected override string ValueToText(int value)
        {
            if (value > 0)
            {
                return $"{value} s";
            }
            return INFINITE_TIME_TEXT;
        }
        /// <summary>
        /// An infinite duration counts as not set, because only positive values return true.
        /// </summary>
        protected override bool GetIsValueSet()
        {
            return Value > 0;
        }
        internal DurationAutoSequenceCommandParameter() : base(INFINITE_TIME)
        {
        }
        private static bool IsInfiniteTime(string text)
        {
            // Null, empty, or "inf" in any letter case all mean infinite.
            return string.IsNullOrEmpty(text) || string.Compare("inf", text, System.StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}
