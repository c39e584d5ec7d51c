/*
 * Checks that a structure object with an id the catalogue lacks is read into the workspace as an
 * invalid UnknownStructureObject and is written back to Ici with its id, name and guid.
 */
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.StructureObjects;
using Ion.Sdk.Idi;
using Xunit;
using static Ion.Sdk.Tests.IdiConversion.AutoSequenceTests;

namespace Ion.Sdk.Tests.IdiConversion;

public class WorkspaceConversionTests
{
    [Fact]
    public async Task KeepsAStructureObjectTheCatalogueDoesNotHold()
    {
        var project = ((IObjectInitializer<IciProject>)Workspace.Create("Plant 1", Germany)).ToObject();
        // The object is added on the Ici side, since Idi creation refuses id 99.
        project.StructureObjects.Add(new IciStructureObject { StructureObjectId = 99, Name = "Future object", Guid = "so-99" });

        var workspace = await new Workspace().FromAsync(project);
        var again = await ((IObjectInitializer<IciProject>)workspace).ToObjectAsync();

        var unknown = Assert.IsType<UnknownStructureObject>(workspace.StructureObjects.Single());
        Assert.Equal((99, "Future object", false), (unknown.BaseId, unknown.Name, unknown.IsValid));
        Assert.Equal((99, "Future object", "so-99"), (again.StructureObjects.Single().StructureObjectId, again.StructureObjects.Single().Name, again.StructureObjects.Single().Guid));
    }
}
