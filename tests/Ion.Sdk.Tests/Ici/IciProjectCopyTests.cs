/*
 * Checks that copying a project gives a deep copy. A project is built with at least one item in
 * each collection the test touches: structure objects with a child, parameters, a PV module,
 * resources, a single test, inspections and an auto sequence with nested commands. The copy is
 * then walked by reflection beside the original. At each step the walk asserts that values are
 * equal and that objects are not shared. Parent links are left out of the walk and checked
 * directly instead.
 */
using System.Collections;
using System.Reflection;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Configurator;
using Ion.Sdk.Ici.Data.Log;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.StructureObjects;
using Ion.Sdk.Ici.Data.Tests;
using Xunit;

namespace Ion.Sdk.Tests.Ici
{
    public class IciProjectCopyTests
    {
        [Fact]
        public void CopyOfAProjectHoldsEqualValuesInObjectsOfItsOwn()
        {
            var project = CreateProject();

            // Copy is the only call under test; everything after it compares the copy against the
            // untouched original.
            var copy = project.Copy();

            AssertDeepCopy(project, copy, "project");
            // The copied buffer resource still gives back its bytes, so the copy carries the
            // resource content as well as its name and directory.
            Assert.Equal(new byte[] { 1, 2, 3 }, copy.Resources[0].Read());
            // The child's Parent must point to the copy's own root, not to the original root; the
            // reflective walk skips Parent, so this line is what checks it.
            Assert.Same(copy.StructureObjects[0], copy.StructureObjects[0].Children[0].Parent);
        }

        /// <summary>
        /// Fills in many properties and at least one item in each collection the test covers, so
        /// that the walk in AssertDeepCopy reaches each of those nested types instead of comparing
        /// empty lists.
        /// </summary>
        private static IciProject CreateProject()
        {
            var project = new IciProject { Name = "p", Creator = "c", LastSavedDate = "d" };
            project.InRegion.RegionId = 3;
            project.InRegion.ChildRegionId = 4;
            project.Metadata.Add(new KeyValuePair<string, string>("k", "v"));
            project.Log.Add(new IciLogMessage { Type = "Info", Text = "t" });
            var instrument = new IciInstrument { SerialNumber = "sn", CalibrationDate = new DateTime(2024, 3, 5), DocVersion = "1" };
            instrument.Licences.Add(new InstrumentLicences { Id = 1, Value = "l" });
            project.Instruments.Add(instrument);
            project.Users.Add(new IciUser { Guid = "u1", Name = "User" });
            project.Resources.Add(new IciProjectResource.Buffer("a.txt", "dir", new byte[] { 1, 2, 3 }));

            var root = new IciStructureObject(1, "g1") { Name = "root", Comment = "c" };
            root.VintageData.LevelPossitionIndex = 2;
            var child = new IciStructureObject(2, "g2") { Parent = root };
            root.Children.Add(child);
            var parameter = new IciBaseParameterWithGeneralValue(5, "x");
            parameter.BoolDefines.IsValueWithUnit = true;
            root.Parameters.Add(parameter);
            // A PV module goes into a structure object's parameter list, so the copy must keep it
            // in that mixed list with its region and generic values.
            var module = new IciPvModule(32, new IciRegion { RegionId = 7 }, "pv");
            module.Values.Add(new IciBaseParameterWithGenericValue.GenericValue { Id = 1, Value = "v" });
            root.Parameters.Add(module);
            root.Resources.Add(new IciProjectResource.Buffer("b.png", "", new byte[] { 4 }));

            var measurement = new IciMeasurement { MeasurementId = 7, Guid = "m", UserGuid = "u1", Status = GeneralStatus.Pass, Comment = "mc" };
            measurement.InstrumentGuids.Add("i1");
            measurement.Results.Add(new IciMeasurementResult(1, "r", GeneralStatus.Fail));
            measurement.Limits.Add(new IciMeasurementLimit(2, "l"));
            measurement.Parameters.Add(new IciBaseParameterWithGeneralValue(3, "p"));
            var stream = new IciMeasurementGraphStream { StreamId = 1 };
            stream.Axes.Add(new IciMeasurementGraphStreamAxis { AxisId = 1, Min = "0", Max = "9" });
            var point = new IciMeasurementGraphStreamPoint { Name = "pt" };
            point.Components.Add("1");
            stream.Points.Add(point);
            var graph = new IciMeasurementGraph { GraphId = 4 };
            graph.Streams.Add(stream);
            measurement.Graphs.Add(graph);
            // The configurator is replaced by a new instance that has its own parameter.
            measurement.Configurator = new IciConfigurator();
            measurement.Configurator.Parameters.Add(new IciParameter(8, "cp"));
            root.Tests.Add(new IciSingleTest(measurement));

            root.Tests.Add(new IciCustomInspection { Guid = "ci", Name = "n", Scope = 2, DataType = 3, Status = GeneralStatus.Fail, TestDateTime = new DateTime(2024, 1, 2), Comment = "cc" });
            root.Tests.Add(new IciPredefinedInspection { Guid = "pi", InspectionId = 9, UserGuid = "u1", Status = GeneralStatus.Pass });

            var sequence = new IciAutoSequence { Guid = "as", Comment = "ac", UserGuid = "u1", Status = GeneralStatus.Pass };
            sequence.Header.Name = "h";
            sequence.Footer.Name = "f";
            var step = new IciAutoSequenceStep { Index = 1, Count = 2 };
            step.Properties.Add(new IciAutoSequenceProperty { TypeName = "t", Value = "v" });
            var command = new IciStandardAutoSequenceCommand { Index = 1, Id = 3, Type = "std" };
            command.Parameters.Add(new IciAutoSequenceCommandParameter { Id = 1, Value = "x", OnTheFly = true });
            step.Commands.Add(command);
            var measurementCommand = new IciMeasurementAutoSequenceCommand { Index = 2 };
            // A measurement nested in an auto sequence command is copied on the same terms as one
            // attached directly to the structure object.
            measurementCommand.Tests.Add(new IciSingleTest(new IciMeasurement { MeasurementId = 11 }));
            step.Commands.Add(measurementCommand);
            sequence.Steps.Add(step);
            sequence.Properties.Add(new IciAutoSequenceProperty { TypeName = "s", Value = "w" });
            root.Tests.Add(sequence);

            project.StructureObjects.Add(root);
            return project;
        }

