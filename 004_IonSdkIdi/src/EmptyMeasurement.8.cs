using ScriptedObject;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// EmptyMeasurement: Measurement PlugIn that allows the DataColletor to us this as a place holder. PlugIns for
    /// particular ME boards
    /// can use this to read information from it (like global parameters) but do not executing any 'logic'.
    /// </summary>
    public partial class EmptyMeasurement : Measurement
    {
        /// <summary>
        /// ResetAsync
        /// </summary>
        public override async Task ResetAsync()
        {
            bool memberValueChangedCommandState = this.memberValueChangedCommand.Enabled;
            try
            {
                this.memberValueChangedCommand.Enabled = false;
                foreach (MeasurementResult result in this.results) await result.ResetToDefaultValueAsync();
                foreach (MeasurementParameter parameter in this.parameters) await parameter.ResetToDefaultValueAsync();
                foreach (MeasurementResultLimit limit in this.limits) await limit.ResetToDefaultValueAsync();

                await this.ReCalculateStatusAsync();
            }
            finally
            {
                this.memberValueChangedCommand.Enabled = memberValueChangedCommandState;
            }
            await this.memberValueChangedCommand.ExecuteAsync(async () => { await this.config.TriggerScopeConfiguratorUpdateAsync(false); });
        }

		public async Task SetConfigurator(IEmptyConfigurator emptyConfigurator)
		{
			IObjectInitializer<Configurator> initializer = emptyConfigurator as IObjectInitializer<Configurator>;
			if (initializer != null)
				this.configurator = await initializer.ToObjectAsync();
			else
				this.configurator = null;
		}

        public async Task ApplyFuseAsync(FuseBase fuse)
        {
            if (fuse != null)
                await fuse.ApplyToAsync(this);
        }

	}

    public class UnknownMeasurementException : Exception
    {
        public int MeasurementId { get; }

        public UnknownMeasurementException(int id) : base(String.Format(
										"The requested measurement with id '{0}' is unknown in the current configurator or it does not support the requested "
										+ "operation.", id))
        {
            MeasurementId = id;
        }
    }

    public class UnknownInspectionException : Exception
    {
        public int InspectionId { get; }

        public UnknownInspectionException(int id) : base(String.Format(
										"The requested inspection with id '{0}' is unknown in the current configurator or it does not support the requested "
										+ "operation.", id))
        {
            InspectionId = id;
        }
    }

    public class ObsoleteObjectException : Exception
        {
            public ObsoleteObjectException(string message) : base(message)
            {

            }
        }

    public class GlobalParametersValue
    {
        public GlobalParametersValue()
        {
            
        }

        public GlobalParametersValue(int id, string value)
        {
            this.Id = id;
            this.Value = value;
        }

        public int Id { get; set; }
        public string Value { get; set; }
    }
}
