/*
 * Boolean parameter with Id 2 whose Show property reads and writes the base Value; only this
 * assembly can set it.
 */
namespace Ion.Sdk.Idi
{
    public class ShowWarningIconAutoSequenceCommandParameter : BooleanAutoSequenceCommandParameter
    {
        internal const int ID = 2;
        protected internal override int Id => ID;
        public bool Show { get => Value; internal set => Value = value; }
        internal ShowWarningIconAutoSequenceCommandParameter()
        {
        }
    }
}
