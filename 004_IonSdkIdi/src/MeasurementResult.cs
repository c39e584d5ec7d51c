/*
 * Models one measurement result that tracks its own status against the limits linked to it. A
 * factory builds the object, then Initialize or InitializeAsync first collects the matching
 * comparer entries and limits from the owning measurement and only then derives Status from the
 * current value. The status step reads the lists the loading step fills, so that order matters.
 * Every value change reruns the status calculation before the base handling. The synchronous and
 * asynchronous paths mirror each other step for step, and a nested scripted object exposes status,
 * availability and an identifier to scripting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ddr.Models.CommonModels;
using JetBrains.Annotations;

namespace Ion.Sdk.Idi
{
	/// <summary>
	///     Represents a measurement result. Instantiate using one of the <see cref="Create(Ion.Sdk.Ddr.IMeasurementResultInfo, Region, Ion.Sdk.Idi.Measurement)" />
	///     factory-methods.
	/// </summary>
	[DebuggerDisplay("{Info.Name}")]
	public class MeasurementResult : MeasurementMember<IMeasurementResultInfo>
	{
		/// <summary>
		/// Limit objects linked to this result; filled from the measurement's limits by LoadLimits
		/// and changed afterwards only through AddLimit and RemoveLimit.
		/// </summary>
		[NotNull]
		[ItemNotNull]
		private readonly List<MeasurementResultLimit> limits = new List<MeasurementResultLimit>();

		/// <summary>
		/// Comparer entries whose result id equals BaseId and whose limit lies in this result's
		/// region; the status calculation walks them in the order they were added, so the first
		/// entry that decides wins.
		/// </summary>
		[NotNull]
		[ItemNotNull]
		private readonly List<IMeasurementResultLimitWithComparerInfo> resultLimitsWithComparerInfos
			= new List<IMeasurementResultLimitWithComparerInfo>();

		/// <summary>
		///     Gets the result.
		/// </summary>
		public GeneralStatus Status
		{
			get { return status; }
			// Only code in this assembly can set it; each set raises a change notification, unlike
			// the scripted setter, which writes the field directly.
			internal set
			{
				status = value;
				this.OnPropertyChanged(nameof(Status));
			}
		}

		/// <summary>
		///     Gets an enumerable collection of all measurements result limits.
		/// </summary>
		[NotNull]
		[ItemNotNull]
		public IEnumerable<MeasurementResultLimit> Limits => limits;

		/// <summary>
		///     Sets this result's value to null (remote value not affected)
		/// </summary>
		public override void ResetToDefaultValue()
		{
			Value = null;
		}

		/// <inheritdoc />
		public override Task ResetToDefaultValueAsync()
		{
			return SetValueAsync(null);
		}

		/// <inheritdoc />
		protected MeasurementResult([NotNull] IMeasurementResultInfo info, [CanBeNull] Region region,
			[CanBeNull] Measurement measurement)
			: base(info, region, measurement)
		{
			// Starts Undefined; initialization replaces it once limits are loaded, unless the
			// measurement reports WasMeasured or is invalid, in which case it stays Undefined.
			status = GeneralStatus.Undefined;
		}

		/// <summary>
		/// Derives Status by a fixed order of checks: no owning measurement or no available limits
		/// gives InResultValid, a measured or invalid measurement leaves the status untouched, and
		/// a null value gives Undefined. Otherwise the value is compared against each linked limit
		/// in entry order; the first entry that trips sets InLimitValid, an uncomparable pair sets
		/// InResultValid, and if none trips the result is ResultValid.
		/// </summary>
		private void ReCalculateStatus()
		{
			if (Measurement == null)
			{
				Status = GeneralStatus.InResultValid;
				return;
			}
			if (Measurement.WasMeasured)
			{
				return;
			}
			if (!Measurement.IsValid)
			{
				return;
			}
			if (Value == null)
			{
				Status = GeneralStatus.Undefined;
				return;
			}
			// Copying into a list fixes which limits count as available for the whole pass.
			var availableLimits = new List<MeasurementResultLimit>(limits.Where(limit => limit.IsAvailable));
			if (availableLimits.Count == 0)
			{
				Status = GeneralStatus.InResultValid;
				return;
			}

			var value = NumberWithUnitValueData.From(Value.GetKey());
			foreach (var resultLimitsWithComparerInfo in resultLimitsWithComparerInfos)
			{
				var limitInfo = resultLimitsWithComparerInfo.LimitInfo;
				var limit = availableLimits
					.FirstOrDefault(availableLimit => availableLimit.Info.Id == limitInfo.Id);
				// Entries without a comparer are skipped even when their limit exists; entries
				// whose limit is unavailable or has no value are passed over below.
				if (string.IsNullOrEmpty(resultLimitsWithComparerInfo.Comparer))
				{
					continue;
				}
				if ((limit != null)
					&& (limit.Value != null))
				{
					var number = NumberWithUnitValueData.From(limit.Value.GetKey());
					var comparer = value.CompareTo(number);
					// One uncomparable pair ends the whole evaluation, even if later entries could
					// still be compared.
					if (comparer == ValueDataCompareResult.Uncomparable)
					{
						Status = GeneralStatus.InResultValid;
						return;
					}

					// For a '>' entry the limit trips when the value compares as Lesser or Equal
					// to the limit value; a Greater comparison moves on to the next entry.
					if (resultLimitsWithComparerInfo.Comparer == ">")
					{
						if (!(comparer == ValueDataCompareResult.Lesser || comparer == ValueDataCompareResult.Equal))
						{
							continue;
						}

						Status = GeneralStatus.InLimitValid;
						return;
					}
					// For a '<' entry the limit trips on Greater or Equal; any comparer string
					// other than '>' or '<' matches neither branch and the loop moves on.
					if (resultLimitsWithComparerInfo.Comparer == "<")
					{
						if ((comparer != ValueDataCompareResult.Greater) && (comparer != ValueDataCompareResult.Equal))
						{
							continue;
						}

						Status = GeneralStatus.InLimitValid;
						return;
					}
				}
			}
			// Reached when every entry was skipped or did not trip.
			Status = GeneralStatus.ResultValid;
		}

		/// <summary>
		/// Same decision order as ReCalculateStatus, but limit infos and numbers are fetched and
		/// compared through the asynchronous calls.
		/// </summary>
		private async Task ReCalculateStatusAsync()
		{
			if (Measurement == null)
			{
				Status = GeneralStatus.InResultValid;
				return;
			}
			if (Measurement.WasMeasured)
			{
				return;
			}
			if (!Measurement.IsValid)
			{
				return;
			}
			if (Value == null)
			{
				Status = GeneralStatus.Undefined;
				return;
			}
			var availableLimits = new List<MeasurementResultLimit>(limits.Where(limit => limit.IsAvailable));
			if (availableLimits.Count == 0)
			{
				Status = GeneralStatus.InResultValid;
				return;
			}

			var value = await NumberWithUnitValueData.FromAsync(Value.GetKey());
			foreach (var resultLimitsWithComparerInfo in resultLimitsWithComparerInfos)
			{
				var limitInfo = await resultLimitsWithComparerInfo.GetLimitInfoAsync();
				var limit = availableLimits.FirstOrDefault(availableLimit => availableLimit.Info.Id == limitInfo.Id);
				if (string.IsNullOrEmpty(resultLimitsWithComparerInfo.Comparer))
				{
					continue;
				}
				if ((limit != null)
					&& (limit.Value != null))
				{
					var number = await NumberWithUnitValueData.FromAsync(limit.Value.GetKey());
					var comparer = await value.CompareToAsync(number);
					if (comparer == ValueDataCompareResult.Uncomparable)
					{
						Status = GeneralStatus.InResultValid;
						return;
					}
					if (resultLimitsWithComparerInfo.Comparer == ">")
					{
						if (!(comparer == ValueDataCompareResult.Lesser || comparer == ValueDataCompareResult.Equal))
						{
							continue;
						}

						Status = GeneralStatus.InLimitValid;
						return;
					}
					if (resultLimitsWithComparerInfo.Comparer == "<")
					{
						if ((comparer != ValueDataCompareResult.Greater) && (comparer != ValueDataCompareResult.Equal))
						{
							continue;
						}

						Status = GeneralStatus.InLimitValid;
						return;
					}
				}
			}
			Status = GeneralStatus.ResultValid;
		}

		/// <summary>
		/// Collects the entries that apply to this result from both the result and sub-result lists
		/// of the measurement info, then links the measurement's limits whose id matches one of
		/// those entries' limit infos. Without an owning measurement or its info nothing is loaded
		/// and both lists stay as they were.
		/// </summary>
		private void LoadLimits()
		{
			if (Measurement?.Info == null)
			{
				return;
			}

			var resultLimitInfos = new List<IMeasurementResultLimitInfo>();
			// Union drops entries that are equal under their default equality, so an entry present
			// in both lists is taken once.
			foreach (var resultLimitsWithComparerInfo in
				Measurement.Info.ResultLimitWithComparerInfoList.Union(
					Measurement.Info.SubResultLimitWithComparerInfoList))
			{
				var resultInfo = resultLimitsWithComparerInfo.ResultInfo;
				// Entries for other results are ignored; matching is by id against BaseId.
				if (resultInfo.Id != BaseId)
				{
					continue;
				}

				var limitInfo = resultLimitsWithComparerInfo.LimitInfo;
				// Limits defined for regions outside this result's region are left out.
				if (!Region.IsInRegion(limitInfo.SimpleRegionInfoList))
				{
					continue;
				}

				resultLimitsWithComparerInfos.Add(resultLimitsWithComparerInfo);
				resultLimitInfos.Add(resultLimitsWithComparerInfo.LimitInfo);
			}

			limits.AddRange(Measurement.Limits.Where(limit => resultLimitInfos.Any(info => info.Id == limit.Info.Id)));
		}

		/// <summary>
		/// Asynchronous counterpart of LoadLimits, with result and limit infos fetched through
		/// their async getters.
		/// </summary>
		private async Task LoadLimitsAsync()
		{
			if (Measurement?.Info == null)
			{
				return;
			}

			var resultLimitInfos = new List<IMeasurementResultLimitInfo>();
			foreach (var resultLimitsWithComparerInfo in
				Measurement.Info.ResultLimitWithComparerInfoList.Union(Measurement.Info.SubResultLimitWithComparerInfoList))
			{
				var resultInfo = await resultLimitsWithComparerInfo.GetResultInfoAsync();
				if (resultInfo.Id != BaseId)
				{
					continue;
				}

				var limitInfo = await resultLimitsWithComparerInfo.GetLimitInfoAsync();
				if (
					!Region.IsInRegion(
						limitInfo.SimpleRegionInfoList))
				{
					continue;
				}

				resultLimitsWithComparerInfos.Add(resultLimitsWithComparerInfo);
				resultLimitInfos.Add(await resultLimitsWithComparerInfo.GetLimitInfoAsync());
			}

			limits.AddRange(Measurement.Limits.Where(limit => resultLimitInfos.Any(info => info.Id == limit.Info.Id)));
		}

		/// <inheritdoc />
		protected override void Initialize()
		{
			base.Initialize();
			// Limits must be loaded before the status is computed, since the status calculation
			// reads both lists.
			LoadLimits();
			ReCalculateStatus();
		}

		/// <inheritdoc />
		protected override async Task InitializeAsync()
		{
			await base.InitializeAsync();
			await LoadLimitsAsync();
			await ReCalculateStatusAsync();
		}

		/// <inheritdoc />
		protected override object CreateScriptedObject()
		{
			return new ScriptedObject(this);
		}

		internal override void OnValueChanged(ValueChangedEventArgs args)
		{
			// Status is recomputed first so it already reflects the new value when the base
			// handling runs.
			ReCalculateStatus();
			base.OnValueChanged(args);
		}

		internal override async Task OnValueChangedAsync(ValueChangedEventArgs args)
		{
			await ReCalculateStatusAsync();
			await base.OnValueChangedAsync(args);
		}

		internal IEnumerable<MeasurementResultLimit> GetLinkedLimits()
		{
			return limits.AsEnumerable();
		}

		/// <summary>
		/// Ignores null and limits already linked, so this call never adds a second copy; the
		/// status is not recomputed here.
		/// </summary>
		internal void AddLimit([CanBeNull] MeasurementResultLimit limit)
		{
			if ((limit != null) && !limits.Contains(limit))
			{
				limits.Add(limit);
			}
		}

		/// <summary>
		/// Null or unlinked limits are ignored; like AddLimit this does not recompute the status.
		/// </summary>
		internal void RemoveLimit([CanBeNull] MeasurementResultLimit limit)
		{
			if (limit == null || !limits.Contains(limit))
			{
				return;
			}

			limits.Remove(limit);
		}

		private class ScriptedObject : Ion.Sdk.Idi.ScriptedObject.MeasurementMember
		{
			/// <summary>
			/// The wrapped container cast back to a result; null if the container is some other
			/// type.
			/// </summary>
			private MeasurementResult Result => ValueContainer as MeasurementResult;

			/// <summary>
			/// Reads and writes the field directly, so scripted changes raise no Status change
			/// notification.
			/// </summary>
			public override GeneralStatus Status
			{
				get { return Result.status; }
				set { Result.status = value; }
			}

			public ScriptedObject(MeasurementResult result)
				: base(result)
			{ }

			public override void SetAvailable(bool available)
			{
				Result.IsAvailable = available;
			}

			public override void SetAvailable(string name, bool available)
			{ }

			internal override Measurement GetMeasurement()
			{
				return Result.Measurement;
			}

			/// <summary>
			/// Builds the script identifier from BaseId; for example, BaseId 42 gives R42.
			/// </summary>
			protected override string CreateIdentifier()
			{
				return string.Format("R{0}", Result.BaseId);
			}
		}

		private GeneralStatus status;

		/// <summary>
		///     Creates a new <see cref="MeasurementResult" />.
		/// </summary>
		internal static MeasurementResult Create(IMeasurementResultInfo info, Region region, Measurement measurement)
		{
			// The constructor is protected, so this factory runs it and then the synchronous
			// initialization, handing back a result with limits loaded and status computed.
			var result = new MeasurementResult(info, region, measurement);
			result.Initialize();
			return result;
		}

		/// <summary>
		///     Creates a new <see cref="MeasurementResult" />.
		/// </summary>
		internal static async Task<MeasurementResult> CreateAsync(IMeasurementResultInfo info, Region region,
			Measurement measurement)
		{
			var result = new MeasurementResult(info, region, measurement);
			await result.InitializeAsync();
			return result;
		}

		/// <summary>
		///     Creates a new <see cref="MeasurementResult" />.
		/// </summary>
		internal static MeasurementResult Create(int resultId, Region region, Measurement measurement)
		{
			// Looks up the result info by id, taking the first match if several share it; when no
			// info has that id, an UnknownMeasurementResult is created instead.
			var resultInfo = DataDisplayInfos.MeasurementResultInfoList.FirstOrDefault(info => info.Id == resultId);
			return resultInfo == null ? UnknownMeasurementResult.Create(resultId, region, measurement) : Create(resultInfo, region, measurement);
		}

		/// <summary>
		///     Creates a new <see cref="MeasurementResult" />.
		/// </summary>
		internal static async Task<MeasurementResult> CreateAsync(int resultId, Region region, Measurement measurement)
		{
            // Asynchronous lookup by id, with the same fallback to UnknownMeasurementResult when
            // nothing is found.
            var resultInfo = await DataDisplayInfosAsync.GetMeasurementResultInfoById(resultId);
            return resultInfo == null
				? await UnknownMeasurementResult.CreateAsync(resultId, region, measurement)
				: await CreateAsync(resultInfo, region, measurement);
		}
	}
}
