/*
 * Turns an ICI project's tree of structure objects into text by building one Document2 per
 * structure object and appending each serialized document to a shared StringBuilder. Both public
 * entry points check the project, then hand its top-level objects to a recursive walk that writes
 * each object before its children, depth first. Inside each object, general-value parameters
 * become Lines, plain single tests become Sections, and measurement results become Blocks. Each
 * Block's limit lines and its placement come from lookups against
 * DataDisplayInfosAsync.GetAllMeasurementInfos(). The flag passed in decides whether GUIDs are
 * written or replaced throughout the walk.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.StructureObjects;

internal static class ProjectReportExporter
{
    /// <summary>
    /// Asynchronously gets the contents of the specified ICI project
    /// </summary>
    /// <param name="project">The ICI project</param>
    /// <param name="cachedDataParametersIncludedOriginal">Include the GUIDs of the structure objects and tests</param>
    /// <returns>The string builder holding the contents of the ICI project</returns>
    /// <exception cref="ArgumentNullException">Throws if the project is null</exception>
    /// <example>
    /// <code>
    /// var result = await ProjectReportExporter.ExportProjectAsync(project);
    /// </code>
    /// </example>
    public static async Task<StringBuilder> ExportProjectAsync(IciProject project, bool cachedDataParametersIncludedOriginal = false)
    {
        if (project is null)
        { throw new ArgumentNullException(nameof(project)); }

        var stringBuilder = new StringBuilder();

        // A null parent marks the top level, so top-level documents are written without a Header.
        await XmlCreationAsync(project.StructureObjects, null, stringBuilder, cachedDataParametersIncludedOriginal);

        return stringBuilder;
    }

    /// <summary>
    /// Asynchronously gets the contents of the specified ICI project
    /// </summary>
    /// <param name="project">The ICI project</param>
    /// <param name="cachedDataParametersIncludedOriginal">Include the GUIDs of the structure objects and tests</param>
    /// <returns>The string builder holding the contents of the ICI project</returns>
    /// <exception cref="ArgumentNullException">Throws if the project is null</exception>
    /// <example>
    /// <code>
    /// var result = await ProjectReportExporter.ExportProjectDetailedAsync(project);
    /// </code>
    /// </example>
    public static async Task<StringBuilder> ExportProjectDetailedAsync(IciProject project, bool cachedDataParametersIncludedOriginal = false)
    {
        if (project is null)
        { throw new ArgumentNullException(nameof(project)); }

        var stringBuilder = new StringBuilder();

        // The walk differs from ExportProjectAsync only in its entry method; children below the
        // top level are written by XmlCreationAsync.
        await XmlFlatCreationAsync(project.StructureObjects, null, stringBuilder, cachedDataParametersIncludedOriginal);

        return stringBuilder;
    }

    /// <summary>
    /// Writes each object in the list, then recurses into its children with the object as their
    /// parent, so the output is a pre-order concatenation of serialized documents with no separator
    /// between them.
    /// </summary>
    private static async Task XmlCreationAsync(List<IciStructureObject> objects, IciStructureObject parent, StringBuilder stringBuilder, bool cachedDataParametersIncludedOriginal)
    {
        foreach (var structureObject in objects)
        {
            // When the flag is false the GUID slot is an empty string rather than being left out.
            var xmlStructure = new Document2(structureObject.StructureObjectId, cachedDataParametersIncludedOriginal ? structureObject.Guid : string.Empty);
            // The parent header never has an empty second value: for a parent with id 5 and GUID
            // "g", the flag true gives (5, "g") and false gives (5, "5").
            if (parent is not null)
            { xmlStructure.Header = new Document2(parent.StructureObjectId, cachedDataParametersIncludedOriginal ? parent.Guid : parent.StructureObjectId.ToString()); }

            foreach (var parameter in structureObject.Parameters.OrderBy(x => x.ParameterId))
            {
                // The as-cast yields null for parameters that are not
                // IciBaseParameterWithGeneralValue, so those are skipped along with parameters
                // whose Value is null.
                if ((parameter as IciBaseParameterWithGeneralValue)?.Value is not null)
                {
                    var generalParameter = new Line(parameter.ParameterId);
                    generalParameter.Words.Add((parameter as IciBaseParameterWithGeneralValue).Value);
                    xmlStructure.Lines.Add(generalParameter);
                }
            }

            var singleTests = new List<IciSingleTest>();
            foreach (var test in structureObject.Tests)
            {
                // This is an exact runtime type comparison, so instances of types derived from
                // IciSingleTest are not exported.
                if (test.GetType() == typeof(IciSingleTest))
                {
                    singleTests.Add((IciSingleTest)test);
                }
            }

            // Enumerable.OrderBy is stable, so tests with equal MeasurementId keep their order
            // from the Tests list.
            foreach (var singleTest in singleTests.OrderBy(x => x.Measurement.MeasurementId))
            {
                // Depth carries the numeric value of the test's Status enum.
                var xmlTest = new Section(singleTest.Measurement.MeasurementId, cachedDataParametersIncludedOriginal ? singleTest.Guid : string.Empty) { Depth = (int)singleTest.Status };
                foreach (var measurementResult in singleTest.Measurement.Results.OrderBy(x => x.ResultId))
                {
                    var parameter = new Block { Source = new Line(measurementResult.ResultId) };

                    parameter.Source.Words.Add(measurementResult.Value);
                    // Limit lines are attached to the Block before it is placed, so it carries
                    // them whichever list it lands in.
                    await TestMeasurementLimitAsync(measurementResult, singleTest, parameter);

                    var hasLimit = await TestResultLimitAsync(measurementResult, singleTest);

                    // A result whose id is listed among the measurement's sub-result infos goes to
                    // Title; every other result goes to Index.
                    if (hasLimit)
                    {
                        xmlTest.Title.Add(parameter);
                    }
                    else
                    {
                        xmlTest.Index.Add(parameter);
                    }
                }

                // Unlike the structure-object loop, the Line is built before the value check and
                // is simply dropped when the parameter has no general value.
                foreach (var parameter in singleTest.Measurement.Parameters.OrderBy(x => x.ParameterId))
                {
                    var generalParameter = new Line(parameter.ParameterId);

                    if ((parameter as IciBaseParameterWithGeneralValue)?.Value is not null)
                    {
                        generalParameter.Words.Add((parameter as IciBaseParameterWithGeneralValue).Value);

                        xmlTest.Lines.Add(generalParameter);
                    }
                }

                xmlStructure.Sections.Add(xmlTest);
            }

            // Serializing before recursing places each parent's text ahead of all of its
            // descendants' text.
            stringBuilder.Append(xmlStructure.Serialize());

            // An object with no children ends recursion for that branch.
            if (structureObject.Children.Any())
            {
                await XmlCreationAsync(structureObject.Children, structureObject, stringBuilder, cachedDataParametersIncludedOriginal);
            }
        }
    }

    /// <summary>
    /// Same steps as XmlCreationAsync, including the GUID and header rules, for the objects in this
    /// list.
    /// </summary>
    private static async Task XmlFlatCreationAsync(List<IciStructureObject> objects, IciStructureObject parent, StringBuilder stringBuilder, bool cachedDataParametersIncludedOriginal)
    {
        foreach (var structureObject in objects)
        {
            var xmlStructure = new Document2(structureObject.StructureObjectId, cachedDataParametersIncludedOriginal ? structureObject.Guid : string.Empty);
            if (parent is not null)
            { xmlStructure.Header = new Document2(parent.StructureObjectId, cachedDataParametersIncludedOriginal ? parent.Guid : parent.StructureObjectId.ToString()); }

            foreach (var parameter in structureObject.Parameters.OrderBy(x => x.ParameterId))
            {
                if ((parameter as IciBaseParameterWithGeneralValue)?.Value is not null)
                {
                    var generalParameter = new Line(parameter.ParameterId);
                    generalParameter.Words.Add((parameter as IciBaseParameterWithGeneralValue).Value);
                    xmlStructure.Lines.Add(generalParameter);
                }
            }

            var singleTests = new List<IciSingleTest>();
            foreach (var test in structureObject.Tests)
            {
                if (test.GetType() == typeof(IciSingleTest))
                {
                    singleTests.Add((IciSingleTest)test);
                }
            }

            foreach (var singleTest in singleTests.OrderBy(x => x.Measurement.MeasurementId))
            {
                var xmlTest = new Section(singleTest.Measurement.MeasurementId, cachedDataParametersIncludedOriginal ? singleTest.Guid : string.Empty) { Depth = (int)singleTest.Status };
                foreach (var measurementResult in singleTest.Measurement.Results.OrderBy(x => x.ResultId))
                {
                    var parameter = new Block { Source = new Line(measurementResult.ResultId) };

                    parameter.Source.Words.Add(measurementResult.Value);
                    await TestMeasurementLimitAsync(measurementResult, singleTest, parameter);

                    var hasLimit = await TestResultLimitAsync(measurementResult, singleTest);

                    if (hasLimit)
                    {
                        xmlTest.Title.Add(parameter);
                    }
                    else
                    {
                        xmlTest.Index.Add(parameter);
                    }
                }

                foreach (var parameter in singleTest.Measurement.Parameters.OrderBy(x => x.ParameterId))
                {
                    var generalParameter = new Line(parameter.ParameterId);

                    if ((parameter as IciBaseParameterWithGeneralValue)?.Value is not null)
                    {
                        generalParameter.Words.Add((parameter as IciBaseParameterWithGeneralValue).Value);

                        xmlTest.Lines.Add(generalParameter);
                    }
                }

                xmlStructure.Sections.Add(xmlTest);
            }

            stringBuilder.Append(xmlStructure.Serialize());

            if (structureObject.Children.Any())
            {
                // Children are written through XmlCreationAsync, not through this method.
                await XmlCreationAsync(structureObject.Children, structureObject, stringBuilder, cachedDataParametersIncludedOriginal);
            }
        }
    }

    /// <summary>
    /// For every limit on the test's measurement, looks for a display-info entry pairing this
    /// result id with that limit id and, when one exists, adds a Line holding the limit's value to
    /// the given Block.
    /// </summary>
    private static async Task TestMeasurementLimitAsync(IciMeasurementResult measurementResult, IciSingleTest singleTest, Block xmlMeasurementResultParameterInstance)
    {
        foreach (var limit in singleTest.Measurement.Limits)
        {
            // The measurement infos are awaited again for each limit rather than cached once per
            // call.
            foreach (var measurementInfo in await DataDisplayInfosAsync.GetAllMeasurementInfos())
            {
                // Only infos whose Id equals the test's MeasurementId are searched; the loop over
                // infos has no break, so each matching info is searched.
                if (measurementInfo.Id == singleTest.Measurement.MeasurementId)
                {
                    var hasFound = false;
                    foreach (var limitInfo in measurementInfo.ResultLimitWithComparerInfoList)
                    {
                        // Both the result info and the limit info are awaited on each comparison;
                        // a pair matches only when both ids agree.
                        if ((await limitInfo.GetResultInfoAsync()).Id == measurementResult.ResultId && (await limitInfo.GetLimitInfoAsync()).Id == limit.LimitId)
                        {
                            hasFound = true;
                            var xmlMeasurementLimitParameterInstance = new Line(limit.LimitId) { Words = { limit.Value } };

                            xmlMeasurementResultParameterInstance.Lines.Add(xmlMeasurementLimitParameterInstance);
                            // The first matching pair ends the search, so one info list adds at
                            // most one line per limit.
                            break;
                        }
                    }

                    // The sub-result list is searched only when the main list had no match, so a
                    // limit is never added twice from the same info.
                    if (!hasFound)
                    {
                        foreach (var limitInfo in measurementInfo.SubResultLimitWithComparerInfoList)
                        {
                            if ((await limitInfo.GetResultInfoAsync()).Id == measurementResult.ResultId && (await limitInfo.GetLimitInfoAsync()).Id == limit.LimitId)
                            {
                                var xmlMeasurementLimitParameterInstance = new Line(limit.LimitId) { Words = { limit.Value } };

                                xmlMeasurementResultParameterInstance.Lines.Add(xmlMeasurementLimitParameterInstance);
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when the result id appears in the sub-result info list of the first
    /// measurement info whose Id matches the test's measurement; in every other case it returns
    /// false.
    /// </summary>
    private static async Task<bool> TestResultLimitAsync(IciMeasurementResult measurementResult, IciSingleTest singleTest)
    {
        foreach (var measurementInfo in await DataDisplayInfosAsync.GetAllMeasurementInfos())
        {
            if (measurementInfo.Id == singleTest.Measurement.MeasurementId)
            {
                foreach (var resultInfo in await measurementInfo.GetSubResultInfoListAsync())
                {
                    if (resultInfo.Id == measurementResult.ResultId)
                    {
                        return true;
                    }
                }

                // The scan stops at the first info with a matching id even when none of its
                // sub-results matched, so later infos with the same id are never checked.
                break;
            }
        }

        return false;
    }
}
