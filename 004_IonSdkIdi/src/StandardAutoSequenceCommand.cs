/*
 * Base for the auto-sequence commands, converting between them and their Ici data objects. A
 * static table maps command ids to factories; From and FromAsync look up the incoming id, build
 * the matching command and copy over each parameter that converts to non-null, while an
 * unrecognised id yields an UnknownAutoSequenceCommand. ToIciObject goes the other way through the
 * framework mapper, and the explicit IObjectInitializer members route the interface calls into
 * these methods.
 */
using Ion.Sdk.Ici.Data.AutoSequences;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    public abstract class StandardAutoSequenceCommand : AutoSequenceCommand, IObjectInitializer<IciAutoSequenceCommand>
    {
        /// <summary>
        /// Keys must stay distinct: a repeated key makes the initializer's Add throw when the class
        /// is first used. Ids absent here, such as 10, become UnknownAutoSequenceCommand in From
        /// and FromAsync but make Get throw.
        /// </summary>
        private static readonly Dictionary<int, Func<StandardAutoSequenceCommand>> commandResolvers = new Dictionary<int, Func<StandardAutoSequenceCommand>>
        {
            { OperationAfterEndOfTestAutoSequenceCommand.ID, () => new OperationAfterEndOfTestAutoSequenceCommand() } ,
            { PauseAutoSequenceCommand.ID, () => new PauseAutoSequenceCommand() } ,
            { OutputStateAutoSequenceCommand.ID, () => new OutputStateAutoSequenceCommand() } ,
            { WaitInputModeAutoSequenceCommand.ID, () => new WaitInputModeAutoSequenceCommand() },
            { LampsPassFailModeAutoSequenceCommand.ID, () => new LampsPassFailModeAutoSequenceCommand() },
            { LampsHVModeAutoSequenceCommand.ID, () => new LampsHVModeAutoSequenceCommand() },
            { BuzzerModeAutoSequenceCommand.ID, () => new BuzzerModeAutoSequenceCommand() },
            { 6, () => new ExternalOkKeyModeAutoSequenceCommand() },
            { 8, () => new LoopBeginAutoSequenceCommand() },
            { 9, () => new LoopEndAutoSequenceCommand() },
            { 11, () => new NoNotificationsModeAutoSequenceCommand() },
            { 12, () => new ResultScreenAutoSequenceCommand() },
            { 13, () => new ApplianceInfoAutoSequenceCommand() },
            { 14, () => new FlowProtocolModeTestAutoSequenceCommand() },
            { 15, () => new InspectionExpertModeAutoSequenceCommand() },
            { 16, () => new SafetyOfElectricalEquipmentCommands.ResultScreenAutoSequenceCommand() },
            { 17, () => new SafetyOfElectricalEquipmentCommands.ApplianceInfoAutoSequenceCommand() }
        };

        private AutoSequenceCommandParameterCollection parameters;

        internal abstract Int32 Id { get; }
        internal abstract IEnumerable<Int32> AllowedParameters { get; }

        public IEnumerable<IAutoSequenceCommandParameter> Parameters => parameters;
        internal AutoSequenceCommandParameterCollection GetParameters() => parameters;
        /// <summary>
        /// ToIciObject writes this into the Ici object's Type, so a subclass that overrides it
        /// changes that tag.
        /// </summary>
        internal virtual String CommandType { get; } = "StandardAutoSequenceCommand";

        protected internal virtual object ToIciObject()
        {
            var iciAutoSequenceCommand = Ion.Sdk.Framework.Mapper.Map<IdiContext>.From(this).To<IciStandardAutoSequenceCommand>();

            iciAutoSequenceCommand.Type = CommandType;

            // Each parameter is mapped into a preset object whose Value is the parameter's Text
            // when a value has been set and null otherwise, so an unset parameter goes out as null
            // rather than as its text.
            iciAutoSequenceCommand.Parameters.AddRange(
                parameters.Select(a => Ion.Sdk.Framework.Mapper.Map<IdiContext>.From(a).To<IciAutoSequenceCommandParameter>(new IciAutoSequenceCommandParameter { Value = a.IsValueSet ? a.Text : null } )));

            return iciAutoSequenceCommand;
        }

        protected internal virtual object FromIci(object iciAutoSequenceCommand, params object[] context) => From(iciAutoSequenceCommand as IciStandardAutoSequenceCommand);

        protected internal virtual async Task<object> FromIciAsync(object iciAutoSequenceCommand, params object[] context) => await FromAsync(iciAutoSequenceCommand as IciStandardAutoSequenceCommand);

        /// <summary>
        /// Every command, subclass or not, gets a parameter collection created with this command
        /// passed in, so parameters is set before any From method fills it.
        /// </summary>
        internal StandardAutoSequenceCommand() => parameters = new AutoSequenceCommandParameterCollection(this);

        IciAutoSequenceCommand IObjectInitializer<IciAutoSequenceCommand>.ToObject() => ToIciObject() as IciAutoSequenceCommand;
        Task<IciAutoSequenceCommand> IObjectInitializer<IciAutoSequenceCommand>.ToObjectAsync() => Task.FromResult(((IObjectInitializer<IciAutoSequenceCommand>)this)?.ToObject());
        object IObjectInitializer<IciAutoSequenceCommand>.From(IciAutoSequenceCommand a, params object[] b) => FromIci(a, b);
        Task<object> IObjectInitializer<IciAutoSequenceCommand>.FromAsync(IciAutoSequenceCommand a, params object[] b) => FromIciAsync(a, b);

        internal static StandardAutoSequenceCommand From(IciStandardAutoSequenceCommand iciAutoSequenceCommand)
        {
            if (iciAutoSequenceCommand == null)
                return null;

            // An unknown id is not an error: the raw Ici object is wrapped so it can be written
            // back as it came, and its parameters are not converted.
            if (!commandResolvers.ContainsKey(iciAutoSequenceCommand.Id))
                return new UnknownAutoSequenceCommand(iciAutoSequenceCommand);

            // The factory makes a new instance per call; parameters that
            // AutoSequenceCommandParameter.From turns into null are dropped, and the rest keep
            // their source order.
            var standardAutoSequenceCommand = commandResolvers[iciAutoSequenceCommand.Id].Invoke();

            if (iciAutoSequenceCommand != null)
                standardAutoSequenceCommand.parameters.AddRange(
                    iciAutoSequenceCommand.Parameters.Select(a => new { iciAutoSequenceCommand = a, parameter = AutoSequenceCommandParameter.From(a) }).Where(a => a.parameter != null).Select(a => a.parameter));

            return standardAutoSequenceCommand;
        }

        internal static async Task<StandardAutoSequenceCommand> FromAsync(IciStandardAutoSequenceCommand source)
        {
            if (source == null)
                return null;

            if (!commandResolvers.ContainsKey(source.Id))
                return new UnknownAutoSequenceCommand(source);

            var standardAutoSequenceCommand = commandResolvers[source.Id].Invoke();

            if (source != null)
                foreach (var parameter in source.Parameters)
                {
                    // Parameters are awaited one after another, so they are added in source order,
                    // as in From.
                    var newParameter = await AutoSequenceCommandParameter.FromAsync(parameter);

                    if (newParameter != null)
                        standardAutoSequenceCommand.parameters.Add(newParameter);

                }

            return standardAutoSequenceCommand;
        }

        /// <summary>
        /// Unlike From, this indexes the table directly, so an id without a factory throws
        /// KeyNotFoundException instead of giving an unknown command.
        /// </summary>
        internal static StandardAutoSequenceCommand Get(Int32 id) => commandResolvers[id].Invoke();
    }
}
