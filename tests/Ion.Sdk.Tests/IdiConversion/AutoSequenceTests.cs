/*
 * Tests auto sequences: building them with header, step and footer commands, parameters and
 * properties, converting them and their groups to the Ici types and back, and searching a group's
 * tree of folders, sequences and shortcuts. BuildSequence gives each test a fresh sequence, so
 * tests can change it freely. Round trips go through IObjectInitializer<T>.ToObject or
 * ToObjectAsync to an Ici object and back through From or FromAsync on a new instance. The checks
 * then compare Guids, names and values against the objects built beforehand to show that nothing
 * was lost.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Shared;
using Ion.Sdk.Idi;
using Xunit;

namespace Ion.Sdk.Tests.IdiConversion;

// Auto sequences over the catalogue of 001_IonSdkDdr/DdrResources (region Europe 1 / Germany 11;
// structure objects 1 building and 11 board; measurement 2 "Voltage" with parameter 30).
public class AutoSequenceTests
{
    /// <summary>
    /// Shared by every test and by BuildSequence, so all created catalogue objects belong to the
    /// one region.
    /// </summary>
    internal static readonly Region Germany = new Region(1, 11);

    // A pause in the header, a step of two rounds with a voltage measurement, a loop end in the footer, a shortcut.
    internal static AutoSequence BuildSequence(string shortcut = "F1")
    {
        // The shortcut argument lets two sequences placed in one group differ, as the group tests
        // need.
        var sequence = new AutoSequence(Germany);
        sequence.Header.Name = "Board check";
        // Get(0) gives the command that comes back after conversion as PauseAutoSequenceCommand;
        // its duration of 5 reads back as the text "5 s".
        var pause = StandardAutoSequenceCommand.Get(0);
        pause.GetParameters().Add(new DurationAutoSequenceCommandParameter { Duration = 5 });
        pause.GetParameters().Add(new ScreenTextAutoSequenceCommandParameter { Value = "Open the board" });
        sequence.Header.GetCommands().Add(pause);

        var step = new AutoSequenceStep { Count = 2 };
        var measure = new MeasurementAutoSequenceCommand();
        // The measurement carries "400 V" instead of its default, so a round trip that fell back
        // to the default would show.
        var voltage = EmptyMeasurement.Create(2, Germany);
        voltage.Parameters.Single().SetValue("400 V");
        measure.GetTests().Add(new SingleTest(voltage));
        step.GetCommands().Add(measure);
        sequence.GetSteps().Add(step);

        // Get(9) comes back after conversion as LoopEndAutoSequenceCommand.
        sequence.Footer.GetCommands().Add(StandardAutoSequenceCommand.Get(9));
        sequence.GetProperties().Add(new ShortcutAutoSequenceProperty { Shortcut = shortcut });
        sequence.GetProperties().Add(new LockAutoSequenceProperty { ShouldLock = true });
        return sequence;
    }

    [Fact]
    public async Task AWorkspaceWithAnAutoSequenceGoesToIciAndBackUnchanged()
    {
        var workspace = Workspace.Create("Plant 1", Germany);
        var building = EmptyStructureObject.Create(1, Germany);
        workspace.StructureObjects.Add(building);
        var board = EmptyStructureObject.Create(11, Germany);
        building.Children.Add(board);
        board.Parameters.Get("Earthing system").Set("TT");
        var sequence = BuildSequence();
        // The inspection is set to its last predefined value, which reads back as "Fail".
        var inspection = new PredefinedInspection(DataDisplayInfos.MeasurementInspectionInfoList.Single(), Germany);
        inspection.Value = inspection.PredefinedValues.Last();
        ((MeasurementAutoSequenceCommand)sequence.Steps.Single().Commands.Single()).GetTests().Add(inspection);
        board.Tests.Add(sequence);
        workspace.Log.Add(new LogMessage { Type = LogMessageType.PAGES_ERROR, Text = "Page 2" });

        // The workspace goes to an IciProject and is read into a fresh Workspace, so every check
        // below compares the copy with the objects built here.
        var project = await ((IObjectInitializer<IciProject>)workspace).ToObjectAsync();
        var copy = new Workspace().From(project);

        var copiedBoard = copy.StructureObjects.Single().Children.Single();
        var copied = Assert.IsType<AutoSequence>(copiedBoard.Tests.Single());
        Assert.True(copy.Log.Single().IsPagesError());
        Assert.Equal("TT", copiedBoard.Parameters.Get("Earthing system").Value.GetText());
        Assert.Equal((sequence.Guid, "Board check"), (copied.Guid, copied.Header.Name));
        var pause = Assert.IsType<PauseAutoSequenceCommand>(copied.Header.Commands.Single());
        Assert.Equal(new[] { "5 s", "Open the board" }, pause.Parameters.Cast<AutoSequenceCommandParameter>().Select(a => a.Text));
        var step = copied.Steps.Single();
        Assert.Equal(2, step.Count);
        var copiedInspection = ((MeasurementAutoSequenceCommand)step.Commands.Single()).Tests.OfType<PredefinedInspection>().Single();
        Assert.Equal((inspection.Guid, "Fail"), (copiedInspection.Guid, copiedInspection.Value.GetText()));
        var measurement = Assert.Single(copied.AllMeasurements);
        // The measurement keeps its base id, its Guid and the parameter value set in
        // BuildSequence.
        Assert.Equal((2, sequence.AllMeasurements.Single().Guid, "400 V"),
            (measurement.BaseId, measurement.Guid, measurement.Parameters.Single().Value.GetText()));
        Assert.IsType<LoopEndAutoSequenceCommand>(copied.Footer.Commands.Single());
        Assert.Equal("F1", copied.Properties.OfType<ShortcutAutoSequenceProperty>().Single().Shortcut);
        Assert.True(copied.Properties.OfType<LockAutoSequenceProperty>().Single().ShouldLock);
        // InstructedPersonAutoSequenceProperty was never added, yet the copy has it; the
        // conversion supplies it.
        Assert.Contains(copied.Properties, a => a is InstructedPersonAutoSequenceProperty);
    }

    [Fact]
    public void ReplacingACommandInItsListLeavesEachCommandWhereItStands()
    {
        var sequence = BuildSequence();
        var commands = sequence.Header.GetCommands();
        var pause = commands[0];

        // Setting the slot to the command already in it, and then to null, leaves pause at index
        // 0.
        commands[0] = pause;
        commands[0] = null;
        Assert.Equal(0, pause.Index);

        var other = StandardAutoSequenceCommand.Get(9);
        commands[0] = other;
        // Only a different command displaces pause: the displaced one reports Index -1 and the new
        // one takes index 0.
        Assert.Equal((-1, 0), (pause.Index, other.Index));
    }

    [Fact]
    public void ListsTheInspectionsOfTheHeaderTheStepsAndTheFooter()
    {
        var sequence = BuildSequence();
        var inHeader = new PredefinedInspection(DataDisplayInfos.MeasurementInspectionInfoList.Single(), Germany);
        var inStep = new PredefinedInspection(DataDisplayInfos.MeasurementInspectionInfoList.Single(), Germany);
        var headerCommand = new MeasurementAutoSequenceCommand();
        headerCommand.GetTests().Add(inHeader);
        sequence.Header.GetCommands().Add(headerCommand);
        ((MeasurementAutoSequenceCommand)sequence.Steps.Single().Commands.Single()).GetTests().Add(inStep);

        // Header inspections come before step inspections; the pause in the header has no tests
        // and adds nothing.
        Assert.Equal(new IInspection[] { inHeader, inStep }, ((IAutoSequence)sequence).GetAllInspections());
    }

    [Fact]
    public void CombinedFlowAndPrintFlagsReadBackFromTheirText()
    {
        // Each parameter holds two flags combined with |, so its text must carry both.
        var flow = new FlowSettingsAutoSequenceCommandParameter { Flow = FlowSettingsAutoSequenceCommandParameter.FlowType.End_Status | FlowSettingsAutoSequenceCommandParameter.FlowType.Alarm };
        var print = new PrintTypeAutoSequenceCommandParameter { Type = PrintTypeAutoSequenceCommandParameter.PrintType.AutoSave | PrintTypeAutoSequenceCommandParameter.PrintType.AutoPrint };

        // The casts only succeed because From picks the parameter type from Id: 17 gives flow
        // settings and 21 print type here.
        var flowCopy = (FlowSettingsAutoSequenceCommandParameter)AutoSequenceCommandParameter.From(new IciAutoSequenceCommandParameter { Id = 17, Value = flow.Text });
        var printCopy = (PrintTypeAutoSequenceCommandParameter)AutoSequenceCommandParameter.From(new IciAutoSequenceCommandParameter { Id = 21, Value = print.Text });

        Assert.Equal((flow.Flow, print.Type), (flowCopy.Flow, printCopy.Type));
    }

    [Fact]
    public async Task AGroupGoesToIciAndBackWithItsTree()
    {
        var group = new AutoSequenceGroup();
        group.Name = "Boards";
        // SetRegions(1, 11) reads back as MasterRegionId 1 and ChildRegionId 11.
        group.SetRegions(1, 11);
        var folder = new FolderAutoSequenceTreeViewNode { Name = "Hall" };
        var first = BuildSequence("F1");
        var second = BuildSequence("F2");
        second.Header.Name = "Quick check";
        folder.Children.Add(new ValueAutoSequenceTreeViewNode(first));
        group.TreeView.Children.Add(folder);
        group.TreeView.Children.Add(new ValueAutoSequenceTreeViewNode(second));
        // A shortcut to first sits at the root beside the folder that holds first itself.
        group.TreeView.Children.Add(new ShortcutAutoSequenceTreeViewNode(SdkGuid.Create(), first) { Name = "Board check" });

        var ici = ((IObjectInitializer<IciAutoSequenceGroup>)group).ToObject();
        var copy = await new AutoSequenceGroup().FromAsync(ici);

        var tree = copy.TreeView;
        // Node ids survive the conversion, so the copied folder is found by the original's Id.
        var copiedFolder = Assert.IsType<FolderAutoSequenceTreeViewNode>(tree.FindNode(folder.Id));
        var value = Assert.IsType<ValueAutoSequenceTreeViewNode>(Assert.Single(copiedFolder.Children));
        Assert.Equal(("Boards", 1u, 11u, "Hall"), (copy.Name, copy.MasterRegionId, copy.ChildRegionId, copiedFolder.Name));
        // GetAllAutoSequences lists sequences in tree order and skips the shortcut, so first
        // appears only once.
        Assert.Equal(new[] { first.Guid, second.Guid }, tree.GetAllAutoSequences().Select(a => a.Guid));
        Assert.Equal(new[] { "Board check", "Quick check" }, tree.GetAllAutoSequences().Select(a => a.Header.Name));
        var shortcut = Assert.Single(tree.FindShortcuts(value));
        // The copied shortcut resolves to the same AutoSequence instance as the copied value node,
        // not a second copy.
        Assert.Same(value.AutoSequence, shortcut.AutoSequence);
        Assert.Same(copiedFolder, value.Parent);
        Assert.True(tree.ContainsNode(value));
        // A node never added to the tree is not found.
        Assert.False(tree.ContainsNode(new FolderAutoSequenceTreeViewNode()));
        Assert.Single(tree.GetAllAutoSequences().Last().AllMeasurements);
    }

    [Fact]
    public void FindsNodesAndShortcutsDownTheTree()
    {
        var tree = new AutoSequenceGroup().TreeView;
        var first = new ValueAutoSequenceTreeViewNode(BuildSequence("F1"));
        var second = new ValueAutoSequenceTreeViewNode(BuildSequence("F2"));
        var outer = new FolderAutoSequenceTreeViewNode { Name = "Hall" };
        var inner = new FolderAutoSequenceTreeViewNode { Name = "Cellar" };
        outer.Children.Add(inner);
        inner.Children.Add(first);
        inner.Children.Add(new ShortcutAutoSequenceTreeViewNode(SdkGuid.Create(), second.AutoSequence));
        tree.Children.Add(outer);
        tree.Children.Add(second);
        var rootShortcut = new ShortcutAutoSequenceTreeViewNode(SdkGuid.Create(), first.AutoSequence);
        tree.Children.Add(rootShortcut);

        // FindNode searches folders at any depth; an unknown id gives null.
        Assert.Same(first, tree.FindNode(first.Id));
        Assert.Null(tree.FindNode("no such node"));
        // Each shortcut is found for the node whose sequence it points to, wherever it sits:
        // first's at the root, second's inside inner.
        Assert.Same(rootShortcut, Assert.Single(tree.FindShortcuts(first)));
        Assert.Same(inner, Assert.Single(tree.FindShortcuts(second)).Parent);
        // The order is depth first by child order: first, two folders down, comes before second at
        // the root.
        Assert.Equal(new[] { first.AutoSequence, second.AutoSequence }, tree.GetAllAutoSequences());
        Assert.True(tree.ContainsNode(first));
        // Removing first from its folder makes both lookups miss it, even though rootShortcut
        // still points at its sequence.
        inner.Children.Remove(first);
        Assert.False(tree.ContainsNode(first));
        Assert.Null(tree.FindNode(first.Id));
    }

    [Fact]
    public async Task KeepsUnknownCommandsAndPropertiesAndRejectsWrongOnes()
    {
        var sequence = new AutoSequence(Germany);
        var pause = StandardAutoSequenceCommand.Get(0);
        pause.GetParameters().Add(new DurationAutoSequenceCommandParameter { Duration = 5 });
        // A parameter type may appear only once per command, and a pause refuses a loop-iterations
        // parameter.
        Assert.Throws<AutoSequenceCommandParameterAllreadyExistsInCollectionException>(() => pause.GetParameters().Add(new DurationAutoSequenceCommandParameter()));
        Assert.Throws<NotSupportedAutoSequenceCommandParameterException>(() => pause.GetParameters().Add(new LoopIterationsAutoSequenceCommandParameter()));
        sequence.Header.GetCommands().Add(pause);
        sequence.GetProperties().Add(new ModifiedAutoSequenceProperty { Modified = true });
        // Properties are unique by type as well.
        Assert.Throws<AutoSequencePropertyAllreadyExistsInCollectionException>(() => sequence.GetProperties().Add(new ModifiedAutoSequenceProperty()));

        var ici = await ((IObjectInitializer<IciAutoSequence>)sequence).ToObjectAsync();
        // A command and a property the library has no type for are put straight into the Ici
        // object, then read back and written out again.
        var unknown = new IciStandardAutoSequenceCommand { Id = 99, Type = "Future" };
        unknown.Parameters.Add(new IciAutoSequenceCommandParameter { Id = 40, Value = "x" });
        ici.Footer.Commands.Add(unknown);
        ici.Properties.Add(new IciAutoSequenceProperty { TypeName = "futureMode", Value = "on" });
        var copy = await new AutoSequence(Germany).FromAsync(ici);
        var again = ((IObjectInitializer<IciAutoSequence>)copy).ToObject();

        // Unknown entries keep their place: the known property, then the unknown one, then
        // InstructedPerson, added by the conversion with no value.
        Assert.Equal(new[] { "modified", "futureMode", "InstructedPerson" }, again.Properties.Select(a => a.TypeName));
        Assert.Equal(new[] { "True", "on", null }, again.Properties.Select(a => a.Value));
        Assert.True(copy.Properties.OfType<ModifiedAutoSequenceProperty>().Single().Modified);
        var command = Assert.IsType<IciStandardAutoSequenceCommand>(again.Footer.Commands.Single());
        // The unknown command comes back as a plain IciStandardAutoSequenceCommand with its id and
        // parameter value.
        Assert.Equal((99, "x"), (command.Id, command.Parameters.Single().Value));
        // The pause's duration of 5 is written as "5 s".
        Assert.Equal("5 s", ((IciStandardAutoSequenceCommand)again.Header.Commands.Single()).Parameters.Single().Value);
    }
}
