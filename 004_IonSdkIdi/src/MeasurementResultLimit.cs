/*
 * Represents a measurement result limit as a measurement member whose allowed values can be
 * bounded by min/max constraints held in one static table shared by every instance. The factory
 * methods either take limit info directly or look it up by id. They fill the constraint table on
 * first use, then construct and initialize the instance. GetConstraints serves the table entry
 * matching the limit's BaseId. A nested scripted object exposes the limit to scripting, and
 * Clone/CloneAsync rebuild a limit from its info, region and value text.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;
using Value = Ion.Sdk.Idi.Value;
using Constraint = Ion.Sdk.Idi.Value.Constraint;

namespace Ion.Sdk.Idi
{
    [System.Diagnostics.DebuggerDisplay("{Info.Name}")]
    public class MeasurementResultLimit : MeasurementMember<IMeasurementResultLimitInfo>
    {
        /// <summary>
        /// Only these four limit ids receive constraints: 64 and 65 share one pair of min/max
        /// sources, and 66 and 67 share another.
        /// </summary>
        private const int LIMIT_IHVAC_LOW = 64;
        private const int LIMIT_IHVAC_HIGH = 65;
        private const int LIMIT_IHVDC_LOW = 66;
        private const int LIMIT_IHVDC_HIGH = 67;
        /// <summary>
        /// Keyed by limit id and compared against BaseId. Because TryAdd keeps whichever entry was
        /// added first for a key, a later initialization run never replaces an existing list.
        /// </summary>
        static readonly ConcurrentDictionary<int, List<Value.Constraint>> constraintsByLimitId = new ConcurrentDictionary<int, List<Constraint>>();
        /// <summary>
        /// Not locked, so concurrent first calls may each run the initializer; TryAdd keeps the
        /// first list per id and the later ones are dropped.
        /// </summary>
        static bool constraintsInitialized = false;

        /// <summary>
        /// Instances come from Create/CreateAsync, which fill the constraint table before
        /// constructing and then run initialization before handing the object out.
        /// </summary>
        protected MeasurementResultLimit(IMeasurementResultLimitInfo info, Region region, Measurement measurement = null)
            : base(info, region, measurement)
        {
        }

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// True if either the info flag or the base allows custom values; a null Info yields false
        /// for the flag and falls through to the base result.
        /// </summary>
        public override bool AllowsCustomValues => Info?.AllowCustumValues == true || base.AllowsCustomValues;

        protected override object CreateScriptedObject() => new ScriptedObject(this);

        /// <summary>
        /// Looking up by BaseId means every id other than 64–67 gets an empty sequence. The indexer
        /// after ContainsKey cannot miss, because this class only adds entries and never removes
        /// them.
        /// </summary>
        protected override IEnumerable<Value.Constraint> GetConstraints() => constraintsByLimitId.ContainsKey(BaseId) ?
                                                                             constraintsByLimitId[BaseId].AsEnumerable() :
                                                                             Enumerable.Empty<Value.Constraint>();

        /// <summary>
        /// The clone gets the same info and region but no measurement, since Create is called
        /// without one. The value is copied as text and re-parsed through ValueFromText, and a null
        /// value leaves the clone unset.
        /// </summary>
        public virtual object Clone()
        {
            var clone = MeasurementResultLimit.Create(Info, Region);
            if(Value != null)
            {
                clone.Set(Value.GetText());
            }
            return clone;
        }

        /// <summary>
        /// Same steps as Clone: it awaits creation, then the value text, then the set.
        /// </summary>
        public virtual async Task<object> CloneAsync()
        {
            var clone = await MeasurementResultLimit.CreateAsync(Info, Region);
            if(Value != null)
            {
                await clone.SetAsync(await Value.GetTextAsync());
            }
            return clone;
        }

        internal static MeasurementResultLimit Create(IMeasurementResultLimitInfo info, Region region, Measurement measurement = null)
        {
            // The table is filled before the constructor runs, so the new instance sees its
            // constraints from the start.
            if(constraintsInitialized == false) { InitConstraints(); }
            var limit = new MeasurementResultLimit(info, region, measurement);
            limit.Initialize();
            return limit;
        }

        internal static async Task<MeasurementResultLimit> CreateAsync(IMeasurementResultLimitInfo info, Region region, Measurement measurement = null)
        {
            if(constraintsInitialized == false) { await InitConstraintsAsync(); }
            var limit = new MeasurementResultLimit(info, region, measurement);
            await limit.InitializeAsync();
            return limit;
        }

        /// <summary>
        /// Takes the first info whose Id matches. With no match it returns an
        /// UnknownMeasurementResultLimit for that id instead of null, so callers always receive a
        /// limit.
        /// </summary>
        internal static MeasurementResultLimit Create(int limitId, Region region, Measurement measurement)
        {
            var limitInfo = DataDisplayInfos.MeasurementResultLimitInfoList.FirstOrDefault(d => d.Id == limitId);
            if(limitInfo == null) { return UnknownMeasurementResultLimit.Create(limitId, region, measurement); }
            return Create(limitInfo, region, measurement);
        }

        /// <summary>
        /// Same flow as the synchronous overload, but the info comes from the async lookup and
        /// every step is awaited.
        /// </summary>
        internal static async Task<MeasurementResultLimit> CreateAsync(int limitId, Region region, Measurement measurement)
        {
            var limitInfo = await DataDisplayInfosAsync.GetMeasurementResultLimitInfoById(limitId);
            if(limitInfo == null) { return await UnknownMeasurementResultLimit.CreateAsync(limitId, region, measurement); }
            return await CreateAsync(limitInfo, region, measurement);
        }

        /// <summary>
        /// Each id gets its own list, though both ids of a pair build theirs from the same two
        /// source paths. Min always comes from the LimitValue path and Max from the matching _Max
        /// path.
        /// </summary>
        static void InitConstraints()
        {
            if(constraintsInitialized == true) { return; }

            constraintsByLimitId.TryAdd(LIMIT_IHVAC_LOW, new List<Constraint>(2)
                                                         {
                                                             Constraint.Min.From("Datastructure/MeasurementResultLimitInfo/QuickCal_Iterlock_Lim1LimitValue"),
                                                             Constraint.Max.From("Datastructure/MeasurementResultLimitInfo/QuickCal_Iterlock_Lim1LimitValue_Max"),
                                                         });

            constraintsByLimitId.TryAdd(LIMIT_IHVAC_HIGH, new List<Constraint>(2)
                                                          {
                                                              Constraint.Min.From("Datastructure/MeasurementResultLimitInfo/QuickCal_Iterlock_Lim1LimitValue"),
                                                              Constraint.Max.From("Datastructure/MeasurementResultLimitInfo/QuickCal_Iterlock_Lim1LimitValue_Max"),
                                                          });

            constraintsByLimitId.TryAdd(LIMIT_IHVDC_LOW, new List<Constraint>(2)
                                                         {
                                                             Constraint.Min.From("Datastructure/MeasurementResultLimitInfo/QuickCal_Iterlock_Lim2LimitValue"),
                                                             Constraint.Max.From("Datastructure/MeasurementResultLimitInfo/QuickCal_Iterlock_Lim2LimitValue_Max"),
                                                         });
            constraintsByLimitId.TryAdd(LIMIT_IHVDC_HIGH, new List<Constraint>(2)
                                                          {
                                                              Constraint.Min.From("Datastructure/MeasurementResultLimitInfo/QuickCal_Iterlock_Lim2LimitValue"),
                                                              Constraint.Max.From("Datastructure/MeasurementResultLimitInfo/QuickCal_Iterlock_Lim2LimitValue_Max"),
                                                          });
            // Set last, so if building a constraint throws midway the flag stays false and the
            // next create retries; ids already added are then skipped by TryAdd.
            constraintsInitialized = true;
        }

        static async Task InitConstraintsAsync()
        {
            if(constraintsInitialized == true) { return; }

            // Each FromAsync is awaited in order, min before max, before its list is added.
            constraintsByLimitId.TryAdd(LIMIT_IHVAC_LOW, new List<Constraint>(2)
                                                         {
                                                             await Constraint.Min.FromAsync("Datastructure/MeasurementResultLimitInfo/QuickCal_Iterlock_Lim1LimitValue"),
                                                             await Constraint.Max.FromAsync("Datastructure/MeasurementResultLimitInfo/QuickCal_Iterlock_Lim1LimitValue_Max"),
                                                         });

            constraintsByLimitId.TryAdd(LIMIT_IHVAC_HIGH, new List<Constraint>(2)
                                                          {
                                                              await Constraint.Min.FromAsync("Datastructure/MeasurementResultLimitInfo/QuickCal_Iterlock_Lim1LimitValue"),
                                                              await Constraint.Max.FromAsync("Datastructure/MeasurementResultLimitInfo/QuickCal_Iterlock_Lim1LimitValue_Max"),
                                                          });

            constraintsByLimitId.TryAdd(LIMIT_IHVDC_LOW, new List<Constraint>(2)
                                                         {
                                                             await Constraint.Min.FromAsync("Datastructure/MeasurementResultLimitInfo/QuickCal_Iterlock_Lim2LimitValue"),
                                                             await Constraint.Max.FromAsync("Datastructure/MeasurementResultLimitInfo/QuickCal_Iterlock_Lim2LimitValue_Max"),
                                                         });
            constraintsByLimitId.TryAdd(LIMIT_IHVDC_HIGH, new List<Constraint>(2)
                                                          {
                                                              await Constraint.Min.FromAsync("Datastructure/MeasurementResultLimitInfo/QuickCal_Iterlock_Lim2LimitValue"),
                                                              await Constraint.Max.FromAsync("Datastructure/MeasurementResultLimitInfo/QuickCal_Iterlock_Lim2LimitValue_Max"),
                                                          });
            // As in the synchronous version, a failure before this line leaves the flag false so
            // the next CreateAsync runs initialization again.
            constraintsInitialized = true;
        }

        /// <summary>
        /// Scripting view of a limit; it forwards availability and measurement access to the
        /// wrapped limit.
        /// </summary>
        class ScriptedObject : Ion.Sdk.Idi.ScriptedObject.MeasurementMember
        {
            /// <summary>
            /// Null if the base's ValueContainer is not a MeasurementResultLimit, which would make
            /// the members below throw.
            /// </summary>
            private MeasurementResultLimit Limit => ValueContainer as MeasurementResultLimit;

            public ScriptedObject(MeasurementResultLimit member)
                : base(member)
            { }

            public override void SetAvailable(bool available)
            {
                Limit.IsAvailable = available;
            }

            internal override Measurement GetMeasurement() => Limit.Measurement;

            /// <summary>
            /// A limit with BaseId 64 gets the identifier "L64".
            /// </summary>
            protected override string CreateIdentifier() => $"L{Limit.BaseId}";

            /// <summary>
            /// Only number-with-unit data on a limit whose info has a unit with Id -1 is stored as
            /// a custom value. Every other case, including a null unit, goes to the base
            /// resolution.
            /// </summary>
            public override void ResolveValue(IValueData valueData)
            {
                if(valueData is NumberWithUnitValueData numberWithUnitValueData &&
                   (Limit.Info.Unit is null) == false &&
                   Limit.Info.Unit.Id == -1)
                {
                    // The text is the prefix immediately followed by the number, with no separator
                    // and no unit.
                    Value = new CustomValue($"{numberWithUnitValueData.ValuePrefix}{numberWithUnitValueData.Value}");

                }
                else
                {
                    base.ResolveValue(valueData);
                }
            }
        }

        /// <summary>
        /// Parses the text and assigns it through the property setter; SetAsync parses the same way
        /// but stores the value through SetValueAsync.
        /// </summary>
        public void Set(string value) => Value = ValueFromText(value);

        public Task SetAsync(string value) => SetValueAsync(ValueFromText(value));
    }
}
