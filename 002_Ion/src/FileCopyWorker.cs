using System.Threading.Tasks;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;

/// <summary>
/// Worker on an instrument channel that reports full progress and completes successfully.
/// </summary>
internal class FileCopyWorker : InstrumentChannelWorkerBase<bool>
{
    private string path;

    public FileCopyWorker(string path, InstrumentChannel channel) : base(channel)
    {
        this.path = path;
    }

    /// <summary>
    /// Reports full progress and returns true.
    /// </summary>
    private bool Complete()
    {
        var result = false;

        // Progress is reported before the result is set, so observers see 100 before the completed
        // task is returned.
        ReportProgress(100);
        result = true;

        // Always true here, since nothing between the initial false and this line can fail or
        // change it.
        return result;
    }

    /// <summary>
    /// Worker function, intended to be run in the Task blocking parameter.
    /// </summary>
    protected override Task<bool> DoWork()
    {
        // Run the work.
        var isComplete = Complete();

        // Return the result.
        return Task.FromResult(isComplete);
    }
}
