/*
 * Validates XML documents against a schema read from an embedded resource of this assembly. The
 * schema set is loaded on first access to Schema and then cached; every validation event becomes
 * an exception, which Validate catches, logs and reports as false.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using Serilog;
using Ion.Sdk.Logging;


internal class XmlSchemaValidator
{
    private readonly ILogger logger = new Logger().ForContext<XmlSchemaValidator>();
    private readonly string schemaResourcePath;
    private readonly string schemaUri;
    private XmlSchemaSet schemaSet = null;

    internal XmlSchemaValidator(string resourcePath, string uri)
    {
        this.schemaResourcePath = resourcePath;
        this.schemaUri = uri;
    }

    public XmlSchemaSet Schema
    {
        get
        {
            return this.schemaSet ??= Load(schemaResourcePath, schemaUri);
        }
    }

    public bool Validate(XDocument document)
    {
        try
        {
            document.Validate(this.Schema, XSValidationHandler);
        }
        catch (Exception ex)
        {
            logger.ForContextMember<XmlSchemaValidator>(nameof(Validate)).Error(ex, "An error occurred during XML schema validation.");
            return false;
        }

        return true;
    }

    private static XmlSchemaSet Load(string resourcePath, string uri)
    {
        Assembly assembly = Assembly.GetAssembly(typeof(XmlSchemaValidator));

        var result = new XmlSchemaSet();

        using (Stream stream = assembly.GetManifestResourceStream(resourcePath))
        {
            // Setting XmlResolver to null keeps the reader from resolving external references, and
            // the stream is disposed once Add has read it.
            result.Add(uri, new XmlTextReader(stream) { XmlResolver = null });
        }

        return result;
    }

    private static void XSValidationHandler(object sender, ValidationEventArgs e)
    {
        // Throwing stops validation at the first reported warning or error.
        throw new XmlSchemaValidationException(e.Message);
    }
}
