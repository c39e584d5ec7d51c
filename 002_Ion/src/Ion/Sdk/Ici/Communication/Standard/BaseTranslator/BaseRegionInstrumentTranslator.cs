/*
 * Reads an XML document embedded in this assembly, whose resource name is this class's namespace
 * plus InstrumentRegionTranslated.xml, and turns each InstrumetRegionMap element into a
 * BaseInstrumentRegionData with name, code, master region id and child region mask. It returns
 * null when the resource cannot be found or opened; otherwise it returns a list, which is empty if
 * no map elements exist.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects;
using System.Reflection;

#endregion

namespace Ion.Sdk.Ici.Communication.Standard.BaseTranslator
{
    internal class BaseRegionInstrumentTranslator
    {
        public List<BaseInstrumentRegionData> LoadRegionTranslator()
        {
            string fileStr = $"{typeof(BaseRegionInstrumentTranslator).Namespace}.InstrumentRegionTranslated.xml";

            var executingAssembly = Assembly.GetExecutingAssembly();
            // The search matches by suffix, but the stream below is opened by the exact name, so a
            // resource that only ends with this name passes here and then yields a null stream.
            if (!executingAssembly.GetManifestResourceNames().Any(x => x.EndsWith(fileStr)))
            {
                return null;
            }

            var tmpList = new List<BaseInstrumentRegionData>();

            using (var fs = executingAssembly.GetManifestResourceStream(fileStr))
            {
                if (fs == null)
                {
                    return null;
                }

                var xmlDoc = XElement.Load(fs);

                foreach (var instrumetRegion in xmlDoc.Elements("InstrumetRegionMap"))
                {
                    // A missing child element makes .Value throw, and a non-numeric MasterRegion
                    // or ChildRegionMask makes Convert.ToInt32 throw; nothing in this method
                    // catches either.
                    tmpList.Add(new BaseInstrumentRegionData
                    {
                        Name = instrumetRegion.Element("Name").Value,
                        Code = instrumetRegion.Element("Code").Value,
                        RegionId = Convert.ToInt32(instrumetRegion.Element("MasterRegion").Value),
                        ChildMasValue = Convert.ToInt32(instrumetRegion.Element("ChildRegionMask").Value)
                    });
                }
                fs.Close();
            }
            return tmpList;
        }
    }
}
