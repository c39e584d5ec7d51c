/*
 * Models one catalogue inspection whose answer is picked from the predefined values of its data
 * type, and converts it to and from the stored IciPredefinedInspection, including a tree of child
 * inspections. The constructor builds the choice list from the info. From maps the stored fields,
 * resolves the stored status back to one of those choices and rebuilds the children recursively.
 * ToObject maps the fields and links each child record to its parent.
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
    /// An inspection of the catalogue: its answer is one of the predefined values of its data type.
    /// </summary>
    public class PredefinedInspection : IInspection, IObjectInitializer<IciPredefinedInspection>
    {
        /// <summary>
        /// The synchronous From looks infos up here, and FromAsync uses the async repository below.
        /// </summary>
        [Obsolete] private static IInfoRepository DataDisplayInfos => InfoRepository.Default;
        private static IInfoRepositoryAsync DataDisplayInfosAsync => InfoRepositoryAsync.Default;

        private readonly List<Value> predefinedValues;
        private readonly List<PredefinedInspection> children = new List<PredefinedInspection>();
        private Value value;

        internal PredefinedInspection(IMeasurementInspectionInfo info, Region region)
        {
            Info = info;
            Region = region;
            BaseId = info.Id;
            Guid = SdkGuid.Create();
            // A data type with no predefined value list yields an empty choice list, not null.
            predefinedValues = (info.DataTypeInfo?.PredefinedValueInfoList ?? Enumerable.Empty<IMeasurementInspectionDataTypePredefinedValueInfo>())
                .Select(a => (Value)new PredefinedInspectionValue(a)).ToList();
        }

        public IMeasurementInspectionInfo Info { get; }
        public int BaseId { get; internal set; }
        public string Guid { get; internal set; }
        public string BaseGuid { get; internal set; }
        public string InstrumentGuid { get; internal set; }
        public User User { get; internal set; }
        public string Comment { get; set; }
        public DateTime? TestDateTime { get; internal set; }
        public Region Region { get; }
        public bool WasInspected => value != null;
        public GeneralStatus Status => (GeneralStatus)new InspectionValueToGeneralStatusConverter().Convert(value, typeof(GeneralStatus));
        public IEnumerable<Value> PredefinedValues => predefinedValues;
        public IEnumerable<IInspection> Children => children;

        public Value Value
        {
            get => value;
            set
            {
                this.value = value;
                // Clearing the answer clears the test time. Any assignment of a non-null answer,
                // even the same one again, restamps the time with local now and raises
                // PropertyChanged.
                TestDateTime = value == null ? (DateTime?)null : DateTime.Now;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Writes this inspection to its stored form and reads that into a fresh instance built on
        /// the same info and region, so the children become new objects too.
        /// </summary>
        public ITest Clone() => ((IObjectInitializer<IciPredefinedInspection>)new PredefinedInspection(Info, Region))
            .From(this.ToObject<IciPredefinedInspection>(), Region) as ITest;

        public Task<ITest> CloneAsync() => Task.FromResult(Clone());

        internal static PredefinedInspection From(IciPredefinedInspection source, Region region, params object[] context)
        {
            // First throws when the catalogue holds no inspection with the stored id.
            var info = DataDisplayInfos.MeasurementInspectionInfoList.First(a => a.Id == source.InspectionId);
            return new PredefinedInspection(info, region).From(source, context);
        }

        internal static async Task<PredefinedInspection> FromAsync(IciPredefinedInspection source, Region region, params object[] context)
        {
            var info = await DataDisplayInfosAsync.GetMeasurementInspectionById(source.InspectionId);
            return await new PredefinedInspection(info, region).FromAsync(source, context);
        }

        IciPredefinedInspection IObjectInitializer<IciPredefinedInspection>.ToObject()
        {
            var target = Map<IdiContext>.From(this).To<IciPredefinedInspection>();
            // Children are converted recursively, and each child record's Parent is set to the
            // record being built here.
            target.Children.AddRange(children.Select(a => a.ToObject<IciPredefinedInspection>()).Select(a => { a.Parent = target; return a; }));
            return target;
        }

        Task<IciPredefinedInspection> IObjectInitializer<IciPredefinedInspection>.ToObjectAsync() =>
            Task.FromResult(this.ToObject<IciPredefinedInspection>());

        object IObjectInitializer<IciPredefinedInspection>.From(IciPredefinedInspection source, params object[] context)
        {
            Map<IdiContext>.From(source).To(this, context);
            // The stored status is matched to the first predefined value giving that status. If
            // none matches, NotSpecified means no answer, and any other status becomes an
            // UnknownInspectionValue. Writing the field rather than the property raises no
            // PropertyChanged and leaves TestDateTime to the next line.
            value = (Value)predefinedValues.OfType<PredefinedInspectionValue>().FirstOrDefault(a => a.Status == source.Status)
                ?? (source.Status == GeneralStatus.NotSpecified ? null : new UnknownInspectionValue(source.Status));
            TestDateTime = source.TestDateTime;
            children.Clear();
            // Children are rebuilt through the synchronous static From and its repository, also
            // when reached from FromAsync.
            children.AddRange(source.Children.Select(a => From(a, Region, context)));
            return this;
        }

        Task<object> IObjectInitializer<IciPredefinedInspection>.FromAsync(IciPredefinedInspection source, params object[] context) =>
            Task.FromResult(((IObjectInitializer<IciPredefinedInspection>)this).From(source, context));
    }
}
