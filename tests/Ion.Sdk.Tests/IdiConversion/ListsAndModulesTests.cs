/*
 * Round-trips a custom list and a PV module between Idi and Ici, checking that ids, values,
 * catalogue names and contained parameters come back.
 */
using Ion.Sdk.Ici.Data.CustomList;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Idi;
using Xunit;
using static Ion.Sdk.Tests.IdiConversion.AutoSequenceTests;

namespace Ion.Sdk.Tests.IdiConversion;

public class ListsAndModulesTests
{
    [Fact]
    public async Task ACustomListGoesToIciAndBack()
    {
        var list = new CustomList();
        var names = new CustomListParameter(1);
        names.Values.Add("Hall");
        names.Values.Add("Cellar");
        list.Parameters.Add(names);

        var ici = await ((IObjectInitializer<IciCustomList>)list).ToObjectAsync();
        var copy = new CustomList().From(ici);

        var parameter = Assert.Single(copy.Parameters);
        // The name Name comes from the catalogue for id 1, not from the Ici data.
        Assert.Equal((1, "Name"), (parameter.Id, parameter.Info.Name));
        // Values come back in the order they were added.
        Assert.Equal(new[] { "Hall", "Cellar" }, parameter.Values);
    }

    // Parameter 32 of the catalogue is a PV module; its values hold parameters 28 and 29.
    [Fact]
    public async Task APvModuleGoesToIciAndBack()
    {
        var module = await PvModule.CreateAsync(32, Germany);
        module.Guid = "module-1";
        module.ContainedParameters.Get(28).SetValue("16");

        var ici = ((IObjectInitializer<IciPvModule>)module).ToObject();
        var copy = await PvModule.From(ici);

        Assert.Equal((32, "module-1", Germany), (copy.BaseId, copy.Guid, copy.Region));
        // Both contained parameters come back, in order, though only 28 was given a value.
        Assert.Equal(new[] { 28, 29 }, copy.ContainedParameters.Select(a => a.BaseId));
        Assert.Equal("16", copy.ContainedParameters.Get(28).Value.GetKey());
        // An unset contained parameter may have no value at all, hence the null-conditional.
        Assert.Null(copy.ContainedParameters.Get(29).Value?.GetKey());
    }
}
