/*
 * Abstract base for parameters that hold an Auto or Manual operation type, keeping the enum and
 * its text, "auto" or "manual", in step. The Value setter, also reached through the public Type
 * property, stores the value and sends its text to SetText. OnTextSet parses text into the field
 * without calling SetText. The constructor with an argument sets both the current and the default
 * value, while the parameterless one leaves both at Auto.
 */
using System;

namespace Ion.Sdk.Idi
{
	/// <summary>
	/// Specifies which function test is  performed after the end of test.
	/// </summary>
	public abstract class OperationAfterEndOfTestAutoSequenceCommandParameter : AutoSequenceCommandParameter
	{
		/// <summary>
		/// As per enumeration
		/// </summary>
		public enum OperationType
		{
			Auto,

			Manual,
		}

		private const string OperationTypeAutoText = "auto";

		private const string OperationTypeManualText = "manual";

		private OperationType value;

		private readonly OperationType defaultValue;

		protected OperationType Value
		{
			get
			{
				return value;
			}

			set
			{
				this.value = value;

				SetText(OperationTypeToText(value));
			}
		}

		public OperationType Type
		{
			get
			{
				return Value;
			}

			internal set
			{
				Value = value;
			}
		}

		protected override void OnTextSet(string text)
		{
			value = TextToOperationType(text);
		}

		protected override string GetDefaultText()
		{
			return OperationTypeToText(defaultValue);
		}

        internal OperationAfterEndOfTestAutoSequenceCommandParameter(OperationType value)
        {
			defaultValue = value;

			this.value = value;
		}

		internal OperationAfterEndOfTestAutoSequenceCommandParameter()
		{
			
		}

		private static string OperationTypeToText(OperationType value)
		{
			switch (value)
			{
				case OperationType.Auto:

					return OperationTypeAutoText;

				case OperationType.Manual:

					return OperationTypeManualText;
			}

			throw new ArgumentException("Invalid OperationType");
		}

		/// <summary>
		/// Matching ignores case and surrounding spaces, so " Manual " gives Manual; other text
		/// throws.
		/// </summary>
		private static OperationType TextToOperationType(string value)
		{
			string trimmed = value.Trim().ToLowerInvariant();

			if (trimmed == OperationTypeAutoText)
			{
				return OperationType.Auto;
			}

			if (trimmed == OperationTypeManualText)
			{
				return OperationType.Manual;
			}

			throw new ArgumentException("Invalid value: " + value + ", expected either: " + OperationTypeAutoText + " or " + OperationTypeManualText);
		}
	}
}
