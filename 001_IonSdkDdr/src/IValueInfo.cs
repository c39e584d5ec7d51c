/*
 * Value definition that joins an identity and a value list with its data type, unit and unit
 * prefix.
 */
namespace Ion.Sdk.Ddr
{
    public interface IValueInfo : IIdentifiableObject , IParameterValueInfoList
    {
        IParameterValueTypeInfo ValueDataType { get; }
        IUnitInfo Unit { get; }
        IUnitPrefixInfo UnitPrefix { get; }
    }
}
