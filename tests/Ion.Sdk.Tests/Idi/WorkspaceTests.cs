/*
 * Exercises the Idi workspace model: building a tree of catalogue structure objects, setting
 * parameter values, attaching tests, converting the workspace to an IciProject and back, and the
 * checks that refuse bad additions. Every object is made from a catalogue id and a region, so the
 * results depend on what the catalogue defines for those ids.
 */
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Idi;
using Xunit;

namespace Ion.Sdk.Tests.Idi;

// A project built as a caller builds it, over the catalogue of 001_IonSdkDdr/DdrResources
// (region Europe 1 with Germany 11 and Austria 12; structure objects 1 building and 11 board under it).
public class WorkspaceTests
{
    /// <summary>
    /// Both regions share the first id and differ only in the second, so the region-mismatch checks
    /// below need nothing else changed.
    /// </summary>
    internal static readonly Region Germany = new Region(1, 11);
    internal static readonly Region Austria = new Region(1, 12);

    [Fact]
    public async Task BuildsAStructureWithParametersAndATest()
    {
        // The async factory and async child add are used here and the synchronous ones in the next
        // test, so both paths are covered.
        var workspace = await Workspace.CreateAsync("Plant 1", Germany);
        var building = EmptyStructureObject.Create(1, Germany);
        workspace.StructureObjects.Add(building);
        var board = await EmptyStructureObject.CreateAsync(11, Germany);
        await building.AddChildAsync(board);

        var earthing = board.Parameters.Get("Earthing system");
        earthing.Set("TT");
        board.Tests.Add(new SingleTest(EmptyMeasurement.Create(1, Germany)));

        Assert.Same(building, board.Parent);
        // Flatten is expected to list a parent before its child.
        Assert.Equal(new[] { building, board }, workspace.StructureObjects.Flatten());
        Assert.Equal("TT", earthing.Value.GetText());
        // Name comes first even though only the earthing parameter was set, so the board carries
        // its catalogue parameters from creation.
        Assert.Equal(new[] { "Name", "Earthing system" }, board.Parameters.Select(a => a.Info.Name));
        Assert.Equal(1, Assert.Single(board.AllMeasurements).BaseId);
        // Parameter id 1 resolves to Name for this object as well.
        Assert.Equal("Name", StructureObjectParameter.Create(1, Germany, board).Info.Name);
    }

    [Fact]
    public async Task GoesToIciAndBackWithItsStructureParametersTestsAndValues()
    {
        var workspace = Workspace.Create("Plant 1", Germany);
        var building = EmptyStructureObject.Create(1, Germany);
        building.Name = "Hall";
        workspace.StructureObjects.Add(building);
        var board = EmptyStructureObject.Create(11, Germany);
        building.Children.Add(board);
        board.Parameters.Get("Earthing system").Set("TT");
        var measurement = EmptyMeasurement.Create(2, Germany);
        measurement.Limits.Single().Set("250 V");
        board.Tests.Add(new SingleTest(measurement));

        // The cast picks which IObjectInitializer target the workspace converts to.
        var project = await ((IObjectInitializer<IciProject>)workspace).ToObjectAsync();
        // From fills a blank workspace from the project, and the assertions compare it field by
        // field with the originals.
        var copy = new Workspace().From(project);

        var copiedBoard = copy.StructureObjects.Single().Children.Single();
        var copiedMeasurement = ((SingleTest)copiedBoard.Tests.Single()).Measurement;
        Assert.Equal(("Plant 1", Germany, "Hall"), (copy.Name, copy.Region, copy.StructureObjects.Single().Name));
        Assert.Equal("TT", copiedBoard.Parameters.Get("Earthing system").Value.GetText());
        // The measurement keeps its own Guid through the trip rather than getting a new one.
        Assert.Equal((2, measurement.Guid), (copiedMeasurement.BaseId, copiedMeasurement.Guid));
        Assert.Equal("250 V", copiedMeasurement.Limits.Single().Value.GetText());
        // 230 V was never set here, so it is the value the measurement's single parameter is
        // expected to get on creation.
        Assert.Equal("230 V", copiedMeasurement.Parameters.Single().Value.GetText());
    }

    [Fact]
    public void KeepsTheCatalogueRulesOfTheStructure()
    {
        var building = EmptyStructureObject.Create(1, Germany);
        var board = EmptyStructureObject.Create(11, Germany);

        // A building can't be the child of a board, so parent rules follow the catalogue and not
        // just the tree shape.
        Assert.Throws<UnsupportedStructureObjectParentException>(() => board.Children.Add(EmptyStructureObject.Create(1, Germany)));
        Assert.Throws<RegionMismatchException>(() => building.Children.Add(EmptyStructureObject.Create(11, Austria)));
        Assert.Throws<RegionMismatchException>(() => building.Tests.Add(new SingleTest(EmptyMeasurement.Create(2, Austria))));
        // IT isn't an allowed value, and this parameter refuses custom values.
        Assert.Throws<CustomValueNotAllowedException>(() => board.Parameters.Get("Earthing system").Set("IT"));
        // 99 is an id the catalogue doesn't hold, so creation throws.
        Assert.Throws<InvalidOperationException>(() => EmptyStructureObject.Create(99, Germany));
        // The refused additions must leave no partial state behind.
        Assert.Empty(building.Children);
        Assert.Empty(building.Tests);
    }
}
