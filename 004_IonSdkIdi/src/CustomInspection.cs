/*
 * Holds an inspection the user defines, whose possible answers are the predefined values of a
 * catalogue data type picked by id. The data type is looked up after construction, by Initialize
 * or InitializeAsync, and that fills the predefined values. The static From and FromAsync
 * factories construct and initialize an instance, then map an Ici object into it, rebuilding the
 * answer from the stored status and building the children recursively. ToObject maps the other way
 * and links each mapped child to its new parent. Setting Value stamps TestDateTime and raises
 * PropertyChanged, unless the instance is unmodifiable.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Framework.Mapper;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Shared;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// An inspection the user defines: a name, a scope and a data type of the catalogue whose predefined values are its answers.
    /// </summary>
    public class CustomInspection : IInspection, IObjectInitializer<IciCustomInspection>
    {
        [Obsolete] private static IInfoRepository DataDisplayInfos => InfoRepository.Default;
        private static IInfoRepositoryAsync DataDisplayInfosAsync => InfoRepositoryAsync.Default;

        private readonly int dataTypeInfoId;
        private readonly List<Value> predefinedValues = new List<Value>();
        private readonly List<CustomInspection> children = new List<CustomInspection>();
        private Value value;

        /// <summary>
        /// Only the id is stored here, so DataTypeInfo stays null and IsValid false until
        /// Initialize or InitializeAsync runs; the factories and subclasses call one of them right
        /// after construction.
        /// </summary>
        protected CustomInspection(int dataTypeInfoId)
        {
            this.dataTypeInfoId = dataTypeInfoId;
            Guid = SdkGuid.Create();
        }

        public IMeasurementInspectionDataTypeInfo DataTypeInfo { get; private set; }
        public virtual bool IsValid => DataTypeInfo != null;
        internal virtual bool IsModifiable => true;
        public string Name { get; set; }
        public int Scope { get; set; }
        public string Guid { get; internal set; }
        public string BaseGuid { get; internal set; }
        public string InstrumentGuid { get; internal set; }
        public User User { get; internal set; }
        public string Comment { get; set; }
        public DateTime? TestDateTime { get; internal set; }
        public Region Region { get; internal set; }
        IMeasurementInspectionInfo IInspection.Info => null;
        /// <summary>
        /// A null answer means the inspection has not been done.
        /// </summary>
        public bool WasInspected => value != null;
        /// <summary>
        /// The converter gives the status of a predefined or unknown answer, and NotSpecified for a
        /// null answer.
        /// </summary>
        public GeneralStatus Status => (GeneralStatus)new InspectionValueToGeneralStatusConverter().Convert(value, typeof(GeneralStatus));
        public IEnumerable<Value> PredefinedValues => predefinedValues;
        public IEnumerable<IInspection> Children => children;

        public Value Value
        {
            get => value;
            set
            {
                // The throw comes before any change, so the answer, the date and the event are
                // left untouched.
                if (!IsModifiable)
                    throw new UnmodifiableException();
                this.value = value;
                // The date is the local time of the assignment, and clearing the answer clears the
                // date as well.
                TestDateTime = value == null ? (DateTime?)null : DateTime.Now;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void Initialize()
        {
            SetDataType(DataDisplayInfos.MeasurementInspectionDataTypeInfoList.FirstOrDefault(a => a.Id == dataTypeInfoId));
        }

        protected async Task InitializeAsync()
        {
            SetDataType(await DataDisplayInfosAsync.GetMeasurementInspectionDataTypeById(dataTypeInfoId));
        }

        private void SetDataType(IMeasurementInspectionDataTypeInfo info)
        {
            DataTypeInfo = info;
            // The list is cleared first so that a second initialization replaces the values
            // instead of appending to them; when the id is unknown, info is null and the list
            // stays empty.
            predefinedValues.Clear();
            if (info != null)
                predefinedValues.AddRange(info.PredefinedValueInfoList.Select(a => new PredefinedInspectionValue(a)));
        }

        /// <summary>
        /// Cloning round-trips through the Ici object, so the copy rebuilds its predefined values
        /// by a fresh synchronous look-up and then takes this instance's Region.
        /// </summary>
        public ITest Clone() => From(this.ToObject<IciCustomInspection>(), Region);

        public Task<ITest> CloneAsync() => Task.FromResult(Clone());

        internal static CustomInspection From(IciCustomInspection source, params object[] context)
        {
            // This always builds a plain CustomInspection, whatever subclass the source was made
            // from.
            var target = new CustomInspection(source.DataType);
            target.Initialize();
            return target.From(source, context);
        }

        internal static CustomInspection From(IciCustomInspection source, Region region, params object[] context)
        {
            var target = From(source, context);
            // The region is assigned after mapping, so it overwrites whatever the mapping left in
            // Region.
            target.Region = region;
            return target;
        }

        internal static async Task<CustomInspection> FromAsync(IciCustomInspection source, params object[] context)
        {
            var target = new CustomInspection(source.DataType);
            await target.InitializeAsync();
            return target.From(source, context);
        }

        internal static async Task<CustomInspection> FromAsync(IciCustomInspection source, Region region, params object[] context)
        {
            var target = await FromAsync(source, context);
            target.Region = region;
            return target;
        }

        IciCustomInspection IObjectInitializer<IciCustomInspection>.ToObject()
        {
            var target = Map<IdiContext>.From(this).To<IciCustomInspection>();
            // Each child is converted on its own, then its Parent is pointed at the new target so
            // the Ici tree links upward.
            target.Children.AddRange(children.Select(a => a.ToObject<IciCustomInspection>()).Select(a => { a.Parent = target; return a; }));
            return target;
        }

        Task<IciCustomInspection> IObjectInitializer<IciCustomInspection>.ToObjectAsync() =>
            Task.FromResult(this.ToObject<IciCustomInspection>());

        object IObjectInitializer<IciCustomInspection>.From(IciCustomInspection source, params object[] context)
        {
            Map<IdiContext>.From(source).To(this, context);
            // A stored status picks the first predefined value with the same status. If none
            // matches, NotSpecified gives no answer and any other status gives an
            // UnknownInspectionValue that keeps it. The field is written directly, so the
            // modifiability check, the date stamp and PropertyChanged are all skipped.
            value = (Value)predefinedValues.OfType<PredefinedInspectionValue>().FirstOrDefault(a => a.Status == source.Status)
                ?? (source.Status == GeneralStatus.NotSpecified ? null : new UnknownInspectionValue(source.Status));
            // The date is taken from the source rather than from the clock, because the Value
            // setter is not used.
            TestDateTime = source.TestDateTime;
            // Existing children are cleared so that a repeated From replaces them instead of
            // adding to them.
            children.Clear();
            // Children are built with the synchronous static From, even when this is reached from
            // FromAsync.
            children.AddRange(source.Children.Select(a => From(a, Region, context)));
            return this;
        }

        Task<object> IObjectInitializer<IciCustomInspection>.FromAsync(IciCustomInspection source, params object[] context) =>
            Task.FromResult(((IObjectInitializer<IciCustomInspection>)this).From(source, context));
    }
}
