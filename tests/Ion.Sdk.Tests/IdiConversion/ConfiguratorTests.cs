/*
 * Checks that configurator data on a measurement and on an auto-sequence header survives a trip
 * from Ici into Idi and back. The sequence from AutoSequenceTests.BuildSequence is converted to
 * Ici, and the same sample configurator is put on its single measurement and on its header. The
 * result is read into an Idi AutoSequence, whose typed view is checked, and then converted to Ici
 * again so that AssertKept can compare the raw parameters.
 */
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.Configurator;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Idi;
using Xunit;
using static Ion.Sdk.Tests.IdiConversion.AutoSequenceTests;

namespace Ion.Sdk.Tests.IdiConversion;

// The catalogue's configurator parameters: 345 (configurator), 379/380/382 (connection), 383/384 (function).
public class ConfiguratorTests
{
    /// <summary>
    /// Builds one connection holding one function, each level with its own parameters; every call
    /// makes new objects, so the measurement and the header share nothing.
    /// </summary>
    private static IciConfigurator Sample()
    {
        var function = new IciFunction();
        function.Parameters.AddRange(new[] { new IciParameter(383, "2"), new IciParameter(384, "L-N") });
        var connection = new IciConnection();
        connection.Parameters.AddRange(new[] { new IciParameter(379, "Probe"), new IciParameter(380, "Lead set"), new IciParameter(382, "3") });
        connection.Functions.Add(function);
        var configurator = new IciConfigurator();
        configurator.Parameters.Add(new IciParameter(345, "II"));
        configurator.Connections.Add(connection);
        return configurator;
    }

    /// <summary>
    /// Compares id=value pairs joined into strings, so both order and values must match.
    /// </summary>
    private static void AssertKept(IciConfigurator ici)
    {
        Assert.Equal("345=II", string.Join(",", ici.Parameters.Select(a => $"{a.ParameterId}={a.Value}")));
        var connection = Assert.Single(ici.Connections);
        Assert.Equal("379=Probe,380=Lead set,382=3", string.Join(",", connection.Parameters.Select(a => $"{a.ParameterId}={a.Value}")));
        Assert.Equal("383=2,384=L-N", string.Join(",", Assert.Single(connection.Functions).Parameters.Select(a => $"{a.ParameterId}={a.Value}")));
    }

    [Fact]
    public async Task AMeasurementAndAHeaderKeepTheirConfiguratorThroughIci()
    {
        var ici = await ((IObjectInitializer<IciAutoSequence>)BuildSequence()).ToObjectAsync();
        var measurement = ((IciSingleTest)((IciMeasurementAutoSequenceCommand)ici.Steps.Single().Commands.Single()).Tests.Single()).Measurement;
        measurement.Configurator = Sample();
        ici.Header.Configurator = Sample();

        var copy = new AutoSequence(Germany).From(ici);
        var configurator = copy.AllMeasurements.Single().Configurator;
        var connection = Assert.Single(configurator.Connections);
        var function = Assert.Single(connection.Functions);
        // Idi exposes the raw parameters as typed properties: 382's "3" becomes the connection's
        // NumberOfLeads 3, and 383's "2" becomes the function's NumberOfLeads 2.
        Assert.Equal(("Probe", "Lead set", 3, "L-N", 2), (connection.ConnectionType, connection.Name, connection.NumberOfLeads, function.Name, function.NumberOfLeads));
        Assert.Equal("II", configurator.Parameters.Single().Value.GetText());

        // The synchronous ToObject is used here, so it must give the same Ici data as the async
        // form.
        var again = ((IObjectInitializer<IciAutoSequence>)copy).ToObject();
        AssertKept(((IciSingleTest)((IciMeasurementAutoSequenceCommand)again.Steps.Single().Commands.Single()).Tests.Single()).Measurement.Configurator);
        AssertKept(again.Header.Configurator);
    }
}
