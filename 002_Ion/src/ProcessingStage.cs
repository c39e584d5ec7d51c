internal enum ProcessingStage
{
    Initial = 1,
    Loading = 2,
    Validating = 3,
    Converting = 4,
    Packaging = 5,
    Writing = 6,
    Finishing = 7,
    Completed = 8,
}
