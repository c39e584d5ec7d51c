/*
 * Builds a measurement result for a numeric result id, attaching resolved result info when there
 * is any and otherwise keeping only the raw id. Both factories resolve the info, pick a
 * constructor, then initialize the result before handing it back; the async one awaits resolution
 * and initialization.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;

namespace Ion.Sdk.Idi
{
	[DebuggerDisplay("Unknown measurement result {BaseId}")]
	public sealed class UnknownMeasurementResult : MeasurementResult
	{
		/// <summary>
		/// Used when no info resolves, so the base gets null info and BaseId is the only record of
		/// the requested id.
		/// </summary>
		private UnknownMeasurementResult(Int32 id, Region region, Measurement measurement) :
			base(null, region, measurement)
		{
			BaseId = id;
		}

		private UnknownMeasurementResult(IMeasurementResultInfo info, Region region, Measurement measurement) :
			base(info, region, measurement)
		{
			// Here BaseId comes from the resolved info.
			BaseId = info.Id;
		}

		internal static UnknownMeasurementResult Create(Int32 resultId, Region region, Measurement measurement)
		{
			var info = MeasurementMember<IMeasurementResultInfo>.ResolveInfo(resultId);
			var result = info != null ? new UnknownMeasurementResult(info, region, measurement) : new UnknownMeasurementResult(resultId, region, measurement);
			// Initialization happens only after construction, so callers never receive an
			// uninitialized result.
			result.Initialize();
			return result;
		}

		internal static async Task<UnknownMeasurementResult> CreateAsync(Int32 resultId, Region region, Measurement measurement)
		{
			var info = await MeasurementMember<IMeasurementResultInfo>.ResolveInfoAsync(resultId);
			var result = info != null ? new UnknownMeasurementResult(info, region, measurement) : new UnknownMeasurementResult(resultId, region, measurement);
			await result.InitializeAsync();
			return result;
		}
	}
}
