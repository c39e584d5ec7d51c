/*
 * Value-type pair of an instrument variant Id and an IsDefaultValue flag. Because it is a struct,
 * each copy changes independently.
 */
namespace Ion.Sdk.Ddr.Models.InstrumentModels
{
    using System.Diagnostics;

    [DebuggerDisplay("InstrumentSupportInfo: InstrumentVariantId = {InstrumentVariantId}; IsDefaultValue = {IsDefaultValue}")]
    public struct InstrumentSupportInfo
    {
        public int InstrumentVariantId { get; set; }

        public bool IsDefaultValue { get; set; }
    }
}
