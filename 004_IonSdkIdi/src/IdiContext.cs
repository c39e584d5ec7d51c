/*
 * Fills a mapping context with type-pair converters when it is constructed, each call to Add
 * pairing a source type, a target type and the converter for that direction. The auto sequence
 * header, footer, tree view and configurator types each get one converter from the Ici data type
 * and a separate one back to it. String conversions cover Value, User and Instrument, while one
 * shared instance handles several value types to string and another several inspection value types
 * to GeneralStatus.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Framework.Mapper;
using System;

namespace Ion.Sdk.Idi
{
    internal sealed class IdiContext : Context
    {
        /// <summary>
        /// All registrations happen here, so a new instance is ready to use as soon as construction
        /// returns.
        /// </summary>
        public IdiContext()
        {
            // String <-> Value
            this.Add<string, Value>(new StringToValueConverter());
            // USER
            this.Add<string, User>(new StringToUserConverter());
            // String <-> Instrument
            this.Add<string, Instrument>(new StringToInstrumentConverter());
            // Idi - Auto Sequence
            this.Add<Ici.Data.AutoSequences.IciAutoSequenceHeader, AutoSequenceHeader>(new IciToAutoSequenceHeaderConverter());
            // Idi - Auto Sequence
            this.Add<Ici.Data.AutoSequences.IciAutoSequenceFooter, AutoSequenceFooter>(new IciToAutoSequenceFooterConverter());
            // Idi - Auto Sequence - TreeView
            this.Add<Ici.Data.AutoSequences.IciAutoSequenceTreeView, AutoSequenceTreeView>
                (new IciToAutoSequenceTreeViewConverter());
            // Idi - Configurator
            this.Add<Ici.Data.Configurator.IciConfigurator, Configurator>(new IciToAutoSequenceConfiguratorConverter());
            // Idi - Auto Sequence
            this.Add<AutoSequenceHeader, Ici.Data.AutoSequences.IciAutoSequenceHeader>(new AutoSequenceHeaderToIciConverter());
            // Idi - Auto Sequence
            this.Add<AutoSequenceFooter, Ici.Data.AutoSequences.IciAutoSequenceFooter>(new AutoSequenceFooterToIciConverter());
            // Idi - Auto Sequence - TreeView
            this.Add<AutoSequenceTreeView, Ici.Data.AutoSequences.IciAutoSequenceTreeView>(new AutoSequenceTreeViewToIciConverter());
            // Idi - Configurator
            this.Add<Configurator, Ici.Data.Configurator.IciConfigurator>(new AutoSequenceConfiguratorToIciConverter());
            // One instance is registered under five source types, so all five pairs share the same
            // converter object and any state it keeps.
            ValueToStringConverter v2SConverter = new ValueToStringConverter();
            this.Add<Value, string>(v2SConverter);
            this.Add<CustomValue, string>(v2SConverter);
            this.Add<PredefinedValueOverride, string>(v2SConverter);
            this.Add<PredefinedValue, string>(v2SConverter);
            this.Add<CustomPredefinedValue, string>(v2SConverter);
            // As with the string converter, this single instance serves all three source types
            // mapped to GeneralStatus.
            InspectionValueToGeneralStatusConverter converter = new InspectionValueToGeneralStatusConverter();
            this.Add<Value, GeneralStatus>(converter);
            this.Add<UnknownInspectionValue, GeneralStatus>(converter);
            this.Add<PredefinedInspectionValue, GeneralStatus>(converter);
        }
    }
}
