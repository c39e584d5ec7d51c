namespace Ion.Sdk.Idi
{
    /// <summary> The retest period parameter. </summary>
    public class RetestPeriodAutoSequenceCommandParameter : IntAutoSequenceCommandParameter, IAutoSequenceCommandParameterOnTheFly   // retestPeriod = "180s"
    {
        internal const int ID = 20;
        protected internal override int Id => ID;

        /// <summary> The retest period in seconds. </summary>
        public int RetestPeriod { get { return Value; } internal set { Value = value; } }
        /// <summary> If true, the retest period should be assigned works being tested. If false, the retest period is only applied after the current sequence completes. </summary>
        public bool OnTheFly { get; set; }
    }
}
