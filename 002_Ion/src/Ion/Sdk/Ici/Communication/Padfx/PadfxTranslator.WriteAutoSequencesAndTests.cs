using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.Tests;
using Xml = global::XmlHelpers.FormatTags;

namespace Ion.Sdk.Ici.Communication.Padfx
{
    internal static partial class PadfxTranslator
    {
        public static XElement GenerateAutotestStep(IciAutoSequenceStep step)
        {
            #region Remarks
            /*
             * Compress a single step in PadFx XElement format.
             */
            #endregion
            XName xmlStep = Xml.Tag.Step;
            return new XElement(xmlStep,
                                // Step Code
                                new XElement(Xml.Tag.Index, step.Index),
                                // Step Count
                                new XElement(Xml.Tag.StepCount, step.Count),
                                // Properties
                                step.Properties.Count > 0 ? new XElement(Xml.Tag.Properties, step.Properties.Select(GenerateAutotestProperty)) : null,
                                // Commands
                                new XElement(Xml.Tag.Commands, step.Commands.Select(GenerateAutotestCommand)));
        }
        public static async Task<XElement> GenerateAutotestStepAsync(IciAutoSequenceStep step)
        {
            #region Remarks
            /*
             * Compress a single step in PadFx XElement format.
             */
            #endregion
            return await Task.Factory.StartNew<XElement>(() =>
            {
                XName xmlStep = Xml.Tag.Step;
                return new XElement(xmlStep,
                                    // Step Code
                                    new XElement(Xml.Tag.Index, step.Index),
                                    // Step Count
                                    new XElement(Xml.Tag.StepCount, step.Count),
                                    // Properties
                                    step.Properties.Count > 0 ? new XElement(Xml.Tag.Properties, step.Properties.Select(GenerateAutotestProperty)) : null,
                                    // Commands
                                    new XElement(Xml.Tag.Commands, step.Commands.Select(GenerateAutotestCommand)));
            });
        }

        public static XElement GenerateAutoSequence(IciAutoSequence autosequence)
        {
            #region Remarks
            /*
             * Compress a single AutoSequence in PadFx XElement format. Autotests and Autodiagnosis are zipped in the
             * same way so this function can be shared. The only differences between a regular AutoTest and an Auto-
             * Diagnosis is the root tag (<autosequence> rather than <autotest> and the fact that Autosequences hold
             * references to instruments rather than generic hardware.
             */
            #endregion
            XName xmlautosequence = Xml.Tag.AutoSequence;
            return new XElement(xmlautosequence,
                                // Guid
                                new XAttribute(Xml.Attribute.Guid, autosequence.Guid ?? ""),
                                // Configurator version
                                new XElement(Xml.Tag.Version, 2),
                                // Base Guid
                                autosequence.BaseGuid != null ? new XElement(Xml.Tag.BaseGuid, autosequence.BaseGuid) : null,
                                // Instrument Guid
                                autosequence.InstrumentGuid != null ? new XElement(Xml.Tag.InstrumentGuid, autosequence.InstrumentGuid) : null,
                                // Header
                                GenerateAutotestHeader(autosequence.Header),
                                // Properties
                                new XElement(Xml.Tag.Properties, autosequence.Properties.Select(GenerateAutotestProperty)),
                                // Steps
                                new XElement(Xml.Tag.Steps, autosequence.Steps.Select(GenerateAutotestStep)),
                                // Footer
                                GenerateAutotestFooter(autosequence.Footer),
                                // Status
                                new XElement(Xml.Tag.Result, ((Int32)autosequence.Status).ToString()),
                                // Comment
                                !String.IsNullOrEmpty(autosequence.Comment) ? new XElement(Xml.Tag.AutoTestComment, autosequence.Comment) : null);
        }
        public static async Task<XElement> GenerateAutoSequenceAsync(IciAutoSequence autosequence)
        {
            #region Remarks
            /*
             * Compress a single AutoSequence in PadFx XElement format. Autotests and Autodiagnosis are zipped in the
             * same way so this function can be shared. The only differences between a regular AutoTest and an Auto-
             * Diagnosis is the root tag (<autosequence> rather than <autotest> and the fact that Autosequences hold
             * references to instruments rather than generic hardware.
             */
            #endregion
            return await Task.Factory.StartNew<XElement>(() =>
            {
                XName xmlautosequence = Xml.Tag.AutoSequence;
                return new XElement(xmlautosequence,
                                    // Guid
                                    new XAttribute(Xml.Attribute.Guid, autosequence.Guid ?? ""),
                                    // Configurator version
                                    new XElement(Xml.Tag.Version, 2),
                                    // Base Guid
                                    autosequence.BaseGuid != null ? new XElement(Xml.Tag.BaseGuid, autosequence.BaseGuid) : null,
                                    // Instrument Guid
                                    autosequence.InstrumentGuid != null ? new XElement(Xml.Tag.InstrumentGuid, autosequence.InstrumentGuid) : null,
                                    // Header
                                    GenerateAutotestHeader(autosequence.Header),
                                    // Properties
                                    new XElement(Xml.Tag.Properties, autosequence.Properties.Select(GenerateAutotestProperty)),
                                    // Steps
                                    new XElement(Xml.Tag.Steps, autosequence.Steps.Select(GenerateAutotestStep)),
                                    // Footer
                                    GenerateAutotestFooter(autosequence.Footer),
                                    // Status
                                    new XElement(Xml.Tag.Result, ((Int32)autosequence.Status).ToString()),
                                    // Comment
                                    !String.IsNullOrEmpty(autosequence.Comment) ? new XElement(Xml.Tag.AutoTestComment, autosequence.Comment) : null);
            });
        }

