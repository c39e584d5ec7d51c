/// <summary>
/// Lifecycle states of an archive job, numbered 1 to 7; the default value 0 has no name.
/// </summary>
internal enum ArchiveMode
{
    Idle = 1,
    Queued = 2,
    Running = 3,
    Paused = 4,
    Resuming = 5,
    Cancelled = 6,
    Faulted = 7,
}
