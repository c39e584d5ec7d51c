/*
 * Builds IDI measurement parameters. A parameter whose value data type id is 47 also holds child
 * parameters, one for each matching predefined value. All instances share a static table of
 * min/max value constraints keyed by parameter id, which is built once on the first
 * initialization. Creation always runs through the factory methods, which construct and then
 * initialize in this order: constraints, then base state, then children. Value changes on global
 * parameters are pushed to GlobalParameters, except while a clone is being filled or a default is
 * being restored. Every operation has a synchronous and an awaitable twin that follow the same
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ubasic;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    using static vd;

	[System.Diagnostics.DebuggerDisplay("{Info.Name}")]
	/// <summary>
	/// Represents a IDI measurement parameter.
	/// </summary>
	public class MeasurementParameter: MeasurementMember<IParameterInfo>, ICloneable
	{
		/// <summary>
		/// Shared by every instance and looked up by BaseId in GetConstraints. It stays empty until
		/// LoadConstraints or LoadConstraintsAsync replaces it with the populated table.
		/// </summary>
		private static Dictionary<int, List<Value.Constraint>> constraintsByParameterId = new Dictionary<int, List<Value.Constraint>>();
		/// <summary>
		/// Once true, neither load method rebuilds the table, so the first initialization decides
		/// its contents for the whole process.
		/// </summary>
		private static bool constraintsInitialized = false;

		/// <summary>
		/// Parameter ids used only as keys of the constraint table and compared against BaseId.
		/// </summary>
		private const int RO_DISTANCE_FT = 24;
		private const int RO_DISTANCE_M = 23;
		private const int Z_FACTOR = 30;
		private const int ISC_FACTOR = 31;
		private const int Z_FACTOR_AU = 217;
		private const int I_FAULT_10_200K_HVET = 175;
		private const int COMPENSATION_CONTINUITY_EE = 406;
		private const int DELAY_TEST_ON_ME = 363;

		/// <summary>
		/// Filled during initialization by FillContainedParameters and exposed read-only through
		/// ContainedParameters.
		/// </summary>
		private readonly List<MeasurementParameter> containedParameters = new List<MeasurementParameter>();
		/// <summary>
		/// Set on a fresh clone while Clone copies values into it, so those copies are not pushed
		/// into GlobalParameters.
		/// </summary>
		private bool isCloning = false;
		/// <summary>
		/// Set while ResetToDefaultValue runs, so restoring a value does not write it back into
		/// GlobalParameters.
		/// </summary>
		private bool isInitializing = false;
		/// <summary>
		/// With no Info, custom values are allowed.
		/// </summary>
		public override bool AllowsCustomValues => Info is null || Info.ParameterProperties.AllowCustomValues;
		public IEnumerable<MeasurementParameter> ContainedParameters => containedParameters;

		protected MeasurementParameter(IParameterInfo info, Region region, Measurement measurement = null) : base(info, region, measurement)
		{
		}

		/// <summary>
		/// Creates a new <see cref="MeasurementParameter"/> with the specifed values.
		/// </summary>
		internal static MeasurementParameter Create(IParameterInfo info, Region region, Measurement measurement = null)
		{
			// The constructor is protected, so callers must use these factories, which guarantee
			// that Initialize runs before the object is returned.
			var parameter = new MeasurementParameter(info, region, measurement);
			parameter.Initialize();
			return parameter;
		}

		/// <summary>
		///Asynchronously creates a new <see cref="MeasurementParameter"/> with the specifed values.
		/// </summary>
		internal static async Task<MeasurementParameter> CreateAsync(IParameterInfo info, Region region, Measurement measurement = null)
		{
			var parameter = new MeasurementParameter(info, region, measurement);
			await parameter.InitializeAsync();
			return parameter;
		}

		/// <summary>
		/// Creates a new <see cref="MeasurementParameter"/> with the specifed values.
		/// </summary>
		internal static MeasurementParameter Create(int parameterId, Region region, Measurement measurement = null)
		{
			// First throws InvalidOperationException when no parameter info has this id.
			return Create(DataDisplayInfos.MeasurementParameterInfoList.First(d => d.Id == parameterId), region, measurement);
		}

		/// <summary>
		///Asynchronously creates a new <see cref="MeasurementParameter"/> with the specifed values.
		/// </summary>
		internal static async Task<MeasurementParameter> CreateAsync(int parameterId, Region region, Measurement measurement = null)
		{
			var parameter = await DataDisplayInfosAsync.GetMeasurementParameterInfoById(parameterId);
			return await CreateAsync(parameter, region, measurement);
		}

		/// <summary>
		/// Applies only when the value data type id is 47. Each predefined value of concrete type
		/// PredefinedValue names a ChildId. The first non-obsolete parameter info with that id
		/// whose region list includes this Region becomes a child. Predefined values of other
		/// types, and ids with no match, are skipped silently.
		/// </summary>
		private void FillContainedParameters()
		{
			if(Info == null)
			{
				return;
			}

			if(Info.ValueDataType.Id != 47)
			{
				return;
			}

			foreach(var predefinedValue in PredefinedValues)
			{
				PredefinedValue info = predefinedValue as PredefinedValue;
				if(info == null)
				{
					continue;
				}

				var param = DataDisplayInfos.MeasurementParameterInfoList.FirstOrDefault(d => d.Id == info.Info.ChildId
																							  && RegionExtensions.IsInRegion(Region, d.SimpleRegionInfoList)
																							  && !d.IsObsolete);

				if(param is null)
				{
					continue;
				}

				// Create fully initializes the child, so a child whose type is also 47 fills its
				// own children, and the nesting can go several levels deep.
				var mp = Create(param, this.Region, this.Measurement);
				mp.IsAvailable = true;
				containedParameters.Add(mp);
			}
		}

		private async Task FillContainedParametersAsync()
		{
			if (Info == null)
			{
				return;
			}

			// The async path reads the data type through IValueInfo.GetValueDataTypeAsync instead
			// of the ValueDataType property.
			var dataType = await ((IValueInfo)Info).GetValueDataTypeAsync();
			if (dataType.Id != 47)
			{
				return;
			}

			foreach (var predefinedValue in PredefinedValues)
			{
				PredefinedValue info = predefinedValue as PredefinedValue;
				if (info == null)
				{
					continue;
				}

				var paramList = await DataDisplayInfosAsync.GetAllMeasurementParameterInfos();

				var param = paramList.FirstOrDefault(d => d.Id == info.Info.ChildId
															&& RegionExtensions.IsInRegion(Region, d.SimpleRegionInfoList)
															&& !d.IsObsolete);

				if (param is null)
				{
					continue;
				}

				var mp = await CreateAsync(param, this.Region, this.Measurement);
				mp.IsAvailable = true;
				containedParameters.Add(mp);
			}
		}

		protected override void Initialize()
		{
			// Loading the table before base initialization means GetConstraints already finds the
			// entries if it is called during that step. Children are built last, after base state
			// exists.
			LoadConstraints();

			base.Initialize();
			FillContainedParameters();
		}

		protected override async Task InitializeAsync()
		{
			await LoadConstraintsAsync();
			await base.InitializeAsync();
			await FillContainedParametersAsync();
		}

		/// <summary>
		///	Clones all <see cref="ContainedParameters"/> of in this into another <see cref="MeasurementParameter"/> object.
		/// </summary>
		///<param name="parameter"> The parameter into which <see cref="ContainedParameters"/> should be cloned.</param>
		protected void CloneContainedParametersInto(MeasurementParameter parameter)
		{
			foreach (var contained in ContainedParameters)
			{
				var newContained = parameter.ContainedParameters.FirstOrDefault(a => a.BaseId == contained.BaseId);
				if (newContained == null)
				{
					continue;
				}

				newContained.SetValue(contained.Value.GetText());
			}
		}

		/// <summary>
		/// Asynchronously clones all <see cref="ContainedParameters"/> of in this into another <see cref="MeasurementParameter"/> object.
		/// </summary>
		///<param name="parameter"> The parameter into which <see cref="ContainedParameters"/> should be cloned.</param>
		protected async Task CloneContainedParametersIntoAsync(MeasurementParameter parameter)
		{
			foreach (var contained in ContainedParameters)
			{
				var newContained = parameter.ContainedParameters.FirstOrDefault(a => a.BaseId == contained.BaseId);
				if (newContained == null)
				{
					continue;
				}

				var t = await contained.Value.GetTextAsync();
				await newContained.SetValueAsync(t);
			}
		}

		protected override object CreateScriptedObject()
		{
			return new ScriptedObject(this);
		}

		/// <summary>
		/// Ids missing from the table get an empty array rather than an exception. For example,
		/// BaseId 406 yields two constraints, its Min and then its Max.
		/// </summary>
		protected override IEnumerable<Value.Constraint> GetConstraints()
		{
			if (!constraintsByParameterId.ContainsKey(BaseId))
			{
				return new Value.Constraint[] { };
			}

			return constraintsByParameterId[BaseId].AsEnumerable();
		}

		internal override void OnValueChanged(ValueChangedEventArgs a)
		{
			// The base handling always runs first. The push to GlobalParameters happens only for
			// global parameters, outside cloning and resetting, and only while a GlobalParameters
			// instance exists.
			base.OnValueChanged(a);

			if (!Info.IsGlobal || isCloning || isInitializing || GlobalParameters.Instance == null)
			{
				return;
			}

			GlobalParameters.Instance.UpdateGlobalParameter(this);
		}

		internal override async Task OnValueChangedAsync(ValueChangedEventArgs a)
		{
			await base.OnValueChangedAsync(a);

			if (!Info.IsGlobal || isCloning || isInitializing || GlobalParameters.Instance == null)
			{
				return;
			}

			await GlobalParameters.Instance.UpdateGlobalParameterAsync(this);
		}
		
		/// <summary>
		/// Clones this <see cref="MeasurementParameter"/>.
		/// </summary>
		/// <returns>The cloned object.</returns>
		public virtual object Clone()
		{
			// No Measurement is passed, so the clone has a null Measurement even when the source
			// has one.
			var param = Create(Info, this.Region);
			param.isCloning = true;
			if(this.Value != null)
			{
				// The value is copied as text, so the clone holds a freshly parsed Value.
				param.SetValue(this.Value.GetText());
			}
			this.CloneContainedParametersInto(param);
			// The flag is cleared only after the children are copied, so neither the main value
			// nor the child values reach GlobalParameters during cloning.
			param.isCloning = false;
			return param;
		}

		/// <summary>
		/// Asynchronously clones this <see cref="MeasurementParameter"/>.
		/// </summary>
		/// <returns>The cloned object.</returns>
		public virtual async Task<object> CloneAsync()
		{
			var param = await CreateAsync(Info, Region);
			param.isCloning = true;
			if (Value != null)
			{
				var t = await Value.GetTextAsync();
				await param.SetValueAsync(t);
			}
			await this.CloneContainedParametersIntoAsync(param);
			param.isCloning = false;
			return param;
		}

		public override void ResetToDefaultValue()
		{
			isInitializing = true;
			// A global parameter takes the current value stored in GlobalParameters for its
			// BaseId. Otherwise, or when there is no stored entry or no store, the base default
			// applies.
			if (Info.IsGlobal && GlobalParameters.Instance != null && GlobalParameters.Instance.Collection.Any(a => a.BaseId == BaseId))
			{
				Value = GlobalParameters.Instance.GetById(BaseId).Value;
			}
			else
			{
				base.ResetToDefaultValue();
			}

			isInitializing = false;
		}

		public async override Task ResetToDefaultValueAsync()
		{
			isInitializing = true;
			if (Info.IsGlobal && GlobalParameters.Instance != null && GlobalParameters.Instance.Collection.Any(a => a.BaseId == BaseId))
			{
				// Unlike the synchronous version, which assigns Value directly, this version goes
				// through SetValueAsync, so the awaited change handling runs while isInitializing
				// is still true.
				await SetValueAsync(GlobalParameters.Instance.GetById(BaseId).Value);
			}
			else
			{
				await  base.ResetToDefaultValueAsync();
			}

			isInitializing = false;
		}

		private void LoadConstraints()
		{
			if (constraintsInitialized)
			{
				return;
			}

			// This replaces the whole static dictionary. Six of the eight entries hold one Min
			// constraint, while COMPENSATION_CONTINUITY_EE and DELAY_TEST_ON_ME hold a Min
			// followed by a Max. Each list's capacity argument matches its entry count.
			constraintsByParameterId = new Dictionary<int, List<Value.Constraint>>()
            {
                { RO_DISTANCE_FT, new List<Value.Constraint>(1) { Value.Constraint.Min.From(dzo("0", 58167)) }},
                { RO_DISTANCE_M, new List<Value.Constraint>(1) { Value.Constraint.Min.From(dzo("0", 63711)) }},
                { Z_FACTOR, new List<Value.Constraint>(1) { Value.Constraint.Min.From(dzo("0", 58721)) }},
                { ISC_FACTOR, new List<Value.Constraint>(1) { Value.Constraint.Min.From(dzo("0", 58721)) }},
                { Z_FACTOR_AU, new List<Value.Constraint>(1) { Value.Constraint.Min.From(dzo("0", 58721)) }},
                { I_FAULT_10_200K_HVET, new List<Value.Constraint>(1) { Value.Constraint.Min.From(dzo("50.0m", 58177)) }},
                { COMPENSATION_CONTINUITY_EE, new List<Value.Constraint>(2) { Value.Constraint.Min.From(dzo("0", 57857)), Value.Constraint.Max.From(dzo("10.0", 63485)) }},
                { DELAY_TEST_ON_ME, new List<Value.Constraint>(2) { Value.Constraint.Min.From(dzo("0", 57605)), Value.Constraint.Max.From(dzo("0.5", 62869)) }},
            };

			constraintsInitialized = true;
		}

		private async Task LoadConstraintsAsync()
		{
			if (constraintsInitialized)
			{
				return;
			}

			constraintsByParameterId = new Dictionary<int, List<Value.Constraint>>()
            {
                { RO_DISTANCE_FT, new List<Value.Constraint>(1) { await Value.Constraint.Min.FromAsync(dzo("0", 59034)) }},
                { RO_DISTANCE_M, new List<Value.Constraint>(1) { await Value.Constraint.Min.FromAsync(dzo("0", 59478)) }},
                { Z_FACTOR, new List<Value.Constraint>(1) { await Value.Constraint.Min.FromAsync(dzo("0", 62264)) }},
                { ISC_FACTOR, new List<Value.Constraint>(1) { await Value.Constraint.Min.FromAsync(dzo("0", 62264)) }},
                { Z_FACTOR_AU, new List<Value.Constraint>(1) { await Value.Constraint.Min.FromAsync(dzo("0", 62264)) }},
                { I_FAULT_10_200K_HVET, new List<Value.Constraint>(1) { await Value.Constraint.Min.FromAsync(dzo("50.0m", 59103)) }},
                { COMPENSATION_CONTINUITY_EE, new List<Value.Constraint>(2) { await Value.Constraint.Min.FromAsync(dzo("0", 63263)), await Value.Constraint.Max.FromAsync(dzo("10.0", 58045)) }},
                { DELAY_TEST_ON_ME, new List<Value.Constraint>(2) { await Value.Constraint.Min.FromAsync(dzo("0", 62738)), await Value.Constraint.Max.FromAsync(dzo("0.5", 59847)) }},
            };

			constraintsInitialized = true;
		}

		/// <summary>
		/// Exposes the parameter to scripting, giving it availability control, access to its
		/// measurement and an identifier made of "P" and BaseId; for example, BaseId 175 gives
		/// "P175".
		/// </summary>
		private class ScriptedObject: Ion.Sdk.Idi.ScriptedObject.MeasurementMember
		{
			/// <summary>
			/// The as cast yields the wrapped parameter, since the only constructor takes a
			/// MeasurementParameter.
			/// </summary>
			private MeasurementParameter Parameter => ValueContainer as MeasurementParameter;
			public ScriptedObject(MeasurementParameter a) : base(a)
			{
			}

			public override void SetAvailable(bool a)
			{
				Parameter.IsAvailable = a;
			}

			internal override Measurement GetMeasurement()
			{
				return Parameter.Measurement;
			}

			protected override string CreateIdentifier()
			{
				return string.Format("P{0}", Parameter.BaseId);
			}
		}

		public MeasurementParameter SetValue(string value)
		{
			// The text is converted with ValueFromText before assignment. The method returns this
			// so calls can be chained.
			Value = ValueFromText(value);
			return this;
		}

		public async Task<MeasurementParameter> SetValueAsync(string value)
		{
			await SetValueAsync(ValueFromText(value));
			return this;
		}

		/// <summary>
		/// The ICI generic value contributes only its Value string, which then goes through the
		/// same text parsing as SetValue.
		/// </summary>
		internal void SetFromIci(Ion.Sdk.Ici.Data.Common.IciBaseParameterWithGenericValue.GenericValue value) => SetValue(value.Value);

		internal Task SetFromIciAsync(Ion.Sdk.Ici.Data.Common.IciBaseParameterWithGenericValue.GenericValue value) => SetValueAsync(value.Value);
	}
}
