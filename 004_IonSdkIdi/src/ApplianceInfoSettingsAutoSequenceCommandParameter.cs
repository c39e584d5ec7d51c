/*
 * Holds the repeat setting of the parameter with id 15 as a RepeatType and keeps its text form in
 * step with it. The Repeat setter stores the enum and passes its text (empty, "rep" or "inc") to
 * SetText, while OnTextSet parses incoming text back into the field without calling SetText.
 * GetDefaultText returns the text of defaultRepeatType. That default is None unless the copying
 * constructor takes another instance's value.
 */
using System;

namespace Ion.Sdk.Idi
{
	public class ApplianceInfoSettingsAutoSequenceCommandParameter : AutoSequenceCommandParameter
	{
		internal const int ID = 15;

		public enum RepeatType
		{
			None,
			
			Rep,
			
			Inc 
		}

		private RepeatType repeatType;

		private readonly RepeatType defaultRepeatType;

		protected internal override int Id => ID;

		internal static class Constants
		{
			public const string None = "";
			public const string Rep = "rep";
			public const string Inc = "inc";
		}

		public RepeatType Repeat
		{
			get
			{
				return repeatType;
			}

			internal set
			{
				repeatType = value;

				SetText(RepeatTypeToText(value));
			}
		}

		protected override string GetDefaultText()
		{
			return RepeatTypeToText(defaultRepeatType);
		}

		protected override void OnTextSet(string text)
		{
			repeatType = TextToRepeatType(text);
		}

		internal ApplianceInfoSettingsAutoSequenceCommandParameter()
		{
			
		}

		internal ApplianceInfoSettingsAutoSequenceCommandParameter(ApplianceInfoSettingsAutoSequenceCommandParameter value)
		{
			this.repeatType = value.repeatType;
			this.defaultRepeatType = value.defaultRepeatType;
		}

		private static string RepeatTypeToText(RepeatType value)
		{
			switch (value)
			{
				case RepeatType.None:
				
					return Constants.None;

				case RepeatType.Rep:

					return Constants.Rep;

				case RepeatType.Inc:

					return Constants.Inc;
			}

			throw new ArgumentException("Invalid Repeat value");
		}

		/// <summary>
		/// Matching ignores case and surrounding spaces, so " REP " gives Rep and blank text gives
		/// None; any other text throws.
		/// </summary>
		private RepeatType TextToRepeatType(string value)
		{
			string lower = value.Trim().ToLower();

			if (lower == null || lower.Length == 0)
			{
				return RepeatType.None;
			}

			if (lower == Constants.Rep)
			{
				return RepeatType.Rep;
			}

			if (lower == Constants.Inc)
			{
				return RepeatType.Inc;
			}

			throw new ArgumentException("Invalid value: '" + value + "' expected either: " + "'', " + Constants.Rep + " or " + Constants.Inc);
		}
	}
}
