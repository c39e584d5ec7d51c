/*
 * Exposes the inherited integer Value of the parameter with id 10 as Iterations; the parameterless
 * constructor leaves the base default of 1.
 */
namespace Ion.Sdk.Idi
{
	public class LoopIterationsAutoSequenceCommandParameter : IntAutoSequenceCommandParameter
	{
		internal const int ID = 10;

		protected internal override int Id => ID;

		public int Iterations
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

		internal LoopIterationsAutoSequenceCommandParameter(int defaultValue) : base(defaultValue)
		{

		}

		internal LoopIterationsAutoSequenceCommandParameter()
		{

		}
	}
}
