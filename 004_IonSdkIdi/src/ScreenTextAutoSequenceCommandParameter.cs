/*
 * Plain string parameter with Id 1 that uses the base default of empty text.
 */
namespace Ion.Sdk.Idi
{
    public class ScreenTextAutoSequenceCommandParameter : StringAutoSequenceCommandParameter
    {
        public const int ID = 1;
        protected internal override int Id => ID;
    }
}
