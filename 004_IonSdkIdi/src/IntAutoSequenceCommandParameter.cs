/*
 * Base class for integer parameters that keeps an int field and its text in step. The Value setter
 * stores the number and sends the result of ValueToText, which subclasses may override, to
 * SetText. OnTextSet parses text with int.Parse and goes through that same setter. Without a
 * constructor argument, both the value and the default are 1.
 */
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Idi
{
	public abstract class IntAutoSequenceCommandParameter : AutoSequenceCommandParameter, IParameter<int>
	{
		private int value = 1;

		protected readonly int DefaultValue = 1;

		[MapAttribute(Ignore = true)]
		protected int Value
		{
			get
			{
				return value;
			}

			set
			{
				this.value = value;

				SetText(ValueToText(value));
			}
		}

		int IParameter<int>.Value
		{
			get
			{
				return Value;
			}

			set
			{
				Value = value;
			}
		}

		internal IntAutoSequenceCommandParameter(int defaultValue)
		{
			DefaultValue = defaultValue;

			this.value = defaultValue;
		}

		internal IntAutoSequenceCommandParameter()
		{
			
		}

		protected override string GetDefaultText()
		{
			return DefaultValue.ToString();
		}

		protected override void OnTextSet(string text)
		{
			Value = int.Parse(text);
		}

		protected virtual string ValueToText(int value)
		{
			return value.ToString();
		}

	}
}