        /// <summary>
        /// Every readable property holds an equal value, and every object reached holds its own instance
        /// (strings and values aside); Parent links are checked by the test itself.
        /// </summary>
        private static void AssertDeepCopy(object expected, object actual, string path)
        {
            // Leaves are compared with Equals: null must meet null, strings are compared by
            // content, and value types such as DateTime and enums are compared as boxed values.
            // Sharing is not checked for leaves.
            if (expected == null || expected is string || expected.GetType().IsValueType)
            {
                Assert.True(Equals(expected, actual), $"{path}: expected {expected}, got {actual}");
                return;
            }

            Assert.NotNull(actual);
            Assert.Equal(expected.GetType(), actual.GetType());
            // Every reference object must be a separate instance; the path in the message names
            // the shared spot, for example "project.StructureObjects[0].Tests[1]".
            Assert.False(ReferenceEquals(expected, actual), $"{path} is shared");

            if (expected is IEnumerable items)
            {
                var expectedItems = items.Cast<object>().ToList();
                var actualItems = ((IEnumerable)actual).Cast<object>().ToList();
                Assert.True(expectedItems.Count == actualItems.Count, $"{path}: {actualItems.Count} items instead of {expectedItems.Count}");
                for (var i = 0; i < expectedItems.Count; i++)
                    AssertDeepCopy(expectedItems[i], actualItems[i], $"{path}[{i}]");
                return;
            }

            // Non-public instance properties are walked too, so internal state that is exposed
            // through a property must be copied as well.
            foreach (var property in expected.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Parent points back up the tree, so walking it would loop from root to child and
                // back without end. Indexers are skipped because GetValue without index arguments
                // cannot read them.
                if (property.Name == "Parent" || property.GetIndexParameters().Length > 0)
                    continue;

                // The path grows with each property name, so a failure reports the exact chain,
                // for example "project.InRegion.RegionId".
                AssertDeepCopy(property.GetValue(expected), property.GetValue(actual), $"{path}.{property.Name}");
            }
        }
    }
}
