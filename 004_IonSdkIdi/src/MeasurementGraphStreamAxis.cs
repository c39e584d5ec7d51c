/*
 * Represents a measurement graph stream axis as a container that reports itself as not modifiable,
 * with Min and Max bounds, and converts it to and from IciMeasurementGraphStreamAxis through the
 * IdiContext mapper. The async variants run the same mapping synchronously and return completed
 * tasks.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Framework.Mapper;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    public class MeasurementGraphStreamAxis : Container<MeasurementGraphStreamAxisInfo>, IObjectInitializer<IciMeasurementGraphStreamAxis>
    {
      
        /// <summary>
        /// Returns false for every instance.
        /// </summary>
        internal override bool IsModifiable { get { return false; } }

        public Value Min { get; internal set; }
        public Value Max { get; internal set; }

       

        IciMeasurementGraphStreamAxis IObjectInitializer<IciMeasurementGraphStreamAxis>.ToObject() { return Map<IdiContext>.From(this).To(new IciMeasurementGraphStreamAxis()); }

        Task<IciMeasurementGraphStreamAxis> IObjectInitializer<IciMeasurementGraphStreamAxis>.ToObjectAsync() { return Task.FromResult<IciMeasurementGraphStreamAxis>(Map<IdiContext>.From(this).To(new IciMeasurementGraphStreamAxis())); }


        object IObjectInitializer<IciMeasurementGraphStreamAxis>.From(IciMeasurementGraphStreamAxis source, params object[] args)
        {
            // Returns whatever the mapper's To call yields, while FromAsync returns this
            // explicitly.
            return Map<IdiContext>.From(source).To(this);
        }
        Task<object> IObjectInitializer<IciMeasurementGraphStreamAxis>.FromAsync(IciMeasurementGraphStreamAxis source, params object[] args)
        {
            Map<IdiContext>.From(source).To(this);
            return Task.FromResult<object>(this);
        }

        internal MeasurementGraphStreamAxis(MeasurementGraphStreamAxisInfo info, Region region)
            : base(info, region)
        {
            // Both bounds start null and can be assigned only from within this assembly.
            Min = null;
            Max = null;
        }

    }
}
