/*
 * Models an output pin selection as a flags enum of eight pins and keeps it in step with a text
 * form of pin names joined by ';'. Setting Pin rebuilds the text from the flags, while setting
 * text parses the names back into flags.
 */
using System;
using System.Linq;

namespace Ion.Sdk.Idi
{
    public class OutputPinAutoSequenceCommandParameter : AutoSequenceCommandParameter
    {
        [Flags]
        public enum OutputPin
        {
            OUT_1 = 0x0001,
            OUT_2 = 0x0002,
            OUT_3 = 0x0004,
            OUT_4 = 0x0008,
            OUT_5 = 0x0010,
            OUT_6 = 0x0020,
            OUT_7 = 0x0040,
            OUT_8 = 0x0080
        }
        internal const int ID = 4;
        protected internal override int Id => ID;
        public OutputPin Pin { get => pin; internal set { pin = value; SetText(ToText(pin)); } }
        protected override void OnTextSet(string text)
        {
            var pin = default(OutputPin);
            // Each ';'-separated piece is parsed as an enum name and OR-ed in, so "OUT_1;OUT_3"
            // gives OUT_1 | OUT_3, value 0x0005; an empty or unrecognised piece makes Enum.Parse
            // throw.
            var pins = text.Split(';');
            foreach (var p in pins)
            {
                pin |= ((OutputPin)Enum.Parse(typeof(OutputPin), p));
            }
            // The field is assigned directly rather than through Pin, so parsing does not call
            // SetText again.
            this.pin = pin;
        }
        protected override string GetDefaultText()
        {
            return ToText(defaultPinValue);
        }
        private OutputPin pin = OutputPin.OUT_1;
        private readonly OutputPin defaultPinValue = OutputPin.OUT_1;
        internal OutputPinAutoSequenceCommandParameter()
        {
        }
        private static OutputPin[] GetFlags(OutputPin pin)
        {
            // Lists each defined pin whose bit is set, in ascending numeric order, so the text is
            // the same whatever order the flags were combined in.
            return (from OutputPin p in Enum.GetValues(typeof(OutputPin)) where pin.HasFlag(p) orderby (int)p select p).ToArray();
        }
        private static string ToText(OutputPin pin)
        {
            // A value with no bits set yields an empty string.
            var text = string.Empty;
            var pins = GetFlags(pin);
            for (int i = 0; i < pins.Length; i++)
            {
                text += Enum.GetName(typeof(OutputPin), pins[i]);
                if (i < pins.Length - 1)
                {
                    text += ";";
                }
            }
            return text;
        }
    }
}
