/*
 * Wraps a measurement result limit known only by its numeric id, resolving its info when possible.
 * Each factory resolves the info, picks the matching constructor, then initializes the object
 * before returning it.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

using Ion.Sdk.Ddr;

namespace Ion.Sdk.Idi {
  /// <summary>
  /// Represents an unknown measurement result limit data object.
  /// </summary>
  [DebuggerDisplay("Unknown measurement result limit {BaseId}")]
  public sealed class UnknownMeasurementResultLimit : MeasurementResultLimit {
    #region Constructors

    /// <summary>
    /// Takes BaseId from the resolved info, so it matches the info the base class was given.
    /// </summary>
    private UnknownMeasurementResultLimit(IMeasurementResultLimitInfo info, Region region, Measurement measurement)
      : base(info, region, measurement) {
      this.BaseId = info.Id;
    }

    private UnknownMeasurementResultLimit(Int32 limitId, Region region, Measurement measurement)
      : base(info: null, region, measurement) {
      // Keeps the caller's id as BaseId, because the base receives no info here.
      this.BaseId = limitId;
    }

    #endregion
    #region Methods

    internal static UnknownMeasurementResultLimit Create(int limitId, Region region, Measurement measurement) {
      IMeasurementResultLimitInfo info = MeasurementMember<IMeasurementResultLimitInfo>.ResolveInfo(limitId);
      // A null info selects the id-only constructor, so a limit is still returned when the id does
      // not resolve.
      UnknownMeasurementResultLimit limit = info is not null
        ? new UnknownMeasurementResultLimit(info, region, measurement)
        : new UnknownMeasurementResultLimit(limitId, region, measurement);
      limit.Initialize();
      return limit;
    }

    internal static async Task<UnknownMeasurementResultLimit> CreateAsync(int limitId, Region region, Measurement measurement) {
      IMeasurementResultLimitInfo info = await MeasurementMember<IMeasurementResultLimitInfo>.ResolveInfoAsync(limitId);
      UnknownMeasurementResultLimit limit = info is not null
        ? new UnknownMeasurementResultLimit(info, region, measurement)
        : new UnknownMeasurementResultLimit(limitId, region, measurement);
      // Awaited before returning, so callers never receive an uninitialized limit.
      await limit.InitializeAsync();
      return limit;
    }

    #endregion
  }

}
