/*
 * Turns an incoming IciAutoSequenceCommandParameter into the matching typed parameter object. From
 * picks a concrete class by the incoming Id from a table of factory lambdas, copies the incoming
 * data onto it with the mapper, and then applies the raw Value as text. An Id missing from the
 * table still produces an object, an UnknownAutoSequenceCommandParameter that keeps the Id, so
 * unrecognised parameters come through the conversion instead of failing. FromAsync only wraps the
 * same synchronous result in a completed task.
 */
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Framework.Mapper;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    public abstract class AutoSequenceCommandParameter : TextProperty, IAutoSequenceCommandParameterData
    {
        protected internal abstract int Id { get; }
        /// <summary>
        /// Exposes the protected internal Id through the data interface, so callers that hold only
        /// IAutoSequenceCommandParameterData, such as the parameter collection, can read it.
        /// </summary>
        int IAutoSequenceCommandParameterData.Id => Id;
        internal static IAutoSequenceCommandParameterData From(IciAutoSequenceCommandParameter initial)
        {
            // A null input yields null rather than an exception, and FromAsync passes that null
            // through as its task result.
            if (initial == null)
            {
                return null;
            }
            IAutoSequenceCommandParameterData commandParameter;
            // Example: Id 7 creates a PassOperationAfterEndOfTestAutoSequenceCommandParameter,
            // while Id 99 has no entry and becomes an unknown parameter carrying 99.
            if (!parameterResolvers.ContainsKey(initial.Id))
            {
                commandParameter = new UnknownAutoSequenceCommandParameter(initial.Id);
            }
            else
            {
                commandParameter = parameterResolvers[initial.Id].Invoke();
            }
            // Mapping runs on the fresh instance before the text step, so a non-empty Value is
            // applied last.
            Map<IdiContext>.From(initial).To<IAutoSequenceCommandParameterData>(commandParameter);
            // Only a non-empty Value is assigned; a null or empty Value leaves the text as it
            // stood after mapping.
            if (!string.IsNullOrEmpty(initial.Value))
            {
                commandParameter.Text = initial.Value;
            }
            return commandParameter;
        }
        internal static Task<IAutoSequenceCommandParameterData> FromAsync(IciAutoSequenceCommandParameter initial)
        {
            return Task.FromResult<IAutoSequenceCommandParameterData>(From(initial));
        }
        protected AutoSequenceCommandParameter()
        {
        }
        /// <summary>
        /// Each entry builds a new instance on every call, so converted parameters share no state.
        /// Ids 0 to 5 come from the classes' ID constants and 6 to 21 are literals; a parameter
        /// type without an entry here is converted as unknown.
        /// </summary>
        private static readonly Dictionary<int, Func<IAutoSequenceCommandParameterData>> parameterResolvers = new Dictionary<int, Func<IAutoSequenceCommandParameterData>>()
        {
            { DurationAutoSequenceCommandParameter.ID, () => { return new DurationAutoSequenceCommandParameter(); } },
            { ScreenTextAutoSequenceCommandParameter.ID, () => { return new ScreenTextAutoSequenceCommandParameter(); } },
            { ShowWarningIconAutoSequenceCommandParameter.ID, () => { return new ShowWarningIconAutoSequenceCommandParameter(); } },
            { ImagePathAutoSequenceCommandParameter.ID, () => { return new ImagePathAutoSequenceCommandParameter(); } },
            { OutputPinAutoSequenceCommandParameter.ID, () => { return new OutputPinAutoSequenceCommandParameter(); } },
            { StateAutoSequenceCommandParameter.ID, () => { return new StateAutoSequenceCommandParameter(); } },
            { 6, () => { return new InputPinAutoSequenceCommandParameter();} },
            { 7, () => { return new PassOperationAfterEndOfTestAutoSequenceCommandParameter(); } },
            { 8, () => { return new FailOperationAfterEndOfTestAutoSequenceCommandParameter(); } },
            { 9, () => { return new NoStatusOperationAfterEndOfTestAutoSequenceCommandParameter(); } },
            { 10, () => { return new LoopIterationsAutoSequenceCommandParameter();} },
            { 11, () => { return new PauseTypeAutoSequenceCommandParameter(); } },
            { 12, () => { return new LocalSaveAutoSequenceCommandParameter(); } },
            { 13, () => { return new SendAutoSequenceCommandParameter();} },
            { 14, () => { return new CommunicationSettingsAutoSequenceCommandParameter(); } },
            { 15, () => { return new ApplianceInfoSettingsAutoSequenceCommandParameter();} },
            { 16, () => { return new ApplianceTypeIterationsAutoSequenceCommandParameter();} },
            { 17, () => { return new FlowSettingsAutoSequenceCommandParameter(); } },
            { 18, () => { return new ApplianceIdAutoSequenceCommandParameter(); } },
            { 19, () => { return new ApplianceNameAutoSequenceCommandParameter();} },
            { 20, () => { return new RetestPeriodAutoSequenceCommandParameter();} },
            { 21, () => { return new PrintTypeAutoSequenceCommandParameter(); } }
        };
    }
    /// <summary>
    /// Represents any Id the factory table lacks: it holds that Id, has empty default text and
    /// exposes its text as Value.
    /// </summary>
    public sealed class UnknownAutoSequenceCommandParameter : AutoSequenceCommandParameter
    {
        protected override string GetDefaultText()
        {
            return string.Empty;
        }
        protected internal override int Id { get; }
        public string Value { get => Text; set => ((ITextProperty)this).Text = value; }
        public UnknownAutoSequenceCommandParameter(int id)
        {
            Id = id;
        }
    }
}
