/*
 * Stores an appliance id in the inherited text value through ApplianceId, and reports parameter
 * code 18 through Id.
 */
using Ion.Sdk.Ubasic;

namespace Ion.Sdk.Idi
{
    public class ApplianceIdAutoSequenceCommandParameter : StringAutoSequenceCommandParameter
    {
        internal const int ID = 18;
        protected internal override int Id => ID;

        public string ApplianceId
        {
            get => ((ITextProperty)this).Text;
            set => ((ITextProperty)this).Text = value;
        }

        /// <summary>
        /// Internal, so only code in this assembly can create instances.
        /// </summary>
        internal ApplianceIdAutoSequenceCommandParameter()
        {
        }
    }
}
