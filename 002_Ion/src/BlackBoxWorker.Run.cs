using System;
using System.Threading.Tasks;
using Ion.Sdk.Ici;
using Ion.Sdk.Ipp;

internal abstract partial class BlackBoxWorker<T>
{
  /// <summary>
  ///   Runs one session on the thread pool and raises Finished with its result, its error or its cancellation.
  /// </summary>
  /// <param name="state">Not used.</param>
  private async void CoreAsync(object state)
  {
    T result = default(T);
    Exception error = null;
    try
    {
      result = await RunAsync();
    }
    catch (Exception e)
    {
      // A cancellation ends the loop with an exception once IsCanceled is set.
      if (!IsCanceled)
        error = e;
    }
    finally
    {
      TrySetStarted(false);
    }

    OnFinished(new BlackBoxFinishedEventArgs<T>(result, error, IsCanceled));
  }

  /// <summary>
  ///   Runs one session while holding the channel, so no other worker uses the connection meanwhile.
  /// </summary>
  /// <returns>The result of the black box.</returns>
  private Task<T> RunAsync()
  {
    return Task.Run(() =>
    {
      if (Progressed == null)
        return RunSession();

      Progressed.Locker.Wait();
      try
      {
        return RunSession();
      }
      finally
      {
        Progressed.Locker.Release();
      }
    });
  }

  /// <summary>
  ///   Enables and resets the black box, runs the communication loop and disables the black box again.
  /// </summary>
  private T RunSession()
  {
    IppConnection connection = ResultReceived;
    bool disable = true;
    try
    {
      // Commands left from an earlier session are dropped, and the send and cancel signals
      // cleared, when the worker is marked started; only the receive side is cleared here.
      incomingCommands.Clear();
      packageEvent.Reset();

      if (StepEndDecided == null)
        StepEndDecided = ReadVersion(connection);

      Ion.Sdk.Ici.BlackBox.BlackBoxService.EnableBlackBox(connection, true, Paused, StepEndDecided);
      Ion.Sdk.Ici.BlackBox.BlackBoxService.ResetBlackBoxAsync(connection).GetAwaiter().GetResult();

      // Subscribed after the reset, so output from before it is not queued.
      connection.NewIppPackage += ReceivePackages;
      return RunLoopAsync().GetAwaiter().GetResult();
    }
    catch (BlackBoxOperationErrorException e) when (e.Error == 15)
    {
      // The black box stays enabled for error 15.
      disable = false;
      throw;
    }
    finally
    {
      connection.NewIppPackage -= ReceivePackages;
      if (disable)
        Ion.Sdk.Ici.BlackBox.BlackBoxService.EnableBlackBox(connection, false, Paused, StepEndDecided);
    }
  }
}
