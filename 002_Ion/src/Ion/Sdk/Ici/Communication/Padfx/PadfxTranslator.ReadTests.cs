/*
 * Builds inspection, test and parameter model objects from PADFX XML elements. Each Extract method
 * creates a new object, then looks up attributes and child elements by names produced with nameof
 * on model or FormatTags members, handing each value to a setter lambda through XmlHelpers.
 * Renaming one of those members therefore changes the XML name being looked for. ExtractTest picks
 * an extractor from the element name, and each Async variant only runs the matching synchronous
 * method on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Ddr;
using PadfxContainer = global::XmlHelpers.FormatTags;
using StructureObjectParameterWithGeneralValue = global::XmlHelpers.FormatTags;
using StructureObjectParameterWithGenericValueValuesWrappedValue = global::XmlHelpers.FormatTags;


namespace Ion.Sdk.Ici.Communication.Padfx
{
    internal static partial class PadfxTranslator
    {
        #region Inspections

        #region Predefined
        /// <summary>
        /// Reads a predefined inspection and its nested inspections; the returned root always has
        /// Parent null.
        /// </summary>
        public static IciPredefinedInspection ExtractPredefinedInspection(XElement xElement)
        {
            var inspection = new IciPredefinedInspection{Parent = null};

            XmlHelpers.ReadTextValue(value => inspection.Guid = value,
                xElement.Attribute(nameof(IciTest.Guid)));
            XmlHelpers.ReadIntValue(value => inspection.InspectionId = value,
                xElement.Element(nameof(PadfxContainer.InspectionId)));
            XmlHelpers.ReadTextValue(value => inspection.Comment = value,
                xElement.Element(nameof(IciInspection<IciPredefinedInspection>.Comment)));
            XmlHelpers.ReadTextValue(value => inspection.UserGuid = value,
                xElement.Element(nameof(IciTest.UserGuid)));
            XmlHelpers.ReadTextValue(value => inspection.InstrumentGuid = value,
                xElement.Element(nameof(IciTest.InstrumentGuid)));
            XmlHelpers.ReadTextValue(value => inspection.BaseGuid = value,
                xElement.Element(nameof(IciTest.BaseGuid)));
            XmlHelpers.ReadDateValue(value => inspection.TestDateTime = value,
                xElement.Element(nameof(IciInspection<IciPredefinedInspection>.TestDateTime)));
            // Status is read as text holding an integer, so "2" becomes (GeneralStatus)2; text
            // that is not a number makes Convert.ToInt32 throw.
            XmlHelpers.ReadTextValue(value => inspection.Status = (GeneralStatus) Convert.ToInt32(value),
                xElement.Element(nameof(IciTest.Status)));
            // Each AbstractInspection element inside the Children wrapper is converted by
            // ExtractPredefinedInspectionChild and appended in document order.
            XmlHelpers.GetChildElements(
                xElement,
                nameof(IciPredefinedInspection.Children),
                nameof(PadfxContainer.AbstractInspection), 
                elements => inspection.Children.AddRange(elements.Select(ExtractPredefinedInspectionChild)));
            // Links run only after every direct child has been added, and only direct children get
            // their Parent set to this inspection here.
            inspection.Children.ForEach(item => item.Parent = inspection);
                
            return inspection;
        }
        /// <summary>
        /// Parsing stays synchronous inside Task.Run; awaiting only moves the work off the caller's
        /// thread.
        /// </summary>
        public static async Task<IciPredefinedInspection> ExtractPredefinedInspectionAsync(XElement xElement) =>
            await Task.Run(() => ExtractPredefinedInspection(xElement));
        #endregion

        #region Custom
        /// <summary>
        /// Children arrive as a flat list, and this method rebuilds the tree from each child's
        /// parent reference.
        /// </summary>
        public static IciCustomInspection ExtractCustomInspection(XElement xElement)
        {
            var inspection = new IciCustomInspection{Parent = null};  

            XmlHelpers.ReadTextValue(value => inspection.Guid = value,
                xElement.Attribute(nameof(IciTest.Guid)));
            XmlHelpers.ReadIntValue(value => inspection.Scope = value,
                xElement.Element(nameof(IciCustomInspection.Scope)));
            XmlHelpers.ReadTextValue(value => inspection.Comment = value,
                xElement.Element(nameof(IciInspection<IciCustomInspection>.Comment)));
            XmlHelpers.ReadTextValue(value => inspection.UserGuid = value,
                xElement.Element(nameof(IciTest.UserGuid)));
            XmlHelpers.ReadTextValue(value => inspection.InstrumentGuid = value,
                xElement.Element(nameof(IciTest.InstrumentGuid)));
            XmlHelpers.ReadTextValue(value => inspection.BaseGuid = value,
                xElement.Element(nameof(IciTest.BaseGuid))); // Useless normally but custom can inherit custom
            XmlHelpers.ReadDateValue(value => inspection.TestDateTime = value,
                xElement.Element(nameof(IciInspection<IciCustomInspection>.TestDateTime)));
            XmlHelpers.ReadTextValue(value => inspection.Status = (GeneralStatus) Convert.ToInt32(value),
                xElement.Element(nameof(IciTest.Status)));
            XmlHelpers.ReadTextValue(value => inspection.Name = value,
                xElement.Element(nameof(IciCustomInspection.Name)));

            // Item1 is the parsed child; Item2 is the Guid of its parent among the same siblings,
            // or empty when the child hangs directly under this inspection.
            var children = new List<(IciCustomInspection, string)>();
            XmlHelpers.GetChildElements(
                xElement,
                nameof(IciInspection<IciCustomInspection>.Children), 
                nameof(PadfxContainer.AbstractInspection),
                elements => children.AddRange(elements.Select(ExtractCustomInspectionChild)));
            
            //More efficient to build children later (instead of bottom->top)
            foreach (var child in children)
            {
                if (string.IsNullOrEmpty(child.Item2) || child.Item2 == "") 
                { 
                    // A child with no parent Guid is attached straight to the root inspection.
                    inspection.Children.Add(child.Item1);
                    child.Item1.Parent = inspection;
                }
                else
                {
                    // FirstOrDefault on a tuple list yields a default tuple when nothing matches,
                    // so Item1 is null; with duplicate Guids the first entry wins. For example, a
                    // child whose Item2 is "B" while no entry has Guid "B" ends up under the root.
                    var parent = children.FirstOrDefault(item => item.Item1.Guid == child.Item2).Item1;
                    child.Item1.Parent = parent ?? inspection;
                    // Adding through the child's own Parent covers both the matched parent and the
                    // root fallback. List order does not matter, because every child object exists
                    // before any link is made.
                    child.Item1.Parent.Children.Add(child.Item1);
                }
            }
                 
            return inspection;
        }
        #endregion

        #endregion

        #region Tests
        /// <summary>
        /// The string names convert to XNames with no namespace, so a namespaced element matches
        /// none of them. Any other name, AutoSequence included, returns null.
        /// </summary>
        public static IciTest ExtractTestExcludingAutoSequence(XElement xElement)
        {
            if (xElement.Name == nameof(PadfxContainer.SingleTest)) return ExtractSingleTest(xElement);
            
            if (xElement.Name == nameof(PadfxContainer.PredefinedInspection)) return ExtractPredefinedInspection(xElement);
            if (xElement.Name == nameof(PadfxContainer.CustomInspection)) return ExtractCustomInspection(xElement);   
            
            return null;
        }
        public static async Task<IciTest> ExtractTestExcludingAutoSequenceAsync(XElement xElement) =>
            await Task.Run(() => ExtractTestExcludingAutoSequence(xElement));
        
        public static IciTest ExtractTest(XElement xElement)
        {
            // AutoSequence is the only name checked here; every other name goes to the extractor
            // that excludes it.
            if (xElement.Name == nameof(PadfxContainer.AutoSequence)) return ExtractAutoSequence(xElement);
            return ExtractTestExcludingAutoSequence(xElement);
        }
        public static async Task<IciTest> ExtractTestAsync(XElement xElement) =>
            await Task.Run(() => ExtractTest(xElement));
        #endregion Tests

        #region Parameters
        public static IciBaseParameterWithGeneralValue ExtractStructureObjectParameterWithGeneralValue(XElement xElement)
        {
            var parameter = new IciBaseParameterWithGeneralValue();
            XmlHelpers.ReadTextValue(value => parameter.Value = value,
                xElement.Element(nameof(StructureObjectParameterWithGeneralValue.Value)));

            return parameter;
        }
        /// <summary>
        /// Id comes from an attribute, and the value is the element's text content.
        /// </summary>
        public static IciBaseParameterWithGenericValue.GenericValue ExtractStructureObjectParameterGenericValue(XElement xElement)
        {
            var gv = new IciBaseParameterWithGenericValue.GenericValue();
            XmlHelpers.ReadIntValue(value => gv.Id = value,
                xElement.Attribute(nameof(StructureObjectParameterWithGenericValueValuesWrappedValue.Id)));
            
            // XElement.Value joins the text of all descendant text nodes and gives an empty string
            // for an element with no text.
            gv.Value = xElement.Value;
            
            return gv;
        }
        
        #endregion

    }
}
