namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// General status of a result.
    /// </summary>
    public enum GeneralStatus
    {
        Nothing = 0,
        Pass = 1,
        Fail = 2,
        Cancel = 3,
        Abort = 4,
        Empty = 5,
        Undefined = 6,
        NotSpecified = 7,
        AlwaysPrimary = 8,
        // Statuses of sequences, measurements, results and value comparisons (named by 002 and 004).
        Passed = 9,
        Failed = 10,
        Aborted = 11,
        Required = 12,
        Retest = 13,
        Skipped = 14,
        Measuring1 = 15,
        GeneralError = 16,
        Unused = 17,
        True = 18,
        False = 19,
        // EmptyMeasurement reads a result's status under these names; MeasurementResult sets it under the others.
        Done = ResultValid,
        Err = InLimitValid,
        Have_Not_Init = Undefined,
        Not_Run = 23,
        NotRun = 24,
        WaitingForData = 25,
        Warning = 26,
        Error = 27,
        Critical = 28,
        Failure = 29,
        Success = 30,
        Unknown = 31,
        InResultValid = 32,
        InLimitValid = 33,
        ResultValid = 34,
        OK = 35,
        NOK = 36,
        UNDEF = 37,
        NotTested = 38,
        Evaluationerror = 39,
    }
}