        public static XElement GenerateTest(IciTest test, Boolean skipConfigurator = false)
        {
            #region Remarks
            /*
             * Regular tests may currently be either AutoTests, SingleTests, Predefined Inspections or
             * CustomInspections.
             */
            #endregion
            #region Try AutoTest
            if (test is IciAutoSequence autosequence) return GenerateAutoSequence(autosequence);
            #endregion
            #region Try SingleTest
            if (test is IciSingleTest singletest) return GenerateSingleTest(singletest, skipConfigurator);
            #endregion
            #region Try Predefined Inspection
            if (test is IciPredefinedInspection predefinedinspection) return GeneratePredefinedInspection(predefinedinspection);
            #endregion
            #region Try CustomInspection
            if (test is IciCustomInspection custominspection) return GenerateCustomInspection(custominspection);
            #endregion

            return null;
        }
        public static async Task<XElement> GenerateTestAsync(IciTest test, Boolean skipConfigurator = false)
        {
            #region Remarks
            /*
             * Regular tests may currently be either AutoTests, SingleTests, Predefined Inspections or
             * CustomInspections.
             */
            #endregion
            return await Task.Factory.StartNew<XElement>(() =>
            {
                #region Try AutoTest
                if (test is IciAutoSequence autosequence) return GenerateAutoSequence(autosequence);
                #endregion
                #region Try SingleTest
                if (test is IciSingleTest singletest) return GenerateSingleTest(singletest, skipConfigurator);
                #endregion
                #region Try Predefined Inspection
                if (test is IciPredefinedInspection predefinedinspection) return GeneratePredefinedInspection(predefinedinspection);
                #endregion
                #region Try CustomInspection
                if (test is IciCustomInspection custominspection) return GenerateCustomInspection(custominspection);
                #endregion

                return null;
            });
        }

        #region *** Attachment Operations ***
        public static XElement GenerateAttachment(IciProjectResource resource)
        {
            #region Remarks
            /*
             * Generate an XElement containing a resource file reference.
             */
            #endregion
            String filename = resource.Name.Replace('\\', '/');
            if (!String.IsNullOrEmpty(resource.RelativePath)) filename = (resource.RelativePath.Replace('\\', '/') + '/' + filename).TrimStart(new Char[] { '/' });
            return new XElement(Xml.Tag.Attachment, filename);
        }
        #endregion

        #region *** Utility Operations ***
        public static XElement GenerateStructureObjectParameterWithGeneralValue(IciBaseParameterWithGeneralValue structureParameter)
        {
            #region Remarks
            /*
             * Compress a single parameter in PadFx XElement format.
             */
            #endregion
            return new XElement(Xml.Tag.Value1,
                new XAttribute(Xml.Attribute.Id, structureParameter.ParameterId),
                new XElement(Xml.Tag.Value, structureParameter.Value));
        }
        public static XElement GenerateStructureObjectParameterGenericValue(IciBaseParameterWithGenericValue.GenericValue gv)
        {
            #region Remarks
            /*
             * Compress a generic (and complex) value of a parameter in PadFx XElement format.
             */
            #endregion
            return String.IsNullOrEmpty(gv.Value) ? null : new XElement(Xml.Tag.Value, new XAttribute(Xml.Attribute.ValueId, gv.Id), gv.Value);
        }
        public static XElement GenerateStructureObjectParameterWithGenericValue(IciBaseParameterWithGenericValue structureParameter)
        {
            #region Remarks
            /*
             * Compress a single parameter in PadFx XElement format.
             */
            #endregion
            return new XElement(Xml.Tag.Value3,
                                new XAttribute(Xml.Attribute.Id, structureParameter.ParameterId),
                                new XElement(Xml.Tag.Value2,
                                             new XAttribute(Xml.Attribute.Type, Enum.GetName(typeof(IciBaseParameterWithGenericValue.GenericValueType), structureParameter.Type)),
                                             structureParameter.Values.Select(GenerateStructureObjectParameterGenericValue).Where(value => value != null)));
        }
        public static XElement GenerateStructureObjectParameter(IciBaseParameter structureParameter)
        {
            #region Remarks
            /*
             * Compress a single parameter in PadFx XElement format.
             */
            #endregion
            if (!structureParameter.HasValue) return null;
            #region Try IciBaseParameterWithGeneralValue
            if (structureParameter is IciBaseParameterWithGeneralValue parameterWithGeneralValue) return GenerateStructureObjectParameterWithGeneralValue(parameterWithGeneralValue);
            #endregion
            #region Try IciBaseParameterWithGenericValue
            if (structureParameter is IciBaseParameterWithGenericValue parameterWithGenericValue) return GenerateStructureObjectParameterWithGenericValue(parameterWithGenericValue);
            #endregion

            return null;
        }
        #endregion
    }
}
