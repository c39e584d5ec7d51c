/*
 * Wraps an IciConfigurator in a Configurator initializer filled from it, and converts back by
 * asking the initializer to build the object.
 */
namespace Ion.Sdk.Framework.Mapper
{
    using Ion.Sdk.Idi;
    using Ion.Sdk.Ici.Data;
    using Ion.Sdk.Ici.Data.Channels;
    using Ion.Sdk.Ici.Data.Configurator;
    using System;

    internal class IciToAutoSequenceConfiguratorConverter : ValueConverter
    {
        public override object Convert(object value, Type targetType, params object[] context)
        {
            // A new Configurator is returned every time, left unfilled when value is null or is
            // not an IciConfigurator.
            IObjectInitializer<IciConfigurator> con = new Configurator();
            if (value is IciConfigurator v)
            {
                con.From(v, context);
            }
            return con;
        }

        public override object ConvertBack(object value)
        {
            IObjectInitializer<IciConfigurator> con = value as IObjectInitializer<IciConfigurator>;
            return con?.ToObject();
        }
    }
}
