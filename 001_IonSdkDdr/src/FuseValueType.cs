namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// Type of a fuse value.
    /// </summary>
    public enum FuseValueType
    {
        ShortCircuitCurrent = 1,
        LoopImpedance = 2,
        // Name 004 (Fuse) uses for the short-circuit current type.
        Current = ShortCircuitCurrent,
    }
}
