/*
 * Binds the shared Auto or Manual operation type to parameter id 9; its constructor leaves the
 * type at Auto.
 */
namespace Ion.Sdk.Idi
{
	public class NoStatusOperationAfterEndOfTestAutoSequenceCommandParameter : OperationAfterEndOfTestAutoSequenceCommandParameter
	{
		internal const int ID = 9;

		protected internal override int Id
		{
			get
			{
				return ID;
			}
		}

		internal NoStatusOperationAfterEndOfTestAutoSequenceCommandParameter()
		{

		}
	}
}
