/*
 * Binds the shared Auto or Manual operation type to parameter id 7, starting at Auto through the
 * parameterless base constructor.
 */
namespace Ion.Sdk.Idi
{
	public class PassOperationAfterEndOfTestAutoSequenceCommandParameter : OperationAfterEndOfTestAutoSequenceCommandParameter
	{
		internal const int ID = 7;

		protected internal override int Id
		{
			get
			{
				return ID;
			}
		}

		internal PassOperationAfterEndOfTestAutoSequenceCommandParameter()
		{

		}
	}
}
