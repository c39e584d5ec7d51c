/*
 * Pairs a limit with a result by their integer Ids and holds a Comparer string for the pair, with
 * no base class or identifier of its own.
 */
namespace Ion.Sdk.Ddr.Models.MeasurementModels
{
    using System.Diagnostics;

    [DebuggerDisplay("MeasurementResultLimitWithComparerInfo: LimitInfoId = {LimitInfoId}; ResultInfoId = {ResultInfoId}")]
    public class MeasurementResultLimitWithComparerInfo
    {
        public int LimitInfoId { get; set; }

        public int ResultInfoId { get; set; }

        public string Comparer { get; set; }
    }
}
