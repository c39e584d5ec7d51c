/*
 * Checks that setting Value on a busy, and so indeterminate, ProgressIndicator keeps the value and
 * clears IsIndeterminate.
 */
using Ion.Sdk.Ici;
using Xunit;

namespace Ion.Sdk.Tests.Ici;

public class ProgressIndicatorTests
{
    [Fact]
    public void AValueSetWhileBusyIsKeptAndEndsTheIndeterminateState()
    {
        var progress = new ProgressIndicator { Maximum = 100, IsBusy = true };
        Assert.True(progress.IsIndeterminate);

        progress.Value = 40;

        Assert.Equal((40.0, false), (progress.Value, progress.IsIndeterminate));
    }
}
