/*
 * Validates XDocuments against a single XSD read from an embedded resource of this assembly under
 * a given namespace. The schema set is loaded on first use and cached. The handler turns the first
 * reported problem into an exception, which IsValid catches, logs and reports as false.
 */
using Ion.Sdk.Logging;
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Ion.Sdk.Ici.Schemas
{
    internal class XmlSchemaValidator
    {
        private readonly string xmlNamespace;

        private readonly string schemaResource;

        private XmlSchemaSet schemaSet = null;

        /// <summary>
        /// Loaded on first access and reused afterwards.
        /// </summary>
        public XmlSchemaSet SchemaSet => schemaSet ?? (schemaSet = ReadSchemas(schemaResource, xmlNamespace));

        internal XmlSchemaValidator(string schemaResource, string xmlNamespace)
        {
            this.schemaResource = schemaResource;
            this.xmlNamespace = xmlNamespace;
        }

        /// <summary>
        /// Because SchemaSet is first read inside the try, a failure to load the schema also yields
        /// false.
        /// </summary>
        public bool IsValid(XDocument document)
        {
            try
            {
                ValidationEventHandler handler = new ValidationEventHandler(ValidationEventHandler);

                document.Validate(SchemaSet, handler);
            }
            catch(Exception ex)
            {
                logger.ForContextMember<XmlSchemaValidator>(nameof(IsValid)).Error(ex, "Xml validation failed");
                return false;
            }
            return true;
        }

        private readonly Serilog.ILogger logger = new Logger().ForContext<XmlSchemaValidator>();

        private static XmlSchemaSet ReadSchemas(string resource, string xmlNamespace)
        {
            // The resource is looked up in the assembly that defines this class, by its exact
            // manifest name.
            Assembly assembly = Assembly.GetAssembly(typeof(XmlSchemaValidator));
            var schemaSet = new XmlSchemaSet();

            using(Stream xsdStream = assembly.GetManifestResourceStream(resource))
            {
                schemaSet.Add(xmlNamespace, new XmlTextReader(xsdStream));
            }

            return schemaSet;
        }

        /// <summary>
        /// Throwing aborts Validate at the first reported problem instead of collecting all of
        /// them.
        /// </summary>
        private static void ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            throw new XmlSchemaValidationException(e.Message);
        }
    }
}
