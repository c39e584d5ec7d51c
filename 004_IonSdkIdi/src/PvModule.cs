/*
 * Converts between the IciPvModule transfer object and a measurement parameter that holds
 * contained parameters. From builds an instance through CreateAsync, which loads parameter info by
 * id and initializes it, then sets the Guid and applies the source's values. ToObject maps the
 * instance back, copies its region and adds an id/key pair for each contained parameter with a
 * non-empty key.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Idi
{
	public class PvModule : MeasurementParameter, IObjectInitializer<IciPvModule>
	{
		private const int SelfModPowerTemperatureId = 42;

		public string Guid { get; internal set; }

		private PvModule(IParameterInfo parameterInfo, Region region) : base(parameterInfo, region, null)
		{
		}

		/// <summary>
		/// The instance is created and initialized before the Guid and values are applied to it.
		/// </summary>
		internal static async Task<PvModule> From(IciPvModule iciPvModule)
		{
			var source = await CreateAsync(iciPvModule.ParameterId,
				new Region(iciPvModule.InRegion.RegionId, iciPvModule.InRegion.ChildRegionId));
			source.Guid = iciPvModule.Guid;
			await source.FromAsync(iciPvModule);

			return source;
		}

		public new static async Task<PvModule> CreateAsync(int moduleId, Region region)
		{
			var parameterInfo = await DataDisplayInfosAsync.GetMeasurementParameterInfoById(moduleId);
			var pmModuleModule = new PvModule(parameterInfo, region);
			await pmModuleModule.InitializeAsync();

			return pmModuleModule;
		}

		IciPvModule IObjectInitializer<IciPvModule>.ToObject()
		{
			var iciPvModule = Map<IdiContext>.From(this).To<IciPvModule>();
			
			// Region is set explicitly after mapping, so InRegion always carries this instance's
			// region ids.
			iciPvModule.InRegion.RegionId = Region.RegionId;
			iciPvModule.InRegion.ChildRegionId = Region.ChildRegionId;
			
			var selfModPowerTemperature = ContainedParameters
				.FirstOrDefault(a => a.BaseId == SelfModPowerTemperatureId);

			// If the parameter with BaseId 42 exists but its value or key is null or empty, its
			// value is set to an empty string.
			if (selfModPowerTemperature != null && string.IsNullOrEmpty(
				    selfModPowerTemperature.Value?.GetKey()))
			{
				selfModPowerTemperature.SetValue("");
			}


			// Null entries and parameters whose value or key is null or empty are left out of
			// Values.
			foreach (var value in ContainedParameters.Where(
				         a => !string.IsNullOrEmpty(a?.Value?.GetKey())))
			{
				iciPvModule.Values.Add(new IciBaseParameterWithGenericValue.GenericValue()
				{
					Id = value.BaseId,
					Value = value.Value.GetKey()
				});
			}

			return iciPvModule;
		}

		Task<IciPvModule> IObjectInitializer<IciPvModule>.ToObjectAsync()
		{
			return Task.FromResult(((IObjectInitializer<IciPvModule>) this).ToObject());
		}

		object IObjectInitializer<IciPvModule>.From(IciPvModule source, params object[] args)
		{
			Map<IdiContext>.From(source).To<PvModule>(this);

			// Each source value goes to the first contained parameter with the same BaseId; ids
			// with no match are ignored.
			foreach (var value in source.Values)
			{
				var instanceParameter = ContainedParameters
					.FirstOrDefault(a => a.BaseId == value.Id);
				instanceParameter?.SetFromIci(value);
			}

			return this;
		}

		async Task<object> IObjectInitializer<IciPvModule>.FromAsync(IciPvModule source, params object[] args)
		{
			Map<IdiContext>.From(source).To<PvModule>(this);

			foreach (var value in source.Values)
			{
				var instanceParameter = ContainedParameters
					.FirstOrDefault(a => a.BaseId == value.Id);
				if (instanceParameter == null) continue;
				await instanceParameter.SetFromIciAsync(value);
			}

			return this;
		}
	}
}
