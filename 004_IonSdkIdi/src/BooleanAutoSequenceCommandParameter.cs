
/*
 * Abstract boolean property that also serves as an auto sequence command parameter, exposing its
 * value through IParameter<bool> and a subclass-supplied Id through
 * IAutoSequenceCommandParameterData.
 */
namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Represents an auto sequence command parameter of type <see cref="bool"/>.
    /// </summary>
    public abstract class BooleanAutoSequenceCommandParameter : BooleanProperty, IParameter<bool>,
        IAutoSequenceCommandParameterData
    {
        #region Constructors
        internal BooleanAutoSequenceCommandParameter() { }
        internal BooleanAutoSequenceCommandParameter(bool a) : base(a) { }
        internal BooleanAutoSequenceCommandParameter(BooleanAutoSequenceCommandParameter a)
            :
            this(a.DefaultValue)
        {
            // The value is copied only when the source reports it as set, so copying an unset
            // source gives a copy holding just its default.
            if (((ITextProperty)a).IsValueSet)
                Value = a.Value;
        }
        #endregion

        #region IAutoSequenceCommandParameterData Members
        protected internal abstract int Id { get; }
        /// <summary>
        /// Forwards to the abstract Id that each subclass supplies.
        /// </summary>
        int IAutoSequenceCommandParameterData.Id { get { return Id; } }
        #endregion

        #region IParameter<bool> Members
        /// <summary>
        /// Reads and writes pass straight through to the inherited Value.
        /// </summary>
        bool IParameter<bool>.Value
        {
            get
            {
                return Value;
            }
            set
            {
                Value = value;
            }
        }
        #endregion
    }
}
