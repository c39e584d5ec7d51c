/*
 * Converts an auto-sequence footer between this object form and its IciAutoSequenceFooter data
 * form. From copies the simple fields at once, but builds the command list only inside a loader
 * that it hands to a new Lazy; Commands and GetCommands both read the list through that Lazy.
 * ToObject and ToObjectAsync map the fields, then convert each command and leave out any that come
 * back null. From requires a Region in its context arguments.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Framework;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Framework.Mapper;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    public class AutoSequenceFooter : IObjectInitializer<IciAutoSequenceFooter>
    {
        Lazy lazy;
        AutoSequenceCommand.AutoSequenceCommandList commands;
        string name;

        public string Name
        {
            get => name; 
            internal set => name = value;
        }

        public IEnumerable<AutoSequenceCommand> Commands =>
            lazy.Get(commands);

        internal AutoSequenceCommand.AutoSequenceCommandList GetCommands() =>
            lazy.Get(commands);

        internal AutoSequenceFooter()
        {
            // A footer built directly gets no-op loaders, so its command list stays empty until
            // From installs a real loader.
            lazy = new Lazy(() => { }, () => Task.CompletedTask);
            commands = new AutoSequenceCommand.AutoSequenceCommandList();
        }

        IciAutoSequenceFooter IObjectInitializer<IciAutoSequenceFooter>.ToObject()
        {
            var simpleObject = Map<IdiContext>
                .From(this)
                .To<IciAutoSequenceFooter>();

            // Each command is converted once and kept with its result, so that null results can be
            // dropped without converting twice.
            simpleObject.Commands
                .AddRange(Commands.Select(command => new { command, simpleObject = AutoSequenceCommand.ToSimpleObject(command) })
                    .Where(a => a.simpleObject != null)
                    .Select(a => a.simpleObject));

            return simpleObject;
        }

        async Task<IciAutoSequenceFooter> IObjectInitializer<IciAutoSequenceFooter>.ToObjectAsync()
        {
            var simpleObject = Map<IdiContext>
                .From(this)
                .To<IciAutoSequenceFooter>();

            foreach (AutoSequenceCommand command in Commands)
            {
                var simpleCommand = await AutoSequenceCommand.ToSimpleObjectAsync(command);
                if (simpleCommand != null)
                    simpleObject.Commands.Add(simpleCommand);
            }

            return simpleObject;
        }

        object IObjectInitializer<IciAutoSequenceFooter>.From(IciAutoSequenceFooter source, params object[] context)
        {
            Region? region = context.OfType<Region?>().FirstOrDefault();

            // If the context holds no Region value, From throws before any mapping is done.
            if (region == null)
                throw new ArgumentException("", "");

            Map<IdiContext>
                .From(source)
                .To(this, context);

            Action loadAll = () =>
            {
                // The list is cleared first so that running the loader again replaces the commands
                // rather than appending duplicates.
                commands.Clear();
                commands.AddRange(
                    AutoSequenceCommand.From(
                        source.Commands,
                        context)
                );
            };

            lazy = new Lazy(
                loadAll,
                () =>
                {
                    // The async loader runs the same synchronous loader and returns an already
                    // completed task.
                    loadAll();
                    return Task.CompletedTask;
                }
            );

            return this;
        }

        /// <summary>
        /// No real async work happens here: From runs synchronously and its result is wrapped in a
        /// completed task.
        /// </summary>
        Task<object> IObjectInitializer<IciAutoSequenceFooter>.FromAsync(IciAutoSequenceFooter source, params object[] context) =>
            Task.FromResult<object>(((IObjectInitializer<IciAutoSequenceFooter>)this).From(source, context));
    }
}
