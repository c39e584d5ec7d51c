/*
 * Event argument classes that each carry one read-only value set at construction: an auto-sequence
 * pause response, a commander key string, or a payload of any type. Only code inside the assembly
 * can build the pause and key variants, while the generic one has a public constructor.
 */
namespace Ion.Sdk.Ici
{
  using System;

  public class BlackBoxPauseEventArgs : EventArgs
  {
    [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
    private readonly BlackBoxResponse.AutoSequence.Pause mPause;
    /// <summary>
    /// Internal rather than public because the pause type is declared inside an internal class.
    /// </summary>
    internal BlackBoxResponse.AutoSequence.Pause Pause
    {
      get
      {
        return mPause;
      }
    }
    internal BlackBoxPauseEventArgs( BlackBoxResponse.AutoSequence.Pause pause )
    {
      mPause = pause;
    }
  }

  public class BlackBoxCommanderEventArgs : EventArgs
  {
    [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
    private readonly string mKey;
    public global::System.String Key
    {
      get
      {
        return mKey;
      }
    }
    internal BlackBoxCommanderEventArgs( string key )
    {
      mKey = key;
    }
  }
}
namespace Ion.Sdk.Ici
{
  using System;

  public class BlackBoxEventArgs<TPayload> : EventArgs
  {
    [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
    private readonly TPayload mPayload;
    public TPayload Payload
    {
      get
      {
        return mPayload;
      }
    }
    public BlackBoxEventArgs( TPayload payload )
    {
      mPayload = payload;
    }
  }
}
