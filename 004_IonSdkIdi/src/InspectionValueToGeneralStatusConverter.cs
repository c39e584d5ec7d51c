namespace Ion.Sdk.Idi
{
    using System;
    using Ion.Sdk.Ddr;
    using Ion.Sdk.Framework.Mapper;

    /// <summary>
    /// Converts the answer of an inspection to the status it gives, and a status back to an answer.
    /// </summary>
    internal sealed class InspectionValueToGeneralStatusConverter: ValueConverter
    {
        /// <inheritdoc/>
        public override object Convert(object value, Type type, params object[] parameters)
        {
            switch (value)
            {
                case PredefinedInspectionValue predefined:
                    return predefined.Status;
                case UnknownInspectionValue unknown:
                    return unknown.Status;
                default:
                    return GeneralStatus.NotSpecified;
            }
        }

        /// <inheritdoc/>
        public override object ConvertBack(object value)
        {
            return value is GeneralStatus status ? new UnknownInspectionValue(status) : null;
        }
    }
}
