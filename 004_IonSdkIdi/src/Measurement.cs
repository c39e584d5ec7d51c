/*
 * Models a measurement whose results, limits, parameters, graphs and configurator are filled from
 * an IciMeasurement and written back into one. The static From and FromAsync choose an unknown,
 * empty or valid subclass from the measurement id, the instrument Guids and an optional directive,
 * then run the instance From/FromAsync on it. Those map header data and instruments at once, but
 * hand the collections to a Framework.Lazy built around LoadAll or LoadAllAsync, so they are
 * filled only on demand. Until that load runs, the Has* properties answer from flags recorded from
 * the source. ToObject and ToObjectAsync force the load and convert everything back; each sync
 * method has an async twin that takes the same steps.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Ddr.Models.MeasurementModels;
using Ion.Sdk.Framework;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Shared;
using Ion.Sdk.Framework.Mapper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// A measurement with its results, limits, parameters, graphs and configurator.
    /// Can be a valid, an empty or an unknown measurement, depending on the reference data.
    /// </summary>
    [DebuggerDisplay("{" + nameof(Info) + ".Name}")]
    [Guid("E33545F3-9561-4A8E-A435-FA7F2284CD33")]
    public abstract class Measurement : Container<IMeasurementInfo>, IObjectInitializer<IciMeasurement>, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts with loaders that do nothing, so a measurement built only by the constructor has
        /// nothing deferred; both instance From methods replace this with loaders bound to their
        /// source and context.
        /// </summary>
        private Framework.Lazy lazy = new Framework.Lazy(() => { }, () => Task.CompletedTask);

        #region protected fields

        /// <summary>
        /// Backing lists shared by the public getters, LoadAll/LoadAllAsync and
        /// ToObject/ToObjectAsync; the constructor creates all four, so they are never null unless
        /// a subclass reassigns them.
        /// </summary>
        protected internal List<MeasurementResult>          results;
        protected internal List<MeasurementParameter>       parameters;
        protected internal List<MeasurementResultLimit>     limits;
        protected internal List<MeasurementGraph>           graphs;
        /// <summary>
        /// Set only by LoadAll/LoadAllAsync when the source carries a configurator; its presence
        /// also decides which branch those methods take when loading parameters.
        /// </summary>
        protected          Configurator                     configurator;  // null if not available

        /// <summary>
        /// Status has only a getter, so the Map attribute ties this field to the Status name and
        /// lets mapping fill it.
        /// </summary>
        [Map(Property = nameof(Status))]
        protected Ddr.GeneralStatus status;

        /// <summary>
        /// Readonly and never reassigned, so callers holding the Instruments enumerable see every
        /// later Clear and AddRange made by the From methods.
        /// </summary>
        protected readonly List<Instrument> instruments = new List<Instrument>();  // not null

        #endregion protected fields



        /// <summary>
        /// Subclasses decide what their default state is; the sync and async forms are expected to
        /// reach the same result.
        /// </summary>
        public abstract void ResetToDefault();
        public abstract Task ResetToDefaultAsync();

        public abstract bool IsValid { get; }

        /// <summary>
        /// Defaults to true; a subclass can override it to report that obsolete members are not
        /// allowed.
        /// </summary>
        protected virtual bool AllowObsoleteMembers { get; } = true;



        #region properties

        public string Guid     { get; internal set; }
        public string BaseGuid { get; internal set; }
        /// <summary>
        /// Returns the live internal list rather than a copy, so it reflects instruments added or
        /// cleared by the From methods.
        /// </summary>
        public IEnumerable<Instrument> Instruments 
        { 
            get                                                 
            { 
                return instruments; 
            } 
        }

        /// <summary>Sets or gets user.</summary>
        [Map(Source = "UserGuid")] 
        public User User        { get; internal set; }



        /// <summary>
        /// Read-only for callers; it changes only through the mapped status field or the
        /// forced-empty path in the static From methods.
        /// </summary>
        public GeneralStatus Status                                                     { get { return this.status; } }

        /// <summary>Sets or gets comment.</summary>
        public string Comment                                                           { get; set; }


        /// <summary>Gets a list of results, never null.</summary>
        public IEnumerable<MeasurementResult> Results                                   { get  { return this.lazy.Get(results); } }
        /// <summary>
        /// Once the lazy data is loaded this counts the real list; before that it reads the flag
        /// stored from the source's Results count, so asking does not trigger a load.
        /// </summary>
        public bool HasResults                                                          { get { return this.lazy.IsValueLoaded ? this.results.Count > 0 : this.lazy.GetFlag<bool>("HasResults"); } }

        /// <summary>Gets a list of parameters, never null.</summary>
        public IEnumerable<MeasurementParameter> Parameters                             { get  { return this.lazy.Get(parameters); } }
        /// <summary>
        /// Same pattern as HasResults: real count after loading, otherwise the flag set from the
        /// source's Parameters count.
        /// </summary>
        public bool HasParameters                                                       { get { return this.lazy.IsValueLoaded ? this.parameters.Count > 0 : this.lazy.GetFlag<bool>("HasParameters"); } }

        /// <summary>Gets a list of limits, never null.</summary>
        public IEnumerable<MeasurementResultLimit> Limits                               { get  { return this.lazy.Get(limits); } }
        /// <summary>
        /// Same pattern as HasResults: real count after loading, otherwise the flag set from the
        /// source's Limits count.
        /// </summary>
        public bool HasLimits                                                           { get { return this.lazy.IsValueLoaded ? this.limits.Count > 0 : this.lazy.GetFlag<bool>("HasLimits"); } }

        /// <summary>Gets configurator, null if unavailable.</summary>
        public Configurator Configurator                                                { get { this.lazy.LoadAll(); return configurator; } }
        /// <summary>
        /// Reads the field only after loading; before that it returns the flag set from whether the
        /// source had a configurator. LoadAll and LoadAllAsync read this property to pick their
        /// parameter branch.
        /// </summary>
        public bool HasConfigurator                                                     { get { return this.lazy.IsValueLoaded ? this.configurator != null : this.lazy.GetFlag<bool>("HasConfigurator"); } }

        /// <summary>Gets a list of graphics, never null.</summary>
        public IEnumerable<MeasurementGraph> Graphs                                     { get  { return this.lazy.Get(graphs); } }
        /// <summary>
        /// Same pattern as HasResults: real count after loading, otherwise the flag set from the
        /// source's Graphs count.
        /// </summary>
        public bool HasGraphs                                                           { get { return this.lazy.IsValueLoaded ? this.graphs.Count > 0 : this.lazy.GetFlag<bool>("HasGraphs"); } }

        /// <summary>
        /// Both conditions must hold: with one instrument but status NotRun this is false, and with
        /// status set but no instruments it is also false.
        /// </summary>
        public bool WasMeasured                                                         { get { return this.Instruments.Any() && this.Status != GeneralStatus.NotRun; } }

        #endregion properties



        /// <summary>
        /// Create a copy of this item.
        /// </summary>
        public Measurement Clone()                                                                                                          { return EmptyMeasurement.From(this); }

        /// <summary>
        /// Create a copy of this item.
        /// </summary>
        public Task<Measurement> CloneAsync()                                                                                               { return EmptyMeasurement.FromAsync(this); }


        /// <summary>
        /// Raised only through OnChanged, which subclasses call.
        /// </summary>
        public event EventHandler<MeasurementChangedEventArgs> Changed;

        /// <summary>
        /// The null-conditional invoke makes raising the event a no-op when nobody has subscribed.
        /// </summary>
        protected virtual void OnChanged(MeasurementChangedEventArgs args)
        {
            Changed?.Invoke(this, args);
        }



        #region constructors

        /// <summary>
        /// Resets every member to an unmeasured, empty state: no Guids, no instruments, status
        /// NotRun and four new empty lists. This is why the list getters can promise a non-null
        /// result.
        /// </summary>
        protected Measurement(IMeasurementInfo measurementInfo, Region region) : base(measurementInfo, region)
        {
            Guid     = null;
            BaseGuid = null;
            instruments.Clear();
            status     = GeneralStatus.NotRun;
            results    = new List<MeasurementResult>();
            parameters = new List<MeasurementParameter>();
            limits     = new List<MeasurementResultLimit>();
            graphs     = new List<MeasurementGraph>();
        }

        #endregion constructors



        #region INotifyPropertyChanged

        /// <summary>
        /// Raised by the instance From methods for the Has* flags and the header properties after a
        /// reload.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Takes the property name as a string because the Has* notifications are raised with
        /// literal names.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged


        /// <summary>
        /// Fill measurement information from the source. Called by From() after mapping.
        /// </summary>
        protected internal virtual void FillMembersFrom(object source)                                                                      { }

        /// <summary>
        /// Fill measurement information from the source asynchronously. Called by FromAsync() after mapping.
        /// </summary>
        protected internal virtual Task FillMembersFromAsync(object source)                                                                 { return Task.CompletedTask; }


        /// <summary>
        /// Hook that runs as the last step of LoadAll and LoadAllAsync, after every collection and
        /// the configurator are filled.
        /// </summary>
        protected virtual void AfterLoadFrom() { }





        #region IObjectInitializer<IciMeasurement> implementation

        #region FROM OBJECT

        /// <summary>
        /// Maps the header first, then forces the lazy load so the backing lists are complete
        /// before they are converted.
        /// </summary>
        IciMeasurement IObjectInitializer<IciMeasurement>.ToObject()
        {
            var          result = Map<IdiContext>.From(this).To<IciMeasurement>();
            this.lazy.LoadAll();

            // Skips instruments whose Guid is null or empty, such as placeholders that never got
            // one.
            result.InstrumentGuids.AddRange(instruments.Where(a => !string.IsNullOrEmpty(a.Guid)).Select(a => a.Guid));

            // Only results and limits that carry a value are written; one with a null Value is
            // dropped from the output.
            result.Results.AddRange(results.Where(a => a.Value != null).Select(a => Map<IdiContext>.From(a).To<IciMeasurementResult>()));
            result.Limits .AddRange(limits .Where(a => a.Value != null).Select(a => Map<IdiContext>.From(a).To<IciMeasurementLimit>()));
            
            // Graphs convert themselves through their own ToObject rather than through the mapper.
            if (graphs.Count > 0)
            {
                result.Graphs.AddRange(graphs.Select(a => a.ToObject<IciMeasurementGraph>()));
            }

            // Indexes any parameters the header mapping already placed into result.Parameters,
            // keyed by ParameterId, so a local parameter with the same BaseId is skipped instead
            // of being added twice.
            var parametersDictionary = result.Parameters.CreateIndex(a => a.ParameterId);
            // A parameter with a null Value is still written when its type is AffiliationFromFile
            // or KeyValuesArray, since its data can sit in predefined values or contained
            // parameters instead.
            foreach (var parameter in parameters.Where(a => a.Value != null || a.IsValueType(ValueDataType.AffiliationFromFile) || a.IsValueType(ValueDataType.KeyValuesArray)))
            {
                IciBaseParameter item;
                if (!parametersDictionary.TryGetValue(parameter.BaseId, out item))
                {
                    // The value data type id picks the item shape: id 10 gives a Matches generic
                    // item, id 47 a KeyValueCollection generic item, and any other id, or missing
                    // Info, a general-value item.
                    if (parameter.Info?.ValueDataType.Id == MatchesValueDataTypeId)
                    {
                        item = new IciBaseParameterWithGenericValue() { Type = IciBaseParameterWithGenericValue.GenericValueType.Matches };
                    }
                    else if (parameter.Info?.ValueDataType.Id == KeyValueCollectionValueDataTypeId)
                    {
                        item = new IciBaseParameterWithGenericValue() { Type = IciBaseParameterWithGenericValue.GenericValueType.KeyValueCollection };
                    }
                    else
                    {
                        item = new IciBaseParameterWithGeneralValue();
                    }

                    // Maps into the item created above rather than a new one, so the chosen
                    // concrete type and its Type setting are kept.
                    Map<IdiContext>.From(parameter).To<IciBaseParameter>(item);

                    if (item is IciBaseParameterWithGenericValue value)
                    {
                        if (value.Type == IciBaseParameterWithGenericValue.GenericValueType.Matches)
                        {
                            // Writes one entry per predefined value that has non-empty affiliated
                            // text, keyed by that value's Info.Id. For example, three predefined
                            // values where only two have text give two entries.
                            value.Values.AddRange(parameter.PredefinedValues.OfType<PredefinedValue>().Where(a => !string.IsNullOrEmpty(parameter.GetAffiliatedTextFromValue(a))).Select(a => new IciBaseParameterWithGenericValue.GenericValue() { Id = a.Info.Id, Value = parameter.GetAffiliatedTextFromValue(a) }));
                        }
                        else if (value.Type == IciBaseParameterWithGenericValue.GenericValueType.KeyValueCollection)
                        {
                            // Writes one entry per contained parameter that has a value with a
                            // non-empty key, keyed by the contained parameter's BaseId.
                            value.Values.AddRange(parameter.ContainedParameters.Where(a => a.Value != null).Where(a => !string.IsNullOrEmpty(a.Value.GetKey())).Select(a => new IciBaseParameterWithGenericValue.GenericValue() { Id = a.BaseId, Value = a.Value.GetKey() }));
                        }
                        else
                        {
                            throw new NotSupportedException();
                        }
                    }                 


                    result.Parameters.Add(item);
                }
            }

            return result;
        }
        
        /// <summary>
        /// Same steps as ToObject, but the lazy load, graph conversion, type checks and data type
        /// lookup are awaited.
        /// </summary>
        async Task<IciMeasurement> IObjectInitializer<IciMeasurement>.ToObjectAsync()
        {
            var result = Map<IdiContext>.From(this).To<IciMeasurement>();
            await this.lazy.LoadAllAsync();

            result.InstrumentGuids.AddRange(instruments.Where(a => !string.IsNullOrEmpty(a.Guid)).Select(a => a.Guid));

            result.Results.AddRange(results.Where(a => a.Value != null).Select(a => Map<IdiContext>.From(a).To<IciMeasurementResult>()));
            result.Limits .AddRange(limits .Where(a => a.Value != null).Select(a => Map<IdiContext>.From(a).To<IciMeasurementLimit>()));

            if (graphs.Count > 0)
            {
                // Graphs are converted one after another, so the output keeps the list order.
                foreach (var graph in graphs)
                {
                    result.Graphs.Add(await graph.ToObjectAsync<IciMeasurementGraph>());
                }
            }

            var parametersDictionary = result.Parameters.CreateIndex(a => a.ParameterId);

            // Async form of the filter in ToObject: the two type checks are awaited and run only
            // when Value is null, because of the short-circuiting ||.
            var parameters = await this.parameters.WhereAsync(async a => a.Value != null || await a.IsValueTypeAsync(ValueDataType.AffiliationFromFile) || await a.IsValueTypeAsync(ValueDataType.KeyValuesArray));
            foreach (var parameter in parameters)
            {
                IciBaseParameter item;
                if (!parametersDictionary.TryGetValue(parameter.BaseId, out item))
                {                    
                    // The value data type is fetched asynchronously; when Info is null it stays
                    // null, which leads to the general-value item below.
                    var parameterValueTypeInfo = ((parameter.Info != null) ? (await parameter.Info.GetValueDataTypeAsync()) : null);

                    if (parameterValueTypeInfo != null && parameterValueTypeInfo.Id == MatchesValueDataTypeId)
                    {
                        item = new IciBaseParameterWithGenericValue() { Type = IciBaseParameterWithGenericValue.GenericValueType.Matches };
                    }
                    else if (parameterValueTypeInfo != null && parameterValueTypeInfo.Id == KeyValueCollectionValueDataTypeId)
                    {
                        item = new IciBaseParameterWithGenericValue() { Type = IciBaseParameterWithGenericValue.GenericValueType.KeyValueCollection };
                    }
                    else
                    {
                        item = new IciBaseParameterWithGeneralValue();
                    }

                    Map<IdiContext>.From(parameter).To<IciBaseParameter>(item);

                    if (item is IciBaseParameterWithGenericValue value)
                    {
                        if (value.Type == IciBaseParameterWithGenericValue.GenericValueType.Matches)
                        {
                            value.Values.AddRange(parameter.PredefinedValues.OfType<PredefinedValue>().Where(a => !string.IsNullOrEmpty(parameter.GetAffiliatedTextFromValue(a))).Select(a => new IciBaseParameterWithGenericValue.GenericValue() { Id = a.Info.Id, Value = parameter.GetAffiliatedTextFromValue(a) }));
                        }
                        else if (value.Type == IciBaseParameterWithGenericValue.GenericValueType.KeyValueCollection)
                        {
                            // Same rule as the sync version, written as a loop so each key is read
                            // once: entries need a non-null value and a non-empty key.
                            foreach (var containedParameter in parameter.ContainedParameters.Where(a => a.Value != null))
                            {
                                var key = containedParameter.Value.GetKey();
                                if (!string.IsNullOrEmpty(key))
                                {
                                    value.Values.Add(new IciBaseParameterWithGenericValue.GenericValue() { Id = containedParameter.BaseId, Value = key });
                                }
                            }
                        }
                        else
                        {
                            throw new NotSupportedException();
                        }
                    }                 


                    result.Parameters.Add(item);
                }
            }

            return result;
        }

        #endregion FROM OBJECT


        /// <summary>
        /// Keeps the current Guid before mapping so it can be restored if the source supplies none,
        /// and clears instruments so a repeated call does not append to an earlier list.
        /// </summary>
        object IObjectInitializer<IciMeasurement>.From(IciMeasurement source, params object[] context)
        {
            var guid      = Guid;
            var workspace = context.OfType<Workspace>().FirstOrDefault();
            instruments.Clear();

            // The mapper receives the whole context; FillMembersFrom then lets a subclass copy
            // extra data from the same source.
            Map<IdiContext>.From(source).To(this, context);
            FillMembersFrom(source);

            // If mapping left Guid null, the Guid held before the call is put back. For example, a
            // measurement with Guid "A" reloaded from a source without one keeps "A".
            if (Guid == null)
            {
                Guid = guid;
            }

            if (source.InstrumentGuids.Any())
            {
                // Each Guid resolves to the workspace instrument with that Guid when a Workspace
                // is in the context; otherwise, or if none matches, a new Instrument holding only
                // the Guid stands in.
                instruments.AddRange(source.InstrumentGuids.Select(id => workspace?.Instruments.FirstOrDefault(b => b.Guid == id) ?? new Instrument() { Guid = id }));
            }

            // The loaders capture source and context, so collections are filled from this source
            // only when first needed; calling From again replaces them and starts a new load.
            this.lazy = new Framework.Lazy(() => LoadAll(source, context), 
                () => LoadAllAsync(source, context));

            // These flags let the Has* properties answer from the source counts before the
            // collections are loaded. For example, a source with two results sets HasResults to
            // true while results is still empty.
            this.lazy.SetFlag("HasResults",       source.Results    .Count > 0)
                     .SetFlag("HasLimits",        source.Limits     .Count > 0)
                     .SetFlag("HasParameters",    source.Parameters .Count > 0)
                     .SetFlag("HasGraphs",        source.Graphs     .Count > 0)
                     .SetFlag("HasConfigurator",  source.Configurator != null);

            // Notifies bindings that the Has* values may have changed, since they now read from
            // the new flags.
            OnPropertyChanged("HasResults");
            OnPropertyChanged("HasLimits");
            OnPropertyChanged("HasParameters");
            OnPropertyChanged("HasGraphs");
            OnPropertyChanged("HasConfigurator");

            OnPropertyChanged(nameof(Context));
            OnPropertyChanged(nameof(Status));
            OnPropertyChanged(nameof(Region));
            OnPropertyChanged(nameof(Comment));

            return this;
        }


        
        /// <summary>
        /// Async twin of From: the same steps, with FillMembersFromAsync awaited and the same lazy
        /// loaders and flags installed.
        /// </summary>
        async Task<object> IObjectInitializer<IciMeasurement>.FromAsync(IciMeasurement source, params object[] context)
        {
            var guid      = Guid;
            var workspace = context.OfType<Workspace>().FirstOrDefault();
            instruments.Clear();

            Map<IdiContext>.From(source).To(this, context);
            await FillMembersFromAsync(source);

            if (Guid == null)
            {
                Guid = guid;
            }

            if (source.InstrumentGuids.Any())
            {
                instruments.AddRange(source.InstrumentGuids.Select(id => workspace?.Instruments.FirstOrDefault(b => b.Guid == id) ?? new Instrument() { Guid = id }));
            }

            // Same sync and async loader pair as in From, so either access style on the lazy
            // object can trigger the load.
            lazy = new Framework.Lazy(() => LoadAll(source, context), () => LoadAllAsync(source, context));

            this.lazy.SetFlag("HasResults",       source.Results    .Count > 0)
                     .SetFlag("HasLimits",        source.Limits     .Count > 0)
                     .SetFlag("HasParameters",    source.Parameters .Count > 0)
                     .SetFlag("HasGraphs",        source.Graphs     .Count > 0)
                     .SetFlag("HasConfigurator",  source.Configurator != null);

            OnPropertyChanged("HasResults");
            OnPropertyChanged("HasLimits");
            OnPropertyChanged("HasParameters");
            OnPropertyChanged("HasGraphs");
            OnPropertyChanged("HasConfigurator");

            OnPropertyChanged(nameof(Context));
            OnPropertyChanged(nameof(Status));
            OnPropertyChanged(nameof(Region));
            OnPropertyChanged(nameof(Comment));
            
            return this;
        }

        

        /// <summary>
        /// Merges the source collections into the existing lists, keyed by info id: entries already
        /// present are updated in place and unknown ids get placeholder objects. Duplicate ids in
        /// the source map onto the same object one after another, so the later one wins.
        /// </summary>
        private void LoadAll(IciMeasurement source, params object[] context)
        {
            // With no directive in the context, FirstOrDefault gives the enum's default value.
            var directive = context.OfType<ObjectInitializerDirective>().FirstOrDefault();


            // LoadAllResults
            if (directive != ObjectInitializerDirective.CreateEmptyTypes)
            {
                // CreateEmptyTypes skips results entirely, so the forced-empty path of the static
                // From keeps whatever results the object already had.
                var resultsIndex = results.CreateIndex(a => a.Info.Id);
                foreach (var iciResult in source.Results)
                {
                    if (!resultsIndex.ContainsKey(iciResult.ResultId))
                    {
                        // An id with no matching result gets an UnknownMeasurementResult tied to
                        // this measurement and region. It is stored in the index too, so a
                        // duplicate id later in the source reuses it.
                        resultsIndex[iciResult.ResultId] = UnknownMeasurementResult.Create(iciResult.ResultId, this.Region, this);
                        results.Add(resultsIndex[iciResult.ResultId]);
                    }

                    Map<IdiContext>.From(iciResult).To(resultsIndex[iciResult.ResultId]);
                }
            }

            // LoadAllLimits
            var limitsIndex = limits.CreateIndex(a => a.Info.Id);
            foreach (var iciLimit in source.Limits)
            {
                if (!limitsIndex.ContainsKey(iciLimit.LimitId))
                {
                    limitsIndex[iciLimit.LimitId] = UnknownMeasurementResultLimit.Create(iciLimit.LimitId, this.Region, this);
                    limits.Add(limitsIndex[iciLimit.LimitId]);
                }

                Map<IdiContext>.From(iciLimit).To(limitsIndex[iciLimit.LimitId]);
            }



            // HasConfigurator chooses the strategy: without a configurator, parameters are merged
            // into the existing list; with one, the list is rebuilt from the source alone.
            if (!HasConfigurator)
            {
                var parametersIndex = parameters.CreateIndex(a => a.Info.Id);
                foreach (var item in source.Parameters)
                {
                    // LoadAllParameters
                    if (!parametersIndex.ContainsKey(item.ParameterId))
                    {
                        // Ids not already present get an UnknownMeasurementParameter, which is
                        // added to the list and the index.
                        parametersIndex[item.ParameterId] = UnknownMeasurementParameter.Create(item.ParameterId, this.Region, this);
                        parameters.Add(parametersIndex[item.ParameterId]);
                    }

                    var parameter = parametersIndex[item.ParameterId];

                    Map<IdiContext>.From(item).To(parameter);



                    // LoadAllParameterValues
                    if (item is IciBaseParameterWithGenericValue value)
                    {
                        // Predefined values are indexed by their Info.Id so each Matches entry's
                        // Id can find the value whose affiliated text it sets.
                        var valuesIndex = parameter.PredefinedValues.CreateIndex(a => ((PredefinedValue)a).Info.Id);
                        if (value.Type == IciBaseParameterWithGenericValue.GenericValueType.Matches)
                        {
                            value.Values.ForEach(a => parameter.SetAffiliatedTextToValue(valuesIndex[a.Id], a.Value));
                        }
                        else if (value.Type == IciBaseParameterWithGenericValue.GenericValueType.KeyValueCollection)
                        {
                            foreach (var iciValue in value.Values)
                            {
                                // A key/value entry is applied only when a contained parameter
                                // with the same BaseId exists; entries with no match are ignored.
                                var parameterValue = parameter.ContainedParameters.FirstOrDefault(a => a.BaseId == iciValue.Id);

                                if (parameterValue != null)
                                {
                                    // The key is applied by mapping a temporary general-value
                                    // parameter onto the contained parameter, so the value goes
                                    // through the same mapping as any other parameter.
                                    Map<IdiContext>.From(new IciBaseParameterWithGeneralValue(iciValue.Id, iciValue.Value)).To(parameterValue);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Parameters are built into a separate list and swapped in at the end, so the old
                // parameters are all replaced, including ones the source does not mention.
                var newParameters = new List<MeasurementParameter>();
                foreach (var item in source.Parameters)
                {
                    // LoadAllParameters
                    var parameter = MeasurementParameter.Create(item.ParameterId, this.Region, this);

                    Map<IdiContext>.From(item).To(parameter);



                    // LoadAllParameterValues
                    if (item is IciBaseParameterWithGenericValue value)
                    {
                        var valuesIndex = parameter.PredefinedValues.CreateIndex(a => ((PredefinedValue)a).Info.Id);
                        if (value.Type == IciBaseParameterWithGenericValue.GenericValueType.Matches)
                        {
                            value.Values.ForEach(a => parameter.SetAffiliatedTextToValue(valuesIndex[a.Id], a.Value));
                        }
                        else if (value.Type == IciBaseParameterWithGenericValue.GenericValueType.KeyValueCollection)
                        {
                            foreach (var iciValue in value.Values)
                            {
                                var parameterValue = parameter.ContainedParameters.FirstOrDefault(a => a.BaseId == iciValue.Id);

                                if (parameterValue != null)
                                {
                                    // On this path the value is set directly with SetValue rather
                                    // than through the mapper.
                                    parameterValue.SetValue(iciValue.Value);
                                }
                            }
                        }
                    }
                    newParameters.Add(parameter);
                }
                // Clear and AddRange keep the same list instance, so anything holding the
                // parameters list sees the new content.
                parameters.Clear();
                parameters.AddRange(newParameters);
            }



            // Graphs follow the update-or-create rule, but a missing id is created through
            // MeasurementGraph.Create with this region, with no unknown placeholder type.
            var graphsIndex = graphs.CreateIndex(a => a.Info.Id);
            foreach (var item in source.Graphs)
            {
                if (!graphsIndex.ContainsKey(item.GraphId))
                {
                    graphsIndex[item.GraphId] = MeasurementGraph.Create(item.GraphId, this.Region);
                    graphs.Add(graphsIndex[item.GraphId]);
                }

                graphsIndex[item.GraphId].From(item);
            }



            // LoadAllConfigurators
            if (source.Configurator != null)
            {
                // Built only when the source has a configurator; if it has none, an existing
                // configurator field is left as it was.
                configurator = new Configurator().From(source.Configurator, context);
            }



            AfterLoadFrom();
        }
           
        /// <summary>
        /// Async twin of LoadAll with the same branches and rules; placeholder creation, parameter
        /// creation, configurator loading and SetValueAsync are awaited.
        /// </summary>
        private async Task LoadAllAsync(IciMeasurement source, params object[] context)
        {
            var directive = context.OfType<ObjectInitializerDirective>().FirstOrDefault();


            // LoadAllResults
            if (directive != ObjectInitializerDirective.CreateEmptyTypes)
            {
                var resultsIndex = results.CreateIndex(a => a.Info.Id);
                foreach (var iciResult in source.Results)
                {
                    if (!resultsIndex.ContainsKey(iciResult.ResultId))
                    {
                        resultsIndex[iciResult.ResultId] = await UnknownMeasurementResult.CreateAsync(iciResult.ResultId, this.Region, this);
                        results.Add(resultsIndex[iciResult.ResultId]);
                    }

                    Map<IdiContext>.From(iciResult).To(resultsIndex[iciResult.ResultId]);
                }
            }

            // LoadAllLimits
            var limitsIndex = limits.CreateIndex(a => a.Info.Id);
            foreach (var iciLimit in source.Limits)
            {
                if (!limitsIndex.ContainsKey(iciLimit.LimitId))
                {
                    limitsIndex[iciLimit.LimitId] = await UnknownMeasurementResultLimit.CreateAsync(iciLimit.LimitId, this.Region, this);
                    limits.Add(limitsIndex[iciLimit.LimitId]);
                }

                Map<IdiContext>.From(iciLimit).To(limitsIndex[iciLimit.LimitId]);
            }



            if (!HasConfigurator)
            {
                var parametersIndex = parameters.CreateIndex(a => a.Info.Id);
                foreach (var item in source.Parameters)
                {
                    // LoadAllParameters
                    if (!parametersIndex.ContainsKey(item.ParameterId))
                    {
                        parametersIndex[item.ParameterId] = await UnknownMeasurementParameter.CreateAsync(item.ParameterId, this.Region, this);
                        parameters.Add(parametersIndex[item.ParameterId]);
                    }

                    var parameter = parametersIndex[item.ParameterId];

                    Map<IdiContext>.From(item).To(parameter);



                    // LoadAllParameterValues
                    if (item is IciBaseParameterWithGenericValue value)
                    {
                        var valuesIndex = parameter.PredefinedValues.CreateIndex(a => ((PredefinedValue)a).Info.Id);
                        if (value.Type == IciBaseParameterWithGenericValue.GenericValueType.Matches)
                        {
                            value.Values.ForEach(a => parameter.SetAffiliatedTextToValue(valuesIndex[a.Id], a.Value));
                        }
                        else if (value.Type == IciBaseParameterWithGenericValue.GenericValueType.KeyValueCollection)
                        {
                            foreach (var iciValue in value.Values)
                            {
                                var parameterValue = parameter.ContainedParameters.FirstOrDefault(a => a.BaseId == iciValue.Id);

                                if (parameterValue != null)
                                {
                                    Map<IdiContext>.From(new IciBaseParameterWithGeneralValue(iciValue.Id, iciValue.Value)).To(parameterValue);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                var newParameters = new List<MeasurementParameter>();
                foreach (var item in source.Parameters)
                {
                    // LoadAllParameters
                    var parameter = await MeasurementParameter.CreateAsync(item.ParameterId, this.Region, this);

                    Map<IdiContext>.From(item).To(parameter);



                    // LoadAllParameterValues
                    if (item is IciBaseParameterWithGenericValue value)
                    {
                        var valuesIndex = parameter.PredefinedValues.CreateIndex(a => ((PredefinedValue)a).Info.Id);
                        if (value.Type == IciBaseParameterWithGenericValue.GenericValueType.Matches)
                        {
                            value.Values.ForEach(a => parameter.SetAffiliatedTextToValue(valuesIndex[a.Id], a.Value));
                        }
                        else if (value.Type == IciBaseParameterWithGenericValue.GenericValueType.KeyValueCollection)
                        {
                            foreach (var iciValue in value.Values)
                            {
                                var parameterValue = parameter.ContainedParameters.FirstOrDefault(a => a.BaseId == iciValue.Id);

                                if (parameterValue != null)
                                {
                                    await parameterValue.SetValueAsync(iciValue.Value);
                                }
                            }
                        }
                    }
                    newParameters.Add(parameter);
                }
                parameters.Clear();
                parameters.AddRange(newParameters);
            }



            var graphsIndex = graphs.CreateIndex(a => a.Info.Id);
            foreach (var item in source.Graphs)
            {
                if (!graphsIndex.ContainsKey(item.GraphId))
                {
                    graphsIndex[item.GraphId] = await MeasurementGraph.CreateAsync(item.GraphId, this.Region);
                    
                    graphs.Add(graphsIndex[item.GraphId]);
                }

                // Graph filling here goes through the synchronous From extension, even inside the
                // async loader.
                ObjectInitializerExtensions.From(graphsIndex[item.GraphId], item);
            }



            // LoadAllConfigurators
            if (source.Configurator != null)
            {
                // The configurator gets the full context, so a directive or workspace passed to
                // From reaches it as well.
                configurator = await ObjectInitializerExtensions.FromAsync(new Configurator(), source.Configurator, context);
            }



            AfterLoadFrom();
        }

        #endregion IObjectInitializer<IciMeasurement> implementation




        #region private members

        /// <summary>
        /// Value data type ids compared against parameter Info in ToObject and ToObjectAsync to
        /// pick the Matches or KeyValueCollection item shape.
        /// </summary>
        private const int MatchesValueDataTypeId            = 10;
        private const int KeyValueCollectionValueDataTypeId = 47;

        /// <summary>
        /// Sync repository used by the static From to check whether a measurement id is known.
        /// </summary>
        [Obsolete("Use DataDisplayInfosAsync()")] 
        private static IInfoRepository      DataDisplayInfos       { get { return InfoRepository.Default;      } }

        /// <summary>
        /// Async repository used by the static FromAsync for the same known-id check.
        /// </summary>
        private static IInfoRepositoryAsync DataDisplayInfosAsync  { get { return InfoRepositoryAsync.Default; } }

        #endregion private members

        #region internal members

        /// <summary>
        /// Create a targeted instance of an <see cref="ValidMeasurement"/>, <see cref="EmptyMeasurement"/> or a <see cref="UnknownMeasurement"/>, depending on source argument.
        /// </summary>
        /// <param name="context">Must contain the target region; may contain an ObjectInitializerDirective.</param>
        internal static Measurement From(IciMeasurement iciMeasurement, params object[] context)
        {
            // A Region stored in the context is matched by OfType<Region?>, so a context without
            // one leaves region null and the call throws.
            var region = context.OfType<Region?>().FirstOrDefault();
            if (!region.HasValue)
            {
                throw new ArgumentException("Use Measurement.ToValidMeasurement/ToEmptyMeasurement/ToUnknownMeasurement to explicitly specify the target type. ", nameof(context));
            }


            Measurement result;
            var         directive = context.OfType<ObjectInitializerDirective>().FirstOrDefault();

            // An id missing from the known measurement infos always gives an UnknownMeasurement,
            // even when instruments are present or the directive is set.
            if (DataDisplayInfos.MeasurementInfoList.ToList().All(c => c.Id != iciMeasurement.MeasurementId))
            {
                result = new UnknownMeasurement(iciMeasurement.MeasurementId, region.Value);
                ((IObjectInitializer<IciMeasurement>)result).From(iciMeasurement, context);
            }
            else if ((iciMeasurement.InstrumentGuids.Any() == false) || (directive == ObjectInitializerDirective.CreateEmptyTypes))
            {
                // A known id gives an empty measurement when the source lists no instruments or
                // the directive forces it. For example, a known id with zero instrument Guids
                // gives an EmptyMeasurement with the force flag false.
                result = EmptyMeasurement.CreateWithoutRegionCheck(iciMeasurement.MeasurementId, region.Value, directive == ObjectInitializerDirective.CreateEmptyTypes);
                ((IObjectInitializer<IciMeasurement>)result).From(iciMeasurement, context);
                
                // Only the forced case resets the result: it clears instruments and sets status
                // NotRun after loading, whatever the source listed, and then gives it a fixed
                // Guid.
                if (directive == ObjectInitializerDirective.CreateEmptyTypes)
                {
                    var emptyMeasurement = (EmptyMeasurement) result;
                    emptyMeasurement.instruments.Clear();
                    emptyMeasurement.status = GeneralStatus.NotRun;
                    emptyMeasurement.Guid = SdkGuid.Create("78BD95B0-926F-41A9-8A9B-6F9EFB11B435"); // Sets an artificial Guid as measurement is EMPTY (no parameter for this Guid in IciMeasurement object)
                }
            }
            else
            {
                // Reached only for a known id with at least one instrument Guid and no
                // CreateEmptyTypes directive.
                result = ValidMeasurement.Create(iciMeasurement.MeasurementId, region.Value);
                ((IObjectInitializer<IciMeasurement>)result).From(iciMeasurement, context);
            }

            return result;
        }

        /// <summary>Asynchronously create a targeted instance of an <see cref="ValidMeasurement"/>, <see cref="EmptyMeasurement"/> or a <see cref="UnknownMeasurement"/>, depending on source argument.</summary>
        /// <param name="context">Must contain the target region; may contain an ObjectInitializerDirective.</param>
        internal static async Task<Measurement> FromAsync(IciMeasurement iciMeasurement, params object[] context)
        {
            // Same region requirement and selection order as From, with the known-id lookup and
            // each creation awaited.
            var region = context.OfType<Region?>().FirstOrDefault();
            if (!region.HasValue)
            {
                throw new ArgumentException("Use Measurement.ToValidMeasurement/ToEmptyMeasurement/ToUnknownMeasurement to explicitly specify the target type. ", nameof(context));
            }


            Measurement result;

            if ((await DataDisplayInfosAsync.GetAllMeasurementInfos()).ToList().All(c => c.Id != iciMeasurement.MeasurementId))
            {
                result = new UnknownMeasurement(iciMeasurement.MeasurementId, region.Value);
                await ((IObjectInitializer<IciMeasurement>)result).FromAsync(iciMeasurement, context);
            }
            else if ((iciMeasurement.InstrumentGuids.Any() == false) || (context.OfType<ObjectInitializerDirective>().FirstOrDefault() == ObjectInitializerDirective.CreateEmptyTypes))
            {
                // The directive is read again here and kept in forceEmpty, both to create the
                // empty measurement and to decide the reset after loading.
                var forceEmpty = context.OfType<ObjectInitializerDirective>().FirstOrDefault() == ObjectInitializerDirective.CreateEmptyTypes;

                result = await EmptyMeasurement.CreateWithoutRegionCheckAsync(iciMeasurement.MeasurementId, region.Value, forceEmpty);
                await ((IObjectInitializer<IciMeasurement>)result).FromAsync(iciMeasurement, context);
                
                if (forceEmpty)
                {
                    var emptyMeasurement = (EmptyMeasurement) result;
                    emptyMeasurement.instruments.Clear();
                    emptyMeasurement.status = GeneralStatus.NotRun;
                    emptyMeasurement.Guid = SdkGuid.Create("78BD95B0-926F-41A9-8A9B-6F9EFB11B435"); // Sets an artificial Guid as measurement is EMPTY (no parameter for this Guid in IciMeasurement object)
                }
            }
            else
            {
                // Valid path as in From: known id, instruments present, no forcing directive.
                result = await ValidMeasurement.CreateAsync(iciMeasurement.MeasurementId, region.Value);
                await ((IObjectInitializer<IciMeasurement>)result).FromAsync(iciMeasurement, context);
            }

            return result;
        }
        #endregion internal members
    }
}
