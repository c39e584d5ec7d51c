/*
 * Stores an appliance name in the inherited text value under parameter code 19, and implements
 * IAutoSequenceCommandParameterOnTheFly with a settable OnTheFly flag.
 */
using Ion.Sdk.Ubasic;

namespace Ion.Sdk.Idi
{
    public class ApplianceNameAutoSequenceCommandParameter : StringAutoSequenceCommandParameter, IAutoSequenceCommandParameterOnTheFly
    {
        internal const int ID = 19;
        protected internal override int Id => ID;

        public string ApplianceName
        {
            get => ((ITextProperty)this).Text;
            set => ((ITextProperty)this).Text = value;
        }

        public bool OnTheFly { get; set; }

        /// <summary>
        /// Public, unlike the appliance id parameter's internal constructor.
        /// </summary>
        public ApplianceNameAutoSequenceCommandParameter()
        {
        }
    }
}
