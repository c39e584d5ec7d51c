/*
 * Turns an initializer into the IciConfigurator it builds, in one direction only; converting back
 * throws NotSupportedException.
 */
namespace Ion.Sdk.Framework.Mapper
{
    using Ion.Sdk.Idi;
    using Ion.Sdk.Ici.Data;
    using Ion.Sdk.Ici.Data.Channels;
    using Ion.Sdk.Ici.Data.Configurator;
    using System;

    internal class AutoSequenceConfiguratorToIciConverter : ValueConverter
    {
        public override bool SupportsTwoWayConversion => false;

        public override object Convert(object value, Type targetType, params object[] context)
        {
            // A null value, or one that is not such an initializer, makes the cast null, so
            // Convert returns null instead of throwing.
            IObjectInitializer<IciConfigurator> con = value as IObjectInitializer<IciConfigurator>;
            return con?.ToObject();
        }

        public override object ConvertBack(object value)
        {
            throw new NotSupportedException();
        }
    }
}
