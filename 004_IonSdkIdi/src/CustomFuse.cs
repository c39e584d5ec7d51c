using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data;
using JetBrains.Annotations;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Represents a fuse for which the limit can be overridden and the component is user made. 
    /// E.g. an adapter, leads etc. that is used together with the application.
    /// </summary>
    public sealed class CustomFuse : FuseBase
    {
        /// <summary>
        /// Gets or sets a custom limit value, that will replace the value from the 
        /// diagnostic components fuse info.
        /// </summary>
        [PublicAPI]
        public new string LimitValue
        {
            get => base.LimitValue;
            set => base.LimitValue = value;
        }

        /// <inheritdoc />
        internal override void ApplyTo(EmptyMeasurement measurement)
        {
            var limit = measurement.Limits.FirstOrDefault(l => l.BaseId == 13);

            if(limit != null)
            {
                limit.Value = new PredefinedValueOverride(LimitValue);
            }
        }

        /// <inheritdoc />
        internal override async Task ApplyToAsync(EmptyMeasurement measurement)
        {
            var limit = measurement.Limits.FirstOrDefault(l => l.BaseId == 13);

            if(limit != null)
            {
                await limit.SetValueAsync(new PredefinedValueOverride(LimitValue));
            }
        }
    }
}
