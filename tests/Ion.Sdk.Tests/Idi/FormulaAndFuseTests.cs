using Ion.Sdk.Ddr;
using Ion.Sdk.Idi;
using Ion.Sdk.Ubasic;
using Xunit;
using static Ion.Sdk.Tests.Idi.WorkspaceTests;

namespace Ion.Sdk.Tests.Idi;

// Measurement 1 of the catalogue runs formula 1, Divide("P29", "P28", "L13"), whenever a value changes, and formula 2,
// TableValue("P108", "P28", "P29", "L13"), when its fuse type (parameter 108: gG, B, Other) changes. Limit 13 is a fuse
// limit (fuse.config sections Table 107, Value 29&28, Cond 108, Multiplicator 108); fuse types gG (16 A and 20 A) and B (16 A).
public class FormulaAndFuseTests
{
    private static string Text(IValueContainer member) => member.Value?.GetText();

    [Fact]
    public async Task AFormulaSetsTheLimitFromParametersOnceOneIsSet()
    {
        var measurement = EmptyMeasurement.Create(1, Germany);
        measurement.Parameters.Get(29).SetValue("80 A");
        Assert.Null(measurement.Limits.Get(13).Value);

        measurement.Parameters.Get(28).SetValue("16 A");
        Assert.Equal("5 A", Text(measurement.Limits.Get(13)));

        await measurement.Parameters.Get(28).SetValueAsync("20 A");
        Assert.Equal("4 A", Text(measurement.Limits.Get(13)));
    }

    [Fact]
    public async Task AppliesAFuseOfTheMeasurementsFuseTypes()
    {
        var measurement = EmptyMeasurement.Create(1, Germany);
        var types = FuseType.GetAll(measurement);
        Assert.Equal(new[] { "gG", "B" }, types.Select(a => a.Info.Name));
        Assert.Equal(new[] { "gG", "B" }, (await FuseType.GetAllAsync(measurement)).Select(a => a.Info.Name));
        Assert.Equal(new[] { "16", "20" }, types[0].Fuses.Select(a => a.RatedCurrent));

        measurement.SetFuse(types[0].Fuses[0]);
        var limit = measurement.Limits.Get(13);
        Assert.Equal(("gG", "16 A", "0.4 A²s"), (Text(measurement.Parameters.Get(108)), Text(measurement.Parameters.Get(28)), Text(measurement.Parameters.Get(29))));
        Assert.Equal("80 - A", Text(limit));
        Assert.Equal(new[] { "80 - A" }, limit.PredefinedValues.Select(a => a.GetText()));

        await measurement.ApplyFuseAsync((await types[0].GetFusesAsync())[1]);
        Assert.Equal(("20 A", "110 - A"), (Text(measurement.Parameters.Get(28)), Text(limit)));
    }

    [Fact]
    public void LooksTheLimitUpInTheFuseTableOfTheChosenType()
    {
        var measurement = EmptyMeasurement.Create(1, Germany);
        var fuseType = measurement.Parameters.Get(108);
        measurement.Parameters.Get(28).SetValue("16 A");
        measurement.Parameters.Get(29).SetValue("0.4 s");

        fuseType.SetValue("B");
        Assert.Equal("2.73 Ω", Text(measurement.Limits.Get(13)));
        fuseType.SetValue("gG");
        Assert.Equal("80 A", Text(measurement.Limits.Get(13)));
        measurement.Parameters.Get(28).SetValue("25 A");
        fuseType.SetValue("B");
        Assert.Null(measurement.Limits.Get(13).Value);

        // A type with no fuse table, and a formula naming a member the measurement lacks (limit 13 is not in Austria).
        Assert.Throws<InvalidMemberException>(() => fuseType.SetValue("Other"));
        var e = Assert.Throws<InvalidMemberException>(() => EmptyMeasurement.Create(1, Austria));
        Assert.Contains("L13", e.Message);
    }

    // What formulas compute with: a sum takes each value's prefix, and a tolerance check of a member that isn't there is undefined.
    [Fact]
    public async Task FormulaSumsKeepPrefixesAndAMissingMemberIsUndefined()
    {
        Assert.Equal("1.5 kV", NumberWithUnitValueData.From("1 kV").CalculateSum(NumberWithUnitValueData.From("500 V")).ToText());

        var interlayer = new Ion.Sdk.Idi.BasicInterlayer(new ScriptedObject.Index(null));
        Assert.Equal((int)GeneralStatus.Undefined, interlayer.ComparePercentLoHi("R1", "5", "5", "10 V"));
        Assert.Equal((int)GeneralStatus.Undefined, await interlayer.ComparePercentLoHiAsync("P1", "5", "5", "10 V"));
    }

    // Limit 14 holds U from above (comparer "<"): at or over it the result fails.
    [Fact]
    public void FailsAResultAtOrOverALimitFromAbove()
    {
        var measurement = EmptyMeasurement.Create(2, Germany);
        var u = measurement.Results.Get(3);
        measurement.Limits.Get(14).Set("250 V");

        u.Value = new CustomValue("240 V");
        Assert.Equal((GeneralStatus.ResultValid, GeneralStatus.Done), (u.Status, measurement.Status));
        u.Value = new CustomValue("250 V");
        Assert.Equal((GeneralStatus.InLimitValid, GeneralStatus.Err), (u.Status, measurement.Status));
    }
}
