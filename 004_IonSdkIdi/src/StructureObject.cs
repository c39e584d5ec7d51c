/*
 * Models one node in a tree of structure objects that holds tests, attached resources, parameters
 * and child nodes, and converts it to and from IciStructureObject data in sync and async forms.
 * Reading from data (From or FromAsync) maps the scalar members at once and defers tests,
 * resources, parameters and children to two Lazy instances whose load delegates are built in
 * LazyLoadFrom. Until that loading happens, the Has* properties answer from flags taken from the
 * source counts. Writing (ToObject or ToObjectAsync) forces loading, maps the node, recurses into
 * its children, converts each test by kind and rebuilds parameters in general-value or
 * generic-value form. The nested StructureObjectList and TestList check insertions against the
 * parent's rules, skip those checks while IsInitializing is set, and StructureObjectList moves a
 * node out of its previous list when it is added to another.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data.StructureObjects;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Shared;
using Ion.Sdk.Framework;
using Ion.Sdk.Framework.Mapper;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Abstract base for one node of the tree, shown in the debugger by Name. Derived types supply
    /// Name, Parent, IsValid and the naming and reparenting methods, while this class owns the
    /// content lists and the conversions.
    /// </summary>
    [DebuggerDisplay(value: "{Name}")]
    public abstract class StructureObject : Container<IStructureObjectInfo>, IObjectInitializer<IciStructureObject>
    {
        /// <summary>
        /// Keys for the flags that LazyLoadFrom stores on the Lazy instances; HasTests,
        /// HasParameters and HasChildren read them until the real lists are loaded.
        /// </summary>
        private const string HasTestsKey = nameof(HasTests);
        private const string HasParametersKey = nameof(HasParameters);
        private const string HasChildrenKey = nameof(HasChildren);
        /// <summary>
        /// Value data type ids compared with a parameter's ValueDataType.Id in ToObject and
        /// ToObjectAsync; a parameter of either type whose Value is null is written in
        /// generic-value form instead of general-value form.
        /// </summary>
        private const int PredefinedValuesDataTypeId = 10;
        private const int CombinationOfSubValuesDataTypeId = 47;

        /// <summary>
        /// Controls loading of tests, resources and parameters, and is replaced by LazyLoadFrom
        /// when the node is read from source data; lazyChildren does the same for the children
        /// alone, so children load separately from the other content.
        /// </summary>
        private Lazy lazy;
        private Lazy lazyChildren;

        /// <summary>
        /// Sync info lookup that From uses to classify the source's StructureObjectId; FromAsync
        /// uses DataDisplayInfosAsync instead.
        /// </summary>
        [Obsolete] private static IInfoRepository DataDisplayInfos => InfoRepository.Default;
        private static IInfoRepositoryAsync DataDisplayInfosAsync => InfoRepositoryAsync.Default;

        /// <summary>
        /// True only while one of the load delegates built in LazyLoadFrom runs;
        /// StructureObjectList and TestList then skip their modifiability, parent-type and region
        /// checks, so loaded content is accepted as it is.
        /// </summary>
        protected internal bool IsInitializing { get; private set; }
        public string Guid { get; internal set; }
        public string Comment { get; set; }

        /// <summary>
        /// Gets all attached resources in this structure object.
        /// </summary>
        public List<AttachedResource> AttachedResources => lazy.Get(attachedResources);
        /// <summary>
        /// Backing list that the Load and LoadAsync delegates append to; the public property reads
        /// it through lazy.Get.
        /// </summary>
        protected List<AttachedResource> attachedResources;

        /// <summary>
        /// Gets all tests in this structure object.
        /// </summary>
        public TestList Tests => lazy.Get(tests);
        protected TestList tests;
        /// <summary>
        /// Before loading, this answers from the flag that LazyLoadFrom set to source.Tests.Count
        /// &gt; 0, so callers can check for tests without the list being filled; after loading, it
        /// answers from the list itself.
        /// </summary>
        public bool HasTests => lazy.IsValueLoaded ? tests.Count > 0 : lazy.GetFlag<bool>(HasTestsKey);

        /// <summary>
        /// Gets all measurements in this structure object, including those of its auto sequences.
        /// </summary>
        public IEnumerable<Measurement> AllMeasurements
        {
            get
            {
                // Builds a new list on each call. A SingleTest adds its one Measurement, an
                // AutoSequence adds its own AllMeasurements, so nested sequences are walked
                // recursively, and any other test kind adds nothing.
                var measurements = new List<Measurement>();

                foreach (ITest test in lazy.Get(tests))
                {
                    if (test is SingleTest singleTest)
                        measurements.Add(singleTest.Measurement);
                    else if (test is AutoSequence subSequence)
                        measurements.AddRange(subSequence.AllMeasurements);
                }

                return measurements;
            }
        }

        /// <summary>
        /// Gets all parameters defined in this structure object.
        /// </summary>
        public IEnumerable<StructureObjectParameter> Parameters => lazy.Get(parameters);
        protected List<StructureObjectParameter> parameters;
        /// <summary>
        /// Same flag-or-count rule as HasTests, using the HasParametersKey flag before loading.
        /// </summary>
        public bool HasParameters => lazy.IsValueLoaded ? parameters.Count > 0 : lazy.GetFlag<bool>(HasParametersKey);

        /// <summary>
        /// Gets the name of the structure object because it is unique.
        /// </summary>
        public abstract string Name { get; set; }

        /// <summary>
        /// Gets all child objects of the structure object.
        /// </summary>
        public StructureObjectList Children => lazyChildren.Get(children);
        /// <summary>
        /// Reads lazyChildren rather than lazy, so the answer reflects whether the children in
        /// particular have been loaded.
        /// </summary>
        public bool HasChildren => lazyChildren.IsValueLoaded ? children.Count > 0 : lazyChildren.GetFlag<bool>(HasChildrenKey);
        protected StructureObjectList children;

        /// <summary>
        /// Gets the parent of the structure object.
        /// </summary>
        [MapAttribute(Ignore = true)] public abstract StructureObject Parent { get; }
        /// <summary>
        /// The StructureObjectList that currently holds this node, or null. AddToList uses it to
        /// take the node out of its previous list when it joins another, and removals reset it to
        /// null.
        /// </summary>
        protected StructureObjectList ownerList = null;

        /// <summary>
        /// Appends an array of children at the end of the <see cref="Children"/> list.
        /// </summary>
        public async Task AddChildAsync(params StructureObject[] newChildren)
        {
            (await GetChildrenAsync()).AddRange(newChildren);
        }

        public abstract bool IsValid { get; }

		public abstract Task SetNameAsync(string name);
		public abstract Task SetParentAsync(StructureObject parent);

        /// <summary>
        /// Starts as an empty node. Both Lazy instances get no-op load delegates and all lists are
        /// empty, and the tests and children lists get this node as parent so that their insertion
        /// checks apply to it.
        /// </summary>
        protected StructureObject(IStructureObjectInfo info, Region region) : base(info, region)
        {
            lazy = new Lazy(loadAllDelegate: () => { }, loadAllAsyncDelegate: () => Task.CompletedTask);
            lazyChildren = new Lazy(loadAllDelegate: () => { }, loadAllAsyncDelegate: () => Task.CompletedTask);
            // Each instance gets its own identifier from SdkGuid.Create.
            Guid = SdkGuid.Create(36, true);

            attachedResources = new List<AttachedResource>();
            tests = new TestList(parent: this);
            parameters = new List<StructureObjectParameter>();
            children = new StructureObjectList(parent: this);
            ownerList = null;
        }

        /// <summary>
        /// Gets all child objects of the structure object.
        /// </summary>
        public Task<StructureObjectList> GetChildrenAsync() => lazyChildren.GetAsync(children);

        /// <summary>
        /// Converts this node and its whole subtree to an IciStructureObject. LoadAll runs first
        /// because the parameter loop below reads the parameters field directly rather than through
        /// the Parameters property.
        /// </summary>
        IciStructureObject IObjectInitializer<IciStructureObject>.ToObject()
        {
            lazy.LoadAll();
            // Maps the scalar members first. The lists below are filled separately, and the
            // parameter index is built from whatever parameters this mapping has already put on
            // the target.
            var target = Map<IdiContext>.From(from: this).To<IciStructureObject>();
            // Converts each child recursively and points its Parent at the new target, so the
            // output keeps the tree shape of this node.
            target.Children.AddRange(Children.Select(a => a.ToObject<IciStructureObject>()).Select(a => { a.Parent = target; return a; }));
            // CreateIciTest chooses the conversion by the initializer interface the test
            // implements and yields null for a test that matches none.
            target.Tests.AddRange(Tests.Select(CreateIciTest));
            target.Resources.AddRange(AttachedResources.Select(a => a.ToObject<IciProjectResource>()));

            // Indexes the target's existing parameters by ParameterId. Any parameter of this node
            // whose BaseId appears here keeps its mapped form and is skipped.
            Dictionary<int, IciBaseParameter> parametersIndex =
                target.Parameters.CreateIndex(a => a.ParameterId);

            foreach (StructureObjectParameter parameter in parameters)
            {
                IciBaseParameter value = null;
                if (parametersIndex.ContainsKey(parameter.BaseId))
                    value = parametersIndex[parameter.BaseId];

                if (value != null) continue;

                // Chooses the output form. For example, a parameter whose value data type id
                // equals PredefinedValuesDataTypeId and whose Value is null becomes a
                // NotAffiliatedText generic parameter; a non-null Value, or any other data type
                // id, gives a general-value parameter. Through the null-conditional, a parameter
                // without Info also falls to the general form.
                if (parameter.Info?.ValueDataType.Id == PredefinedValuesDataTypeId
                    && parameter.Value == null)
                    value = new IciBaseParameterWithGenericValue
                    {
                        Type = IciBaseParameterWithGenericValue.GenericValueType.NotAffiliatedText
                    };
                else if (parameter.Info?.ValueDataType.Id == CombinationOfSubValuesDataTypeId
                   && parameter.Value == null)
                    value = new IciBaseParameterWithGenericValue
                    {
                        Type = IciBaseParameterWithGenericValue.GenericValueType.ContainedParameters
                    };
                else
                    value = new IciBaseParameterWithGeneralValue();

                // The mapper fills the shared fields before the generic entries are appended
                // below.
                Map<IdiContext>.From(from: parameter).To(target: value);

                if (value is IciBaseParameterWithGenericValue genericValueParameter)
                {
                    // Emits one entry for each predefined value that has non-empty affiliated
                    // text, keyed by the predefined value's Info.Id, and drops values without
                    // text. The Load delegate reads these entries back by the same ids.
                    if (genericValueParameter.Type == IciBaseParameterWithGenericValue.GenericValueType.NotAffiliatedText)
                        genericValueParameter.Values.AddRange(
                            from predefinedValue in parameter.PredefinedValues.OfType<PredefinedValue>()
                            where !string.IsNullOrEmpty(parameter.GetAffiliatedTextFromValue(predefinedValue))
                            select new IciBaseParameterWithGenericValue.GenericValue
                            {
                                Id = predefinedValue.Info.Id,
                                Value = parameter.GetAffiliatedTextFromValue(predefinedValue),
                            });
                    else if (genericValueParameter.Type == IciBaseParameterWithGenericValue.GenericValueType.ContainedParameters)
                        genericValueParameter.Values.AddRange(
                            from containedParameter in parameter.ContainedParameters
                            where containedParameter.Value != null
                            where !string.IsNullOrEmpty(containedParameter.Value.GetKey())
                            select new IciBaseParameterWithGenericValue.GenericValue
                            {
                                // Keyed by the contained parameter's BaseId, which Load matches
                                // against ContainedParameters when reading back. Contained
                                // parameters with a null Value or an empty key are left out.
                                Id = containedParameter.BaseId,
                                Value = containedParameter.Value.GetKey(),
                            });
                    else
                        throw new NotImplementedException();
                }

                // A new parameter is appended at the end, after those the mapper put on the
                // target.
                if (!parametersIndex.ContainsKey(parameter.BaseId))
                    target.Parameters.Add(value);
            }

            return target;
        }

        /// <summary>
        /// Async form of ToObject with the same output. Children and resources are converted one at
        /// a time in order, while all tests are converted concurrently; Task.WhenAll returns
        /// results in the order of Tests, so test order is kept.
        /// </summary>
        async Task<IciStructureObject> IObjectInitializer<IciStructureObject>.ToObjectAsync()
        {
            await lazy.LoadAllAsync();
            var target = Map<IdiContext>.From(from: this).To<IciStructureObject>();

            // Each child's conversion is awaited before the next one starts, and its Parent is set
            // to the target as in ToObject.
            foreach (StructureObject child in await GetChildrenAsync())
            {
                var childObject = await child.ToObjectAsync<IciStructureObject>();
                childObject.Parent = target;
                target.Children.Add(childObject);
            }

            target.Tests.AddRange(
                (await Task.WhenAll(
                    from a in Tests
                    select CreateIciTestAsync(a))));

            foreach (AttachedResource resource in AttachedResources)
                target.Resources.Add(await resource.ToObjectAsync<IciProjectResource>());

            Dictionary<int, IciBaseParameter> parametersIndex =
                target.Parameters.CreateIndex(a => a.ParameterId);

            foreach (StructureObjectParameter parameter in parameters)
            {
                IciBaseParameter value = null;
                // TryGetValue does in one lookup what ContainsKey and the indexer do together in
                // ToObject.
                if (parametersIndex.TryGetValue(parameter.BaseId, out IciBaseParameter existing))
                    value = existing;

                if (value != null) continue;

                // Fetches the data type asynchronously, where ToObject reads ValueDataType
                // directly; the selection rules that follow are the same.
                var valueDataType = await parameter.Info?.GetValueDataTypeAsync();
                if (valueDataType.Id == PredefinedValuesDataTypeId
                    && parameter.Value == null)
                    value = new IciBaseParameterWithGenericValue
                    {
                        Type = IciBaseParameterWithGenericValue.GenericValueType.NotAffiliatedText
                    };
                else if (valueDataType.Id == CombinationOfSubValuesDataTypeId
                   && parameter.Value == null)
                    value = new IciBaseParameterWithGenericValue
                    {
                        Type = IciBaseParameterWithGenericValue.GenericValueType.ContainedParameters
                    };
                else
                    value = new IciBaseParameterWithGeneralValue();

                Map<IdiContext>.From(from: parameter).To(target: value);

                if (value is IciBaseParameterWithGenericValue genericValueParameter)
                {
                    if (genericValueParameter.Type == IciBaseParameterWithGenericValue.GenericValueType.NotAffiliatedText)
                        genericValueParameter.Values.AddRange(
                            from predefinedValue in parameter.PredefinedValues.OfType<PredefinedValue>()
                            where !string.IsNullOrEmpty(parameter.GetAffiliatedTextFromValue(predefinedValue))
                            select new IciBaseParameterWithGenericValue.GenericValue
                            {
                                Id = predefinedValue.Info.Id,
                                Value = parameter.GetAffiliatedTextFromValue(predefinedValue),
                            });
                    else if (genericValueParameter.Type == IciBaseParameterWithGenericValue.GenericValueType.ContainedParameters)
                    {
                        // Filters out null values first and calls GetKey once per contained
                        // parameter, keeping the same entries as the query in ToObject.
                        foreach (StructureObjectParameter containedParameter in parameter.ContainedParameters.Where(a => a.Value != null))
                        {
                            var key = containedParameter.Value.GetKey();
                            if (!string.IsNullOrEmpty(key))
                                genericValueParameter.Values.Add(new IciBaseParameterWithGenericValue.GenericValue
                                {
                                    Id = containedParameter.BaseId,
                                    Value = key,
                                });
                        }
                    }
                    else
                        throw new NotImplementedException();
                }

                if (!parametersIndex.ContainsKey(parameter.BaseId))
                    target.Parameters.Add(value);
            }

            return target;
        }

        /// <summary>
        /// Maps the source's scalar members onto this node at once, defers everything else to the
        /// Lazy instances built by LazyLoadFrom, and returns this same instance.
        /// </summary>
        object IObjectInitializer<IciStructureObject>.From(IciStructureObject source, params object[] context)
        {
            Map<IdiContext>.From(from: source).To(target: this);

            // LazyLoadFrom also assigns lazy and lazyChildren itself; this assignment stores the
            // same instance that it returns.
            lazy = LazyLoadFrom(source: source, context: context);
            return this;
        }

        /// <summary>
        /// Nothing is awaited here, as in the sync From; the async work runs later through the
        /// async load delegates.
        /// </summary>
        Task<object> IObjectInitializer<IciStructureObject>.FromAsync(IciStructureObject source, params object[] context)
        {
            Map<IdiContext>.From(from: source).To(target: this);

            lazy = LazyLoadFrom(source: source, context: context);

            return Task.FromResult<object>(this);
        }

        /// <summary>
        /// Builds the deferred loaders over source and installs them in lazyChildren and lazy. Each
        /// delegate captures source and context, sets IsInitializing while it runs and clears it in
        /// a finally block, so after a failing load the lists check insertions again.
        /// </summary>
        private Lazy LazyLoadFrom(IciStructureObject source, params object[] context)
        {
            Action LoadChildren = delegate
            {
                this.IsInitializing = true;
                try
                {
                    // Each child is created with context.AddSingle(Region), which carries this
                    // node's Region for the region lookup that the static From requires. The child
                    // then joins children while IsInitializing is set, so AddToList skips its
                    // parent-type and region checks.
                    children.AddRange(
                        source.Children.Select(a => StructureObject.From(source: a, context: context.AddSingle(Region))));
                }
                finally { this.IsInitializing = false; }
            };

            Func<Task> LoadChildrenAsync = async () =>
            {
                this.IsInitializing = true;
                try
                {
                    // Creates all children concurrently; Task.WhenAll yields them in source order
                    // before they are added.
                    children.AddRange(
                        await Task.WhenAll(
                            from a in source.Children
                            select StructureObject.FromAsync(source: a, context: context.AddSingle(Region))));
                }
                finally { this.IsInitializing = false; }
            };

            Action Load = delegate
            {
                this.IsInitializing = true;
                try
                {
                    // CreateTest returns null for a source test of an unrecognised kind, and such
                    // tests are dropped rather than added.
                    tests.AddRange(
                        source.Tests.Select(a => CreateTest(source: a, context: context)).Where(a => a != null));

                    foreach (IciProjectResource resource in source.Resources)
                        attachedResources.Add(AttachedResource.From(resource));

                    // Indexes existing parameters by Info.Id and matches source parameters on
                    // ParameterId. A new parameter goes into the index at once, so repeated
                    // ParameterIds in the source all map onto one StructureObjectParameter, each
                    // later mapping applied over the earlier one.
                    Dictionary<int, StructureObjectParameter> parametersIndex =
                        parameters.CreateIndex(a => a.Info.Id);

                    foreach (IciBaseParameter a in source.Parameters)
                    {
                        if (!parametersIndex.ContainsKey(a.ParameterId))
                        {
                            parametersIndex[a.ParameterId] = StructureObjectParameter.Create(a.ParameterId, Region, this);
                            parameters.Add(parametersIndex[a.ParameterId]);
                        }

                        var parameter = parametersIndex[a.ParameterId];

                        Map<IdiContext>.From(a).To(parameter);

                        if (a is IciBaseParameterWithGenericValue genericValueParameter)
                        {
                            // Indexes predefined values by Info.Id, the ids that ToObject writes
                            // into NotAffiliatedText entries. Each entry's Id must be present
                            // here, because the dictionary indexer in the next step throws
                            // KeyNotFoundException for a missing key.
                            Dictionary<int, Value> valuesIndex =
                                parameter.PredefinedValues.CreateIndex(v => ((PredefinedValue)v).Info.Id);

                            if (genericValueParameter.Type == IciBaseParameterWithGenericValue.GenericValueType.NotAffiliatedText)
                                genericValueParameter.Values.ForEach(v => parameter.SetAffiliatedTextToValue(valuesIndex[v.Id], v.Value));
                            else if (genericValueParameter.Type == IciBaseParameterWithGenericValue.GenericValueType.ContainedParameters)
                            {
                                // Matches ContainedParameters entries by BaseId, and ignores an
                                // entry that has no matching contained parameter.
                                foreach (var value in genericValueParameter.Values)
                                {
                                    var containedParameter = parameter.ContainedParameters
                                        .FirstOrDefault(b => b.BaseId == value.Id);
                                    if (containedParameter == null) continue;
                                    containedParameter.Set(value.Value);
                                }
                            }
                        }
                    }
                }
                finally { this.IsInitializing = false; }
            };

            // Async counterpart of Load. Tests and resources are created one at a time in source
            // order, and contained parameter values are set with SetAsync, awaited one after
            // another.
            Func<Task> LoadAsync = async () =>
            {
                this.IsInitializing = true;
                try
                {
                    foreach (IciTest test in source.Tests)
                    {
                        var created = await CreateTestAsync(source: test, context: context);
                        if (created != null)
                            tests.Add(created);
                    }

                    foreach (var resource in source.Resources)
                        attachedResources.Add(await AttachedResource.FromAsync(resource));

                    Dictionary<int, StructureObjectParameter> parametersIndex =
                        parameters.CreateIndex(a => a.Info.Id);

                    foreach (IciBaseParameter a in source.Parameters)
                    {
                        if (!parametersIndex.ContainsKey(a.ParameterId))
                        {
                            // CreateAsync takes the place of the sync Create used in Load. The new
                            // parameter is indexed at once, so later source entries with the same
                            // ParameterId reuse it.
                            parametersIndex[a.ParameterId] = await StructureObjectParameter.CreateAsync(a.ParameterId, Region, this);
                            parameters.Add(parametersIndex[a.ParameterId]);
                        }

                        var parameter = parametersIndex[a.ParameterId];

                        Map<IdiContext>.From(from: a).To(parameter);

                        if (a is IciBaseParameterWithGenericValue genericValueParameter)
                        {
                            Dictionary<int, Value> valuesIndex =
                                parameter.PredefinedValues.CreateIndex(v => ((PredefinedValue)v).Info.Id);

                            if (genericValueParameter.Type == IciBaseParameterWithGenericValue.GenericValueType.NotAffiliatedText)
                                genericValueParameter.Values.ForEach(v => parameter.SetAffiliatedTextToValue(valuesIndex[v.Id], v.Value));
                            else if (genericValueParameter.Type == IciBaseParameterWithGenericValue.GenericValueType.ContainedParameters)
                            {
                                foreach (var value in genericValueParameter.Values)
                                {
                                    var containedParameter = parameter.ContainedParameters
                                        .FirstOrDefault(b => b.BaseId == value.Id);
                                    if (containedParameter == null) continue;
                                    await containedParameter.SetAsync(value.Value);
                                }
                            }
                        }
                    }
                }
                finally { this.IsInitializing = false; }
            };

            // Sets the flags from the source counts now, so HasChildren, HasTests and
            // HasParameters answer without the loaders running. For example, a source with two
            // children and no tests gives HasChildren true and HasTests false before any loading.
            lazyChildren = new Lazy(loadAllDelegate: LoadChildren, loadAllAsyncDelegate: LoadChildrenAsync);
            lazyChildren.SetFlag(HasChildrenKey, (source.Children.Count > 0));

            lazy = new Lazy(loadAllDelegate: Load, loadAllAsyncDelegate: LoadAsync);
            lazy.SetFlag(HasTestsKey, (source.Tests.Count > 0)).SetFlag(HasParametersKey, (source.Parameters.Count > 0)).SetFlag(HasChildrenKey, (source.Children.Count > 0));

            return lazy;
        }

        /// <summary>
        /// Tries the source kinds in a fixed order: auto sequence, single test, predefined
        /// inspection, custom inspection. The first two go through Create with a factory that makes
        /// a new instance in this node's Region. A null result falls through to the next check, and
        /// a source that matches none yields null.
        /// </summary>
        private ITest CreateTest(IciTest source, params object[] context)
        {
            ITest test = source is IciAutoSequence autoSequence ? autoSequence.Create(() => new AutoSequence(Region), context) : null;
            if (test != null) return test;

            test = source is IciSingleTest singleTest ? singleTest.Create(() => new SingleTest(Region), context) : null;
            if (test != null) return test;

            if (source is IciPredefinedInspection predefinedInspection)
                return PredefinedInspection.From(predefinedInspection, Region, context);
            if (source is IciCustomInspection customInspection)
                return CustomInspection.From(customInspection, Region, context);
            return null;
        }

        /// <summary>
        /// Same dispatch as CreateTest, except that the two inspection kinds are built
        /// asynchronously.
        /// </summary>
        private async Task<ITest> CreateTestAsync(IciTest source, params object[] context)
        {
            ITest test = source is IciAutoSequence autoSequence ? autoSequence.Create(() => new AutoSequence(Region), context) : null;
            if (test != null) return test;

            test = source is IciSingleTest singleTest ? singleTest.Create(() => new SingleTest(Region), context) : null;
            if (test != null) return test;

            if (source is IciPredefinedInspection predefinedInspection)
                return await PredefinedInspection.FromAsync(predefinedInspection, Region, context);
            else if (source is IciCustomInspection customInspection)
                return await CustomInspection.FromAsync(customInspection, Region, context);
            return null;
        }

        /// <summary>
        /// Converts a test through the first initializer interface it implements that gives a
        /// non-null result, in the order auto sequence, single test, predefined inspection, custom
        /// inspection; returns null when none applies.
        /// </summary>
        private IciTest CreateIciTest(ITest test)
        {
            IciTest target = test is IObjectInitializer<IciAutoSequence> autoSequence ? autoSequence.ToObject() : null;
            if (target != null) return target;

            target = test is IObjectInitializer<IciSingleTest> singleTest ? singleTest.ToObject() : null;
            if (target != null) return target;

            target = test is IObjectInitializer<IciPredefinedInspection> predefinedInspection ? predefinedInspection.ToObject() : null;
            if (target != null) return target;

            return test is IObjectInitializer<IciCustomInspection> customInspection ? customInspection.ToObject() : null;
        }

        /// <summary>
        /// Async form of CreateIciTest, with the same order and the same fall-through on a null
        /// result.
        /// </summary>
        private async Task<IciTest> CreateIciTestAsync(ITest test)
        {
            if (test is IObjectInitializer<IciAutoSequence> autoSequence)
            {
                IciTest target = await autoSequence.ToObjectAsync();
                if (target != null) return target;
            }

            if (test is IObjectInitializer<IciSingleTest> singleTest)
            {
                IciTest target = await singleTest.ToObjectAsync();
                if (target != null) return target;
            }

            if (test is IObjectInitializer<IciPredefinedInspection> predefinedInspection)
            {
                IciTest target = await predefinedInspection.ToObjectAsync();
                if (target != null) return target;
            }

            if (test is IObjectInitializer<IciCustomInspection> customInspection)
                return await customInspection.ToObjectAsync();

            return null;
        }

        /// <summary>
        /// Creates the StructureObject subtype that fits a source and fills it. The context must
        /// contain a Region, or ArgumentException is thrown. An id unknown to the info repository
        /// gives an UnknownStructureObject, an obsolete id an instance from
        /// EmptyStructureObject.Obsolete.Create with its info and the region, and any other id an
        /// EmptyStructureObject.
        /// </summary>
        internal static StructureObject From(IciStructureObject source, params object[] context)
        {
            // OfType<Region?> matches boxed Region values in context, so the first Region passed
            // in is used.
            Region? region = context.OfType<Region?>().FirstOrDefault();
            if (!region.HasValue) throw new ArgumentException("context,region expected.", nameof(context));

            var structureObjectInfo = DataDisplayInfos.StructureObjectInfoList.FirstOrDefault(a => a.Id == source.StructureObjectId);
            StructureObject target;
            if (structureObjectInfo == null)
                target = new UnknownStructureObject(source.StructureObjectId, region.Value);
            else if (structureObjectInfo.IsObsolete)
                target = EmptyStructureObject.Obsolete.Create(structureObjectInfo, region.Value);
            else
                target = EmptyStructureObject.Create(source.StructureObjectId, region.Value);

            ((IObjectInitializer<IciStructureObject>)target).From(source, context);
            return target;
        }

        /// <summary>
        /// Async form of From that looks the info up by id in the async repository and awaits both
        /// the creation and FromAsync.
        /// </summary>
        internal static async Task<StructureObject> FromAsync(IciStructureObject source, params object[] context)
        {
            Region? region = context.OfType<Region?>().FirstOrDefault();
            if (!region.HasValue) throw new ArgumentException("context,region expected.", nameof(context));

            var structureObjectInfo = await DataDisplayInfosAsync.GetStructureObjectInfoById(source.StructureObjectId);
            StructureObject target;
            if (structureObjectInfo == null)
                target = new UnknownStructureObject(source.StructureObjectId, region.Value);
            else if (structureObjectInfo.IsObsolete)
                target = await EmptyStructureObject.Obsolete.CreateAsync(structureObjectInfo, region.Value);
            else
                target = await EmptyStructureObject.CreateAsync(source.StructureObjectId, region.Value);

            await ((IObjectInitializer<IciStructureObject>)target).FromAsync(source, context);
            return target;
        }

        /// <summary>
        /// List of child nodes owned by parent. Add, the indexer, Insert and the range methods all
        /// go through AddToList, which applies the parent's rules and moves the item out of any
        /// previous list; removals check only that the parent is modifiable.
        /// </summary>
        public class StructureObjectList : IList<StructureObject>
        {
            private List<StructureObject> list;
            private StructureObject parent;

            public StructureObject this[int index]
            {
                get => list[index];
                set
                {
                    // Replacing a slot detaches the old occupant by clearing its ownerList, but
                    // only after AddToList has accepted the new item; a value that is ignored or
                    // rejected leaves the slot unchanged.
                    var existing = list[index];
                    AddToList(value, (a) => { list[index] = a; existing.ownerList = null; });
                }
            }

            public int Count => list.Count;
            public bool IsReadOnly => false;

            public void Add(StructureObject item) => AddToList(item, (a) => list.Add(a));

            /// <summary>
            /// Checks in order. A null item is ignored, and so is an item already in this list, so
            /// Insert cannot move an item within the same list. When there is a parent that is not
            /// initializing, the parent must be modifiable, the item's info must list the parent's
            /// BaseId as an allowed parent, and the two regions must match. Only then is the item
            /// added, taken out of its previous list and marked as owned here.
            /// </summary>
            private void AddToList(StructureObject item, Action<StructureObject> addAction)
            {
                if (item == null) return;
                if (item.ownerList == this) return;

                if (parent != null && !parent.IsInitializing)
                {
                    if (!parent.IsModifiable) throw new UnmodifiableException();

                    if (!(item.Info.ParentInfoList.FirstOrDefault(a => a.StructureObjectId == parent.BaseId) != null))
                        throw new UnsupportedStructureObjectParentException(structureObjectId: parent.BaseId);

                    if (parent.Region != item.Region) throw new RegionMismatchException();
                }

                // The previous list's Remove runs after the add and clears ownerList, which is
                // then set to this list.
                addAction(item);

                if (item.ownerList != null) item.ownerList.Remove(item: item);
                item.ownerList = this;
            }

            public void AddRange(IEnumerable<StructureObject> collection)
            {
                foreach (var item in collection) Add(item);
            }

            /// <summary>
            /// Removes from the front one item at a time, so each item passes RemoveAt's
            /// modifiability check and has its ownerList cleared.
            /// </summary>
            public void Clear()
            {
                while (Count > 0) RemoveAt(0);
            }

            public bool Contains(StructureObject item) => list.Contains(item: item);

            public void CopyTo(StructureObject[] array, int arrayIndex) =>
                list.CopyTo(array: array, arrayIndex: arrayIndex);

            public IEnumerator<StructureObject> GetEnumerator() => ((IEnumerable<StructureObject>)list).GetEnumerator();

            public int IndexOf(StructureObject item) => list.IndexOf(item: item);

            public void Insert(int index, StructureObject item)
            {
                AddToList(item, (a) => list.Insert(index: index, item: a));
            }

            /// <summary>
            /// Takes a snapshot of the collection, then inserts each item right after the one
            /// before, keeping their order. For example, index 2 with [x, y] puts x at 2 and y at
            /// 3.
            /// </summary>
            public void InsertRange(int index, IEnumerable<StructureObject> collection)
            {
                var a = collection.ToArray();

                int i = 0;
                while (i < a.Length) Insert(index + i, a[i++]);
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => ((IEnumerable<StructureObject>)list).GetEnumerator();

            internal StructureObject Parent => parent;

            /// <summary>
            /// Clears ownerList only when the item was actually in the list.
            /// </summary>
            public bool Remove(StructureObject item)
            {
                if (parent != null && !parent.IsModifiable)
                    throw new UnmodifiableException();

                var removed = list.Remove(item: item);

                if (removed) item.ownerList = null;
                return removed;
            }

            public void RemoveAt(int index)
            {
                if (parent != null && !parent.IsModifiable)
                    throw new UnmodifiableException();

                var item = list[index];
                list.RemoveAt(index: index);

                item.ownerList = null;
            }

            /// <summary>
            /// Removes count items at the same index, because each removal shifts the later items
            /// down. For example, index 1 and count 2 on [a, b, c, d] leaves [a, d].
            /// </summary>
            public void RemoveRange(int index, int count)
            {
                int i = 0;
                while (i++ < count) RemoveAt(index);
            }

            /// <summary>
            /// Flattens the whole subtree depth-first, each node before its children. For example,
            /// a list [A, C] where A has child B gives A, B, C. The sync form reads Children and
            /// the async form uses GetChildrenAsync.
            /// </summary>
            public IEnumerable<StructureObject> Flatten() => MakeAFlatList(inputList: this);

            public Task<IEnumerable<StructureObject>> FlattenAsync() => MakeAFlatListAsync(inputList: this);

            private static IEnumerable<StructureObject> MakeAFlatList(StructureObjectList inputList)
            {
                var flatList = new List<StructureObject>();
                foreach (var structureObject in inputList)
                {
                    flatList.Add(structureObject);

                    var children = structureObject.Children;
                    if (children.Count <= 0) continue;
                    flatList.AddRange(MakeAFlatList(inputList: children));
                }
                return flatList;
            }

            private static async Task<IEnumerable<StructureObject>> MakeAFlatListAsync(StructureObjectList inputList)
            {
                var flatList = new List<StructureObject>();
                foreach (var structureObject in inputList)
                {
                    flatList.Add(structureObject);

                    var children = await structureObject.GetChildrenAsync();
                    if (children.Count <= 0) continue;
                    flatList.AddRange(await MakeAFlatListAsync(inputList: children));
                }
                return flatList;
            }

            /// <summary>
            /// The parameterless constructor leaves parent null, which turns off every insertion
            /// and removal check.
            /// </summary>
            internal StructureObjectList() { this.list = new List<StructureObject>(); }
            internal StructureObjectList(StructureObject parent) : this() { this.parent = parent; }
        }

        /// <summary>
        /// List of tests for parent. It checks modifiability and region on insertion and
        /// modifiability on removal, but unlike StructureObjectList it tracks no ownership, so one
        /// test can be in several lists.
        /// </summary>
        public class TestList : IList<ITest>
        {
            private List<ITest> list;
            private StructureObject parent;

            public ITest this[int index]
            {
                get => list[index];
                set => AddToList(value, a => list[index] = a);
            }

            public int Count => list.Count;
            public bool IsReadOnly => false;

            public void Add(ITest item) => AddToList(item, (a) => list.Add(a));

            private void AddToList(ITest item, Action<ITest> addAction)
            {
                if (item == null) return;

                if (parent != null && !parent.IsInitializing)
                {
                    if (!parent.IsModifiable) throw new UnmodifiableException();

                    // CustomInspection items are exempt from the region check.
                    if (!(item is CustomInspection))
                        if (parent.Region != item.Region) throw new RegionMismatchException();
                }

                addAction(item);
            }

            public void AddRange(IEnumerable<ITest> collection)
            {
                foreach (var item in collection) Add(item);
            }

            public void Clear()
            {
                while (Count > 0) RemoveAt(0);
            }

            public bool Contains(ITest item) => list.Contains(item: item);

            public void CopyTo(ITest[] array, int arrayIndex) =>
                list.CopyTo(array: array, arrayIndex: arrayIndex);

            public IEnumerator<ITest> GetEnumerator() => ((IEnumerable<ITest>)list).GetEnumerator();

            public int IndexOf(ITest item) => list.IndexOf(item: item);

            public void Insert(int index, ITest item)
            {
                AddToList(item, (a) => list.Insert(index: index, item: a));
            }

            public void InsertRange(int index, IEnumerable<ITest> collection)
            {
                var a = collection.ToArray();

                int i = 0;
                while (i < a.Length) Insert(index + i, a[i++]);
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => ((IEnumerable<ITest>)list).GetEnumerator();

            internal StructureObject Parent => parent;

            public bool Remove(ITest item)
            {
                if (parent != null && !parent.IsModifiable)
                    throw new UnmodifiableException();

                return list.Remove(item: item);
            }

            public void RemoveAt(int index)
            {
                if (parent != null && !parent.IsModifiable)
                    throw new UnmodifiableException();

                var item = list[index];
                list.RemoveAt(index: index);
            }

            public void RemoveRange(int index, int count)
            {
                int i = 0;
                while (i++ < count) RemoveAt(index);
            }

            /// <summary>
            /// parent defaults to null, which turns off all checks.
            /// </summary>
            internal TestList(StructureObject parent = null)
            {
                this.parent = parent;
                this.list = new List<ITest>();
            }
        }
    }
}
