/*
 * Exposes the inherited boolean Value of the parameter with id 12 as LocalSave, writable only
 * inside the assembly.
 */
namespace Ion.Sdk.Idi
{
	
	public class LocalSaveAutoSequenceCommandParameter : BooleanAutoSequenceCommandParameter
	{
		internal const int ID = 12;

		protected internal override int Id => ID;

		public bool LocalSave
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

		internal LocalSaveAutoSequenceCommandParameter()
		{

		}
	}
}
