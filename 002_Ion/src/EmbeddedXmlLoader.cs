using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

/// <summary>
/// A Resource reader used to read resources in this project.
/// </summary>
class EmbeddedXmlLoader
{
    /// <summary>
    /// Reads the embedded xml resource.
    /// </summary>
    /// <param name="nameOfXmlFile">The name of XML file.</param>
    internal static XElement LoadEmbeddedXml(string nameOfXmlFile)
    {
        string[] names = Assembly.GetExecutingAssembly().GetManifestResourceNames();

        string resourceName = names.SingleOrDefault(s => s.EndsWith(nameOfXmlFile));
        if (string.IsNullOrEmpty(resourceName))
        {
            return null;
        }
        using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
        {
            if (stream == null)
            {
                return null;
            }
            XElement data = XElement.Load(stream);
            stream.Close();
            return data;
        }
    }

}
