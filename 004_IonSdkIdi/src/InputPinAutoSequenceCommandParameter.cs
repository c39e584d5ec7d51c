/*
 * Stores a set of input pins as a flags value and converts it to and from text that joins pin
 * names with semicolons. The Pin setter stores the flags and passes their text to SetText, and
 * OnTextSet parses text back into the field. The default is IN_2 unless the constructor with an
 * argument supplies another set.
 */
using System;
using System.Linq;

namespace Ion.Sdk.Idi
{
	public class InputPinAutoSequenceCommandParameter : AutoSequenceCommandParameter
	{
		/// <summary>
		/// As per enumeration
		/// </summary>
		[Flags]
		public enum InputPin
		{
			/// <summary>
			/// 1
			/// </summary>
			IN_2 = 1,

			/// <summary>
			/// 2
			/// </summary>
			IN_3 = 2,

			/// <summary>
			/// 4
			/// </summary>
			IN_4 = 4
		}

		internal const int ID = 6;

		protected internal override int Id
		{
			get
			{
				return ID;
			}
		}

		private InputPin pin = InputPin.IN_2;

		private readonly InputPin defaultPinValue = InputPin.IN_2;

		public InputPin Pin
		{
			get
			{
				return pin;
			}

			internal set
			{
				pin = value;

				SetText(ToText(value));
			}
		}

		internal InputPinAutoSequenceCommandParameter(InputPin defaultValue)
		{
			defaultPinValue = defaultValue;
		}

		internal InputPinAutoSequenceCommandParameter()
		{

		}

		/// <summary>
		/// Returns the defined pins contained in the value, lowest first; zero contains none.
		/// </summary>
		private static InputPin[] GetFlags(InputPin valueFlags)
		{
			return Enum.GetValues(typeof(InputPin))
				.Cast<InputPin>()
				.Where(f => valueFlags.HasFlag(f))
				.OrderBy(f => (int)f)
				.ToArray();
		}

		/// <summary>
		/// For example IN_2 | IN_4 (5) becomes "IN_2;IN_4", and zero becomes an empty string.
		/// </summary>
		private string ToText(InputPin value)
		{
			var result = "";

			InputPin[] flags = GetFlags(value);

			for (int i = 0; i < flags.Length; i++)
			{
				if (i != 0)
				{
					result += ";";
				}

				result += Enum.GetName(typeof(InputPin), flags[i]);
			}

			return result;
		}

		/// <summary>
		/// ORs each name into the result, so "IN_2;IN_4" gives 5; an unknown or empty segment makes
		/// Enum.Parse throw.
		/// </summary>
		private static InputPin ToPin(string text)
		{
			var split = text.Split(';');

			var result = (InputPin)0;

			for (int i = 0; i < split.Length; i++)
			{
				string s = split[i];

				result |= (InputPin)Enum.Parse(typeof(InputPin), s);
			}

			return result;
		}

		protected override string GetDefaultText()
		{
			return ToText(defaultPinValue);
		}

		protected override void OnTextSet(string text)
		{
			pin = ToPin(text);
		}
	}
}
