/*
 * Tests RiskAnalysis counts over a workspace whose measurements carry statuses. MeasuredWorkspace
 * builds the tree, converts it to Ici to set each measurement's status and instrument guid there,
 * and reads the project back into a new workspace. The tests then run Generate with a date window,
 * with a disabled filter, with no filter and on single objects, and check how a Filter is saved
 * into and read from metadata.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Idi;
using Xunit;
using static Ion.Sdk.Tests.IdiConversion.AutoSequenceTests;

namespace Ion.Sdk.Tests.IdiConversion;

// Structure object 35 of the catalogue is one that the risk analysis counts; its parameter "Date_StartEvaluation" dates it.
public class RiskAnalysisTests
{
    // A building with an installation a day from 1 March, each with a voltage measurement the instrument rated as the
    // status given for that day (on the third day inside an auto sequence); the workspace comes back from Ici as it does
    // from an instrument.
    private static async Task<Workspace> MeasuredWorkspace(params GeneralStatus[] statuses)
    {
        var workspace = Workspace.Create("Plant 1", Germany);
        var building = EmptyStructureObject.Create(1, Germany);
        workspace.StructureObjects.Add(building);
        // Day counts from 1, giving dates 01.03.2026, 02.03.2026 and so on; the fixed zero prefix
        // yields a two-digit day only for up to nine statuses.
        for (var day = 1; day <= statuses.Length; day++)
        {
            var installation = EmptyStructureObject.Create(35, Germany);
            installation.Parameters.Get("Date_StartEvaluation").Set($"0{day}.03.2026");
            // Day 3 gets a whole auto sequence, so a measurement nested inside a sequence is
            // counted too.
            installation.Tests.Add(day == 3 ? BuildSequence() : new SingleTest(EmptyMeasurement.Create(2, Germany)));
            building.Children.Add(installation);
        }

        var project = await ((IObjectInitializer<IciProject>)workspace).ToObjectAsync();
        // The project has one building whose children come in day order, so measurement i belongs
        // to statuses[i].
        var measurements = project.StructureObjects.Single().Children
            .Select(a => a.Tests.Single() is IciAutoSequence sequence ? sequence.AllMeasurements.Single() : ((IciSingleTest)a.Tests.Single()).Measurement).ToList();
        for (var i = 0; i < statuses.Length; i++)
        {
            measurements[i].Status = statuses[i];
            measurements[i].InstrumentGuids.Add("instrument-1");
        }
        return await new Workspace().FromAsync(project);
    }

    [Fact]
    public async Task CountsAPassedAndAFailedMeasurementInItsWindow()
    {
        var workspace = await MeasuredWorkspace(GeneralStatus.Passed, GeneralStatus.Failed, GeneralStatus.Failed);
        // The filter is saved into the metadata and read back after a project round trip, so
        // Generate gets the persisted form.
        new RiskAnalysis.Filter(new DateTime(2026, 3, 1), new DateTime(2026, 3, 2)).SaveTo(workspace.Metadata);
        var project = await ((IObjectInitializer<IciProject>)workspace).ToObjectAsync();
        var filter = RiskAnalysis.Filter.From(new Workspace().From(project).Metadata);

        var analysis = await RiskAnalysis.Generate(workspace.StructureObjects, filter);

        // Days 1 and 2 fall inside 1 to 2 March and day 3's failure falls outside: 2 counted, 1
        // pass and 1 fail, so 1 of 2 gives 50.0.
        Assert.Equal((2, 2, 1, 1, 50.0), (analysis.Total, analysis.Tested, analysis.Passes, analysis.Fails, analysis.ErrorRatePercent));
        Assert.Equal((new DateTime(2026, 3, 1), new DateTime(2026, 3, 2)), (analysis.EvaluationDateStart, analysis.EvaluationDateEnd));
    }

    [Fact]
    public async Task KeepsTheWindowEdgesAndCountsAllWithoutAWindow()
    {
        var workspace = await MeasuredWorkspace(GeneralStatus.Failed, GeneralStatus.Passed, GeneralStatus.Passed);
        // An installation without a start date is added to see how undated objects are counted.
        var undated = EmptyStructureObject.Create(35, Germany);
        workspace.StructureObjects.Single().Children.Add(undated);
        var window = new RiskAnalysis.Filter(new DateTime(2026, 3, 2), new DateTime(2026, 3, 3));

        var inWindow = await RiskAnalysis.Generate(workspace.StructureObjects, window);
        var disabled = await RiskAnalysis.Generate(workspace.StructureObjects, new RiskAnalysis.Filter(new DateTime(2026, 3, 2), new DateTime(2026, 3, 3)) { Disabled = true });
        var open = await RiskAnalysis.Generate(workspace.StructureObjects.Single());
        var leafOut = await RiskAnalysis.Generate(workspace.StructureObjects.Single().Children.First(), window);
        var leafIn = await RiskAnalysis.Generate(workspace.StructureObjects.Single().Children.ElementAt(1), window);

        // The window 2 to 3 March includes both edge days: days 2 and 3 passed, so 2 counted and 0
        // fails, and the undated object isn't counted.
        Assert.Equal((2, 2, 0), (inWindow.Total, inWindow.Passes, inWindow.Fails));
        Assert.Equal((new DateTime(2026, 3, 2), new DateTime(2026, 3, 3)), (inWindow.EvaluationDateStart, inWindow.EvaluationDateEnd));
        // With the filter disabled, as with no filter at all, all four installations count, but
        // only three hold a measurement: 3 tested, 2 passes, 1 fail.
        Assert.Equal((4, 3, 2, 1), (disabled.Total, disabled.Tested, disabled.Passes, disabled.Fails));
        Assert.Equal((4, 3, 2, 1), (open.Total, open.Tested, open.Passes, open.Fails));
        // The first installation, dated 1 March, falls outside the window, so nothing counts and
        // the error rate is null instead of a number.
        Assert.Equal((0, null), (leafOut.Total, leafOut.ErrorRatePercent));
        // Day 2 passed: one counted, no fails, rate 0.0.
        Assert.Equal((1, 1, 0.0), (leafIn.Total, leafIn.Passes, leafIn.ErrorRatePercent));

        // The metadata starts with an old Disabled entry and an unrelated key.
        var metadata = new List<MetaDatum> { new MetaDatum { Key = "RiskAnalysis:Filter:Disabled", Value = "True" }, new MetaDatum { Key = "Owner", Value = "me" } };
        window.SaveTo(metadata);
        var read = RiskAnalysis.Filter.From(metadata);
        // SaveTo drops the old Disabled entry, keeps Owner and appends both dates, so a filter
        // that isn't disabled stores no Disabled key.
        Assert.Equal(new[] { "Owner", "RiskAnalysis:Filter:DateFrom", "RiskAnalysis:Filter:DateTo" }, metadata.Select(a => a.Key));
        // Reading back therefore gives Disabled false with the window's dates.
        Assert.Equal((false, window.DateFrom, window.DateTo), (read.Disabled, read.DateFrom, read.DateTo));
    }
}
