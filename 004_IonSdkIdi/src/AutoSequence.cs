/*
 * Models an auto sequence as a header, ordered steps, a footer and a set of properties, and
 * converts it to and from the IciAutoSequence data form. Steps and properties are read only
 * through lazy.Get. A new instance builds them directly and gives Lazy no-op loaders. From instead
 * maps the remaining members at once and replaces lazy with loaders that rebuild both collections
 * from the captured source. Clone and CloneAsync copy by a full round trip: to the data form and
 * back into a fresh instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;
using Ion.Sdk.Framework;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Shared;
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Idi
{
    public class AutoSequence : ITest, IObjectInitializer<IciAutoSequence>, IStatusObject, IAutoSequence
    {
        const int FORMAT_VERSION = 2;

        Lazy lazy;

        AutoSequenceHeader header;
        AutoSequenceFooter footer;
        AutoSequenceStep.AutoSequenceStepList steps;
        AutoSequencePropertyCollection properties;

        public string Guid { get; internal set; }
        public string BaseGuid { get; internal set; }
        public string InstrumentGuid { get; internal set; }

        [Map(Source = "UserGuid")]
        public User User { get; internal set; }

        public GeneralStatus Status { get; internal set; }
        public string Comment { get; set; }
        public Region Region { get; internal set; }

        /// <summary>
        /// Collects tests from header, step and footer measurement commands in that order. Union
        /// drops repeats, so a test that appears in two commands is listed once.
        /// </summary>
        public IEnumerable<ITest> Tests => Header
            .Commands
            .OfType<MeasurementAutoSequenceCommand>()
            .SelectMany(a => a.Tests)
            .Union(Steps
                .SelectMany(a => a.Commands.OfType<MeasurementAutoSequenceCommand>())
                .SelectMany(a => a.Tests))
            .Union(Footer
                .Commands
                .OfType<MeasurementAutoSequenceCommand>()
                .SelectMany(a => a.Tests));

        /// <summary>
        /// Unlike Tests, no duplicates are removed, and only SingleTest entries contribute a
        /// measurement. A new list is built on every read.
        /// </summary>
        public IEnumerable<Measurement> AllMeasurements
        {
            get
            {
                List<Measurement> measurements = new List<Measurement>();

                measurements.AddRange(Header
                    .Commands
                    .OfType<MeasurementAutoSequenceCommand>()
                    .SelectMany(a => a.Tests.OfType<SingleTest>().Select(c => c.Measurement)));

                measurements.AddRange(Steps
                    .SelectMany(a => a.Commands.OfType<MeasurementAutoSequenceCommand>())
                    .SelectMany(a => a.Tests.OfType<SingleTest>().Select(c => c.Measurement)));

                measurements.AddRange(Footer
                    .Commands
                    .OfType<MeasurementAutoSequenceCommand>()
                    .SelectMany(a => a.Tests.OfType<SingleTest>().Select(c => c.Measurement)));

                return measurements;
            }
        }

        internal int FormatVersion => FORMAT_VERSION;

        public AutoSequenceHeader Header
        {
            get => header;
            internal set => header = value;
        }

        public AutoSequenceFooter Footer
        {
            get => footer;
            internal set => footer = value;
        }

        /// <summary>
        /// Reading through lazy.Get lets the loaders installed by From fill the collection before
        /// it is enumerated.
        /// </summary>
        public IEnumerable<AutoSequenceStep> Steps
            => lazy.Get(steps);

        internal AutoSequenceStep.AutoSequenceStepList GetSteps()
            => lazy.Get(steps);
        
        public IEnumerable<IAutoSequenceProperty> Properties
            => lazy.Get(properties);

        internal AutoSequencePropertyCollection GetProperties()
            => lazy.Get(properties);

        public AutoSequence(Region region)
        {
            // Both loaders do nothing because the collections are created directly below; From
            // later replaces this Lazy.
            lazy = new Lazy(() => {}, () => Task.CompletedTask);

            Guid = SdkGuid.Create();
            Region = region;
            InstrumentGuid = string.Empty;
            header = new AutoSequenceHeader();
            footer = new AutoSequenceFooter();
            steps = new AutoSequenceStep.AutoSequenceStepList();
            properties = new AutoSequencePropertyCollection();
            Status = GeneralStatus.Unused;
            BaseGuid = string.Empty;
        }

        IciAutoSequence IObjectInitializer<IciAutoSequence>.ToObject()
        {
            // The mapper produces the data object first. Steps and properties are then appended
            // from the lazily read collections, so the result holds them in collection order.
            IciAutoSequence ici = Map<IdiContext>.From(this).To<IciAutoSequence>();

            ici.Steps.AddRange(
                lazy.Get(steps)
                    .Select(a => a
                        .ToObject<IciAutoSequenceStep>())
                    );

            ici.Properties.AddRange(
                lazy.Get(properties)
                    .Select(a => AutoSequenceProperty.ToObject(a)));

            return ici;
        }

        async Task<IciAutoSequence> IObjectInitializer<IciAutoSequence>.ToObjectAsync()
        {
            IciAutoSequence ici = Map<IdiContext>.From(this).To<IciAutoSequence>();

            // Steps are converted one at a time, each awaited in turn, which keeps their order in
            // ici.Steps.
            foreach (AutoSequenceStep step in lazy.Get(steps))
                ici.Steps.Add(await step.ToObjectAsync<IciAutoSequenceStep>());

            ici.Properties.AddRange(
                lazy.Get(properties)
                    .Select(a => AutoSequenceProperty.ToObject(a)));

            return ici;
        }

        object IObjectInitializer<IciAutoSequence>.From(IciAutoSequence source, params object[] context)
        {
            // Region is added to the context so the mapper and every step created by the loaders
            // receive it.
            context = context
                .AddSingle(Region);

            Map<IdiContext>.From(source).To<AutoSequence>(this, context);

            // The loaders capture source and context and run later, not here. Each one clears
            // steps and properties first, so a repeated load replaces their contents instead of
            // appending.
            lazy = new Lazy(() =>
                {
                    steps.Clear();

                    steps.AddRange(source
                        .Steps
                        .Select(a => a.Create<AutoSequenceStep, IciAutoSequenceStep>(() => new AutoSequenceStep(), context)));

                    properties.Clear();

                    // Only the first property of each TypeName is kept. For source types A, B, A
                    // the result is A (the first one) and B, plus an InstructedPerson property
                    // when that type was absent.
                    HashSet<string> set = new HashSet<string>();

                    foreach (var p in source.Properties)
                    {
                        if (!set.Contains(p.TypeName))
                        {
                            properties.Add(AutoSequenceProperty.From(p));

                            set.Add(p.TypeName);
                        }
                    }

                    // Make sure the property for the person who instructed the auto sequence is always present.
                    if (!set.Contains(InstructedPersonAutoSequenceProperty.TYPE_NAME))
                    {
                        properties.Add(new InstructedPersonAutoSequenceProperty());

                        set.Add(InstructedPersonAutoSequenceProperty.TYPE_NAME);
                    }
                },
                async () =>
                {
                    steps.Clear();

                    // Task.WhenAll lets the steps be created concurrently, yet its result array
                    // follows source order, so step order is preserved.
                    steps.AddRange(await Task.WhenAll(source
                                            .Steps
                                            .Select(a => a.CreateAsync<AutoSequenceStep, IciAutoSequenceStep>(() => new AutoSequenceStep(), context))));

                    properties.Clear();
                    
                    HashSet<string> set = new HashSet<string>();

                    foreach (var p in source.Properties)
                    {
                        if (!set.Contains(p.TypeName))
                        {
                            properties.Add(AutoSequenceProperty.From(p));

                            set.Add(p.TypeName);
                        }
                    }

                    // Make sure the property for the person who instructed the auto sequence is always present.
                    if (!set.Contains(InstructedPersonAutoSequenceProperty.TYPE_NAME))
                    {
                        properties.Add(new InstructedPersonAutoSequenceProperty());

                        set.Add(InstructedPersonAutoSequenceProperty.TYPE_NAME);
                    }
                });

            // The initializer itself is the result; its step and property contents stay deferred
            // until the loaders run.
            return this;
        }

        /// <summary>
        /// Delegates to the synchronous From and wraps its result in a completed task. Any awaited
        /// loading happens only when the async loader installed there runs.
        /// </summary>
        Task<object> IObjectInitializer<IciAutoSequence>.FromAsync(IciAutoSequence source, params object[] context)
            => Task.FromResult(((IObjectInitializer<IciAutoSequence>)this).From(source, context));

        ITest ITest.Clone()
        {
            // Copies by converting this instance to its data form and loading that into a new
            // AutoSequence with the same Region, passing the CreateEmptyTypes directive.
            AutoSequence tmp = new AutoSequence(Region);
            
            tmp.From<IciAutoSequence, AutoSequence>(this.ToObject<IciAutoSequence>(), ObjectInitializerDirective.CreateEmptyTypes);

            return tmp;
        }

        async Task<ITest> ITest.CloneAsync()
        {
            AutoSequence tmp = new AutoSequence(Region);
            
            await tmp.FromAsync<IciAutoSequence, AutoSequence>(await this.ToObjectAsync<IciAutoSequence>(), ObjectInitializerDirective.CreateEmptyTypes);
            
            return tmp;
        }

        GeneralStatus IStatusObject.Status 
        { 
            get => Status; 
            set => Status = value; 
        }

        /// <summary>
        /// Sets the value right away and returns an already completed task.
        /// </summary>
        Task IStatusObject.SetStatusAsync(GeneralStatus status)
        {
            Status = status;
            return Task.CompletedTask;
        }

        string IAutoSequence.Guid
            => Guid;

        IEnumerable<Measurement> IAutoSequence.GetAllMeasurements()
            => AllMeasurements;
        
        /// <summary>
        /// Built on Tests, so an inspection reached through more than one command is returned once.
        /// </summary>
        IEnumerable<IInspection> IAutoSequence.GetAllInspections()
            => Tests.OfType<IInspection>();
    }
}
