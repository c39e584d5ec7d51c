/*
 * Tests creating catalogue measurements in every offered way, setting, resetting and cloning their
 * values, deriving result and measurement statuses from limits, and refusing measurements outside
 * the region or missing from the catalogue. ValueRulesTests compares numbers with units and checks
 * min and max constraints. The Germany region comes in through the using static of WorkspaceTests.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Idi;
using Xunit;
using static Ion.Sdk.Tests.Idi.WorkspaceTests;

namespace Ion.Sdk.Tests.Idi;

// Measurements of the catalogue: 1 "Loop impedance" (parameters 28, 29, 107, 108; results Zs 1, Ik 2; limit 13 on Ik, in Germany only),
// 2 "Voltage" (parameter 30 with the predefined values 230 V and 400 V; result U 3; limit 14 on U).
public class MeasurementTests
{
    /// <summary>
    /// Gives null when the container has no value, so an unset member can be compared with null.
    /// </summary>
    private static string Text(IValueContainer member) => member.Value?.GetText();

    [Fact]
    public async Task AddsAMeasurementByInfoIdOrName()
    {
        var info = DataDisplayInfos.MeasurementInfoList.Single(a => a.Id == 2);
        // Seven factory paths, sync and async, by info, id and name, all for measurement 2; each
        // must give the same structure.
        var measurements = new[]
        {
            EmptyMeasurement.Create(info, Germany), EmptyMeasurement.Create(2, Germany), EmptyMeasurement.Create("Voltage", Germany),
            await EmptyMeasurement.CreateAsync(info, Germany), await EmptyMeasurement.CreateAsync(Germany, info),
            await EmptyMeasurement.CreateByIdAsync(2, Germany), await EmptyMeasurement.CreateByNameAsync("Voltage", Germany),
        };

        foreach (var measurement in measurements)
        {
            Assert.Equal(new[] { 30 }, measurement.Parameters.Select(a => a.BaseId));
            Assert.Equal(new[] { 3 }, measurement.Results.Select(a => a.BaseId));
            Assert.Equal(new[] { 14 }, measurement.Limits.Select(a => a.BaseId));
            // The single parameter starts at "230 V", one of its predefined values, without being
            // set.
            Assert.Equal("230 V", Text(measurement.Parameters.Single()));
        }
        // Every created measurement gets its own Guid.
        Assert.Equal(measurements.Length, measurements.Select(a => a.Guid).Distinct().Count());
    }

    [Fact]
    public async Task SetsValuesResetsThemAndGivesResultStatuses()
    {
        var measurement = EmptyMeasurement.Create(1, Germany);
        var zs = measurement.Results.Get(1);
        var ik = measurement.Results.Get(2);

        Assert.Equal(GeneralStatus.Undefined, ik.Status);
        measurement.Limits.Get(13).Set("10");
        await ik.SetValueAsync(new CustomValue("50"));
        zs.Value = new CustomValue("0.5");
        // Parameters are set with SetValue, results through Value or SetValueAsync, and limits
        // through Set.
        measurement.Parameters.Get(28).SetValue("16");

        Assert.Equal("10", Text(measurement.Limits.Single()));
        Assert.Equal(GeneralStatus.InResultValid, zs.Status);
        // Ik's Limits holds only limit 13, which the catalogue ties to Ik alone.
        Assert.Equal(new[] { 13 }, ik.Limits.Select(a => a.BaseId));

        measurement.ResetToDefault();
        // After ResetToDefault every result, every limit and each parameter without predefined
        // values is null; parameters with predefined values are checked apart because they return
        // to a default instead.
        Assert.All(measurement.Results.Cast<IValueContainer>().Concat(measurement.Parameters.Where(a => !a.PredefinedValues.Any())).Concat(measurement.Limits), a => Assert.Null(a.Value));
        // Parameter 108 has predefined values, so it is back at its default "gG" and not null.
        Assert.Equal("gG", Text(measurement.Parameters.Get(108)));
        Assert.Equal(GeneralStatus.Undefined, ik.Status);
    }

    // Limit 13 holds Ik from below (comparer ">"): at or under it the result fails and so does the measurement; a value in
    // another unit cannot be compared with it.
    [Fact]
    public void GivesResultAndMeasurementStatusFromLimits()
    {
        var measurement = EmptyMeasurement.Create(1, Germany);
        var ik = measurement.Results.Get(2);
        measurement.Limits.Get(13).Set("10 A");

        ik.Value = new CustomValue("50 A");
        // 50 A is above the 10 A limit, so the result is valid and the measurement is done.
        Assert.Equal(GeneralStatus.ResultValid, ik.Status);
        Assert.Equal(GeneralStatus.Done, measurement.Status);

        ik.Value = new CustomValue("10 A");
        // Exactly 10 A is not above the limit, so the result fails its limit and the measurement
        // turns Err.
        Assert.Equal(GeneralStatus.InLimitValid, ik.Status);
        Assert.Equal(GeneralStatus.Err, measurement.Status);

        ik.Value = new CustomValue("3 kA");
        // 3 kA is 3000 A, above 10 A, so the prefixed unit is converted before comparing.
        Assert.Equal(GeneralStatus.ResultValid, ik.Status);
        Assert.Equal(GeneralStatus.Done, measurement.Status);

        // A value that cannot be held against the limit is not valid.
        ik.Value = new CustomValue("10 V");
        Assert.Equal(GeneralStatus.InResultValid, ik.Status);
    }

    [Fact]
    public async Task GivesAGraphAxisTitleInTheAskedLanguage()
    {
        // Takes the last axis of the single stream in the single graph of measurement 1.
        var axisInfo = DataDisplayInfos.MeasurementInfoList.Single(a => a.Id == 1).GraphInfoList.Single().StreamInfoList.Single().AxisInfoList.Last();
        var axis = new MeasurementGraphStreamAxis(axisInfo, Germany);
        var german = DataDisplayInfos.LanguageInfoList.Single(a => a.Id == 1);

        // The sync and async forms must give the same German title start.
        Assert.StartsWith("Schleifenimpedanz [", axis.GetTitle(german));
        Assert.StartsWith("Schleifenimpedanz [", await axis.GetTitleAsync(german));
    }

    [Fact]
    public async Task ClonesAMeasurement()
    {
        var measurement = EmptyMeasurement.Create(2, Germany);
        measurement.Parameters.Single().SetValue("400 V");
        measurement.Limits.Single().Set("250");
        measurement.Comment = "L1";

        var clone = measurement.Clone();
        // Changing the clone's limit must leave the original at 250, so the two share no limit.
        clone.Limits.Single().Set("260");

        Assert.IsType<EmptyMeasurement>(clone);
        Assert.NotEqual(measurement.Guid, clone.Guid);
        Assert.Equal("L1", clone.Comment);
        Assert.Equal("400 V", Text(clone.Parameters.Single()));
        Assert.Equal("250", Text(measurement.Limits.Single()));
        Assert.Equal("260", Text(clone.Limits.Single()));
        // CloneAsync copies the original's limit, not the clone's 260.
        Assert.Equal("250", Text((await measurement.CloneAsync()).Limits.Single()));
    }

    [Fact]
    public async Task RefusesMeasurementsOutsideTheRegionAndUnknownOnes()
    {
        var usa = new Region(2, 21);
        var info = DataDisplayInfos.MeasurementInfoList.Single(a => a.Id == 1);

        // Measurement 1 exists but not for region (2,21); both sync and async creation refuse it
        // and name that region in the message.
        Assert.Throws<RegionMismatchException>(() => EmptyMeasurement.Create(1, usa));
        var e = await Assert.ThrowsAsync<RegionMismatchException>(() => EmptyMeasurement.CreateAsync(usa, info));
        Assert.Equal("The measurement 1 is not in the region (2,21).", e.Message);
        // An id missing from the catalogue throws InvalidOperationException, not a region error.
        Assert.Throws<InvalidOperationException>(() => EmptyMeasurement.Create(99, Germany));
        // 110 V is not among parameter 30's predefined values, so setting it is refused.
        Assert.Throws<CustomValueNotAllowedException>(() => EmptyMeasurement.Create(2, Germany).Parameters.Single().SetValue("110 V"));
    }
}

public class ValueRulesTests
{
    [Theory]
    [InlineData("50 mA", "1 kA", "Lesser")]
    [InlineData("2 kA", "500 mA", "Greater")]
    [InlineData("1000 mA", "0.001 kA", "Equal")]
    [InlineData("-5 mA", "1 mA", "Lesser")]
    [InlineData(">5 mA", "5 mA", "Greater")]
    [InlineData("5 mA", "5 mV", "Uncomparable")]
    [InlineData("0 mA", "0.5 mA", "Lesser")]
    [InlineData("0 A", "0.0 mA", "Equal")]
    public void ComparesNumbersWithUnits(string value, string other, string expected)
    {
        // The comparison result is checked by its name. Worked cases: 1000 mA and 0.001 kA are
        // both 1 A, so Equal; "0 A" and "0.0 mA" are both zero; a leading ">" makes ">5 mA"
        // greater than "5 mA"; mA against mV shares no unit, so Uncomparable.
        Assert.Equal(expected, NumberWithUnitValueData.From(value).CompareTo(NumberWithUnitValueData.From(other)).ToString());
    }

    [Fact]
    public void ChecksValuesAgainstConstraints()
    {
        // Min is inclusive: 10 mA passes, 9 mA fails.
        var min = Value.Constraint.Min.From("10 mA");
        var max = Value.Constraint.Max.From("2 kA");

        Assert.True(min.Evaluate(new CustomValue("10 mA")));
        Assert.False(min.Evaluate(new CustomValue("9 mA")));
        Assert.True(max.Evaluate(new CustomValue("1.5 kA")));
        // 2500000 mA is 2.5 kA, above the 2 kA maximum, so units are converted before the check.
        Assert.False(max.Evaluate(new CustomValue("2500000 mA")));
    }
}
