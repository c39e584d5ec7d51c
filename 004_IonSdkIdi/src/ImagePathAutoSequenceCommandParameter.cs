/*
 * String parameter with Id 3 that exposes its text value as Path, which only this assembly can
 * set.
 */
namespace Ion.Sdk.Idi
{
    public class ImagePathAutoSequenceCommandParameter : StringAutoSequenceCommandParameter
    {
        internal const int ID = 3;
        protected internal override int Id => ID;
        public string Path { get => Value; internal set => Value = value; }
        internal ImagePathAutoSequenceCommandParameter()
        {
        }
    }
}
