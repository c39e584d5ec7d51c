namespace Ion.Sdk.Ici.Communication.Padfx
{
  using System.Linq;
  using System.Threading.Tasks;
  using System.Xml.Linq;
  using Ion.Sdk.Ici.Data.AutoSequences;
  using Ion.Sdk.Ici.Data.Configurator;
  using Ion.Sdk.Ici.Data.Measurements;

  internal static partial class PadfxTranslator
  {
    /// <summary>
    /// Creates an automatic test command from the xml.
    /// </summary>
    /// <param name="xElement">Xml element of the auto sequence.</param>
    /// <returns>Auto test</returns>
    public static IciAutoSequenceCommand ExtractAutotestCommand(XElement xElement)
    {
      var typeName = default( string );

      XmlHelpers.ReadTextValue( (value) => typeName = value, xElement.Attribute( "typename" ) );

      if( typeName == nameof( IciAutoSequenceCommand.MeasurementCheck ) )
      {
        return ExtractMeasurementAutotestCommand( xElement );
      }

      return ExtractStandardAutotestCommand( xElement );
    }

    /// <summary>
    /// Creates an automatic test command from the xml asynchronously.
    /// </summary>
    /// <param name="xElement">Xml element of the auto sequence.</param>
    /// <returns>Auto test</returns>
    public static async Task<IciAutoSequenceCommand> ExtractAutotestCommandAsync( XElement xElement )
    {
      var typeName = default( string );

      await XmlHelpers.TryGetAttributeStringAsync( (value) => typeName = value, xElement.Attribute( "typename" ) );

      if( typeName == nameof( IciAutoSequenceCommand.MeasurementCheck ) )
      {
        return ExtractMeasurementAutotestCommand( xElement );
      }

      return ExtractStandardAutotestCommand( xElement );
    }

    /// <summary>
    /// Creates an automatic sequence header from the xml.
    /// </summary>
    /// <param name="xElement">Xml element of the header.</param>
    /// <returns>Header</returns>
    public static IciAutoSequenceHeader ExtractAutotestHeader( XElement xElement )
    {
      var configurator = xElement.Element( "configurator" );
      var header = new IciAutoSequenceHeader();

      XmlHelpers.ReadTextValue( (value) => header.Name = value, xElement.Element( "name" ) );
      XmlHelpers.ReadTextValue( (value) => header.Image = value, xElement.Element( "image" ) );
      XmlHelpers.ReadTextValue( (value) => header.Description = value, xElement.Element( "description" ) );

      if( configurator != null )
      {
        header.Configurator = ExtractConfigurator( configurator );
      }

      XmlHelpers.GetChildElements( xElement, "commands", "command", (elements) => header.Commands.AddRange( elements.Select( ExtractAutotestCommand ) ) );
      return header;
    }

    /// <summary>
    /// Creates an automatic sequence header from the xml asynchronously.
    /// </summary>
    /// <param name="xElement">Xml element of the header.</param>
    /// <returns>Header</returns>
    public static async Task<IciAutoSequenceHeader> ExtractAutotestHeaderAsync( XElement xElement )
    {
      var configurator = xElement.Element( "configurator" );
      var header = new IciAutoSequenceHeader();

      await XmlHelpers.TryGetValueStringAsync( (value) => header.Name = value, xElement.Element( "name" ) );
      await XmlHelpers.TryGetValueStringAsync( (value) => header.Image = value, xElement.Element( "image" ) );
      await XmlHelpers.TryGetValueStringAsync( (value) => header.Description = value, xElement.Element( "description" ) );

      if( configurator != null )
      {
        header.Configurator = ExtractConfigurator( configurator );
      }

      await XmlHelpers.TryGetElementsAsync( xElement, "commands", "command", (elements) => header.Commands.AddRange( elements.Select( ExtractAutotestCommand ) ) );
      return header;
    }

    /// <summary>
    /// Creates an <see cref="IciConfigurator"/> from the xml.
    /// </summary>
    /// <param name="xElement">Xml element of the configurator.</param>
    /// <returns>Configurator</returns>
    public static IciConfigurator ExtractConfigurator( XElement xElement )
    {
      var configurator = new IciConfigurator();

      XmlHelpers.GetChildElements( xElement, "Parameters", "Parameter", (elements) => configurator.Parameters.AddRange( elements.Select( ExtractParameter ) ) );
      XmlHelpers.GetChildElements( xElement, "Connections", "Connection", (elements) => configurator.Connections.AddRange( elements.Select( ExtractConnection ) ) );

      return configurator;
    }

    /// <summary>
    /// Creates an <see cref="IciConnection"/> from the xml.
    /// </summary>
    /// <param name="xelement">Xml element of the connection.</param>
    /// <returns>Connection</returns>
    public static IciConnection ExtractConnection( XElement xelement )
    {
      var connection = new IciConnection();

      XmlHelpers.GetChildElements( xelement, "Parameters", "Parameter", (elements) => connection.Parameters.AddRange( elements.Select( ExtractParameter ) ) );
      XmlHelpers.GetChildElements( xelement, "Functions", "Function", (elements) => connection.Functions.AddRange( elements.Select( ExtractFunction ) ) );

      return connection;
    }

    /// <summary>
    /// Creates an <see cref="IciFunction"/> from the xml.
    /// </summary>
    /// <param name="xelement">Xml element of the function.</param>
    /// <returns>Function</returns>
    public static IciFunction ExtractFunction( XElement xelement )
    {
      var function = new IciFunction();

      XmlHelpers.GetChildElements( xelement, "Parameters", "Parameter", (elements) => function.Parameters.AddRange( elements.Select( ExtractParameter ) ) );

      return function;
    }

    /// <summary>
    /// Creates an automatic sequence footer from the xml.
    /// </summary>
    /// <param name="xElement">Xml element of the footer.</param>
    /// <returns>Footer</returns>
    public static IciAutoSequenceFooter ExtractAutotestFooter( XElement xElement )
    {
      var footer = new IciAutoSequenceFooter();

      XmlHelpers.GetChildElements( xElement, "commands", "command", (elements) => footer.Commands.AddRange( elements.Select( ExtractAutotestCommand ) ) );
      XmlHelpers.ReadTextValue( (value) => footer.Name = value, xElement.Element( "name" ) );

      return footer;
    }

    /// <summary>
    /// Creates an automatic sequence footer from the xml asynchronously.
    /// </summary>
    /// <param name="xElement">Xml element of the footer.</param>
    /// <returns>Footer</returns>
    public static async Task<IciAutoSequenceFooter> ExtractAutotestFooterAsync( XElement xElement )
    {
      var footer = new IciAutoSequenceFooter();

      await XmlHelpers.TryGetElementsAsync( xElement, "commands", "command", (elements) => footer.Commands.AddRange( elements.Select( ExtractAutotestCommand ) ) );
      await XmlHelpers.TryGetValueStringAsync( (value) => footer.Name = value, xElement.Element( "name" ) );

      return footer;
    }

    /// <summary>
    /// Creates an automatic sequence property from the xml.
    /// </summary>
    /// <param name="xElement">Xml element of the property.</param>
    /// <returns>Property, or null when it has no type name</returns>
    public static IciAutoSequenceProperty ExtractAutotestProperty( XElement xElement )
    {
      var property = new IciAutoSequenceProperty();

      XmlHelpers.ReadTextValue( (value) => property.TypeName = value, xElement.Attribute( "typename" ) );
      XmlHelpers.ReadTextValue( (value) => property.Value = value, xElement );

      if( string.IsNullOrEmpty( property.TypeName ) )
      {
        return null;
      }

      return property;
    }
  }
}
