/*
 * Converts an XML element named Object into a StructureObject for a region, with synchronous and
 * asynchronous forms that follow the same steps: check the name, extract with PadfxTranslator,
 * then build from the first item of the result.
 */
namespace Ion.Sdk.Ici
{
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using Idi;

    public static class XElementExtensions
    {
        public static StructureObject AsStructureObject(this XElement element, Region region)
        {
            // An element with any other name yields null rather than an exception.
            if (element.Name != "Object")
                return null;

            var structureObject = Communication.Padfx.PadfxTranslator.ExtractStructureObject(element);

            return StructureObject.From(
                structureObject.Item1,
                region);
        }

        public static async Task<StructureObject> AsStructureObjectAsync(
            this XElement element,
            Region region)
        {
            if (element.Name != "Object")
                return null;

            var structureObject = await Communication.Padfx.PadfxTranslator.ExtractStructureObjectAsync(element);

            return await StructureObject.FromAsync(
                structureObject.Item1,
                region);
        }
    }
}
