/*
 * Holds the pause type of the parameter with id 11 and keeps it in step with a numeric text code.
 * The Pause setter stores the value and passes its code to SetText, and OnTextSet parses a code
 * back into the field. GetDefaultText returns the code of the default, ShowTextAndOrWarning, which
 * is "1".
 */
using System;

namespace Ion.Sdk.Idi
{
	public class PauseTypeAutoSequenceCommandParameter : AutoSequenceCommandParameter
	{
		internal const int ID = 11;

		protected internal override int Id => ID;

		public enum PauseType
		{ 
			ShowPicture,

			ShowTextAndOrWarning,

			Passive,

			WarningButtonArmed
		}

		private PauseType pauseType = PauseType.ShowTextAndOrWarning;

		private readonly PauseType defaultPauseType = PauseType.ShowTextAndOrWarning;

		public PauseType Pause
		{
			get
			{
				return pauseType;
			}

			internal set
			{
				pauseType = value;

				SetText(PauseTypeToText(value));
			}
		}

		internal PauseTypeAutoSequenceCommandParameter()
		{

		}

		private static string PauseTypeToText(PauseType value)
		{
			switch (value)
			{
				case PauseType.ShowPicture:

					return "0";

				case PauseType.ShowTextAndOrWarning:

					return "1";
			}
			throw new ArgumentException("Invalid value");
		}

		/// <summary>
		/// Accepts only "0" or "1" after trimming, so " 1 " gives ShowTextAndOrWarning and anything
		/// else throws.
		/// </summary>
		private static PauseType TextToPauseType(string value)
		{
			string trimmed = value.Trim();

			if (trimmed == "0")
			{
				return PauseType.ShowPicture;
			}

			if (trimmed == "1")
			{
				return PauseType.ShowTextAndOrWarning;
			}

			throw new ArgumentException("Invalid value: " + value + ", expected either: 0 or 1");
		}

		protected override string GetDefaultText()
		{
			return PauseTypeToText(defaultPauseType);
		}

		protected override void OnTextSet(string text)
		{
			pauseType = TextToPauseType(text);
		}
	}
}
