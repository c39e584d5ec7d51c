/*
 * Exposes the inherited boolean Value of parameter id 13 as Send; the public constructor hands its
 * argument to the base.
 */
namespace Ion.Sdk.Idi
{
	public class SendAutoSequenceCommandParameter : BooleanAutoSequenceCommandParameter
	{
		internal const int ID = 13;

		protected internal override int Id => ID;

		public bool Send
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

		public SendAutoSequenceCommandParameter(bool send) : base(send)
		{
		}

		internal SendAutoSequenceCommandParameter() {

		}
	}
}
