namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Encapsulates the argument for the IDI Server command associated with appliance type iterations. 
    /// Input argument is the value of ApplianceId 
    /// </summary>
    public class ApplianceTypeIterationsAutoSequenceCommandParameter : IntAutoSequenceCommandParameter
    {
        internal const int ID = 16;
        protected internal override int Id => ID;

        /// <summary>
        /// Alias for the inherited Value; both read and write the same stored number.
        /// </summary>
        public int ApplianceId
        {
            get { return this.Value; }
            // Only code inside this assembly can change it; outside callers can only read it.
            internal set
            {
                this.Value = value;
            }
        }

        internal ApplianceTypeIterationsAutoSequenceCommandParameter(int applianceId)
            : base(applianceId)
        {

        }

        internal ApplianceTypeIterationsAutoSequenceCommandParameter()
            : base()
        {

        }
    }
}
