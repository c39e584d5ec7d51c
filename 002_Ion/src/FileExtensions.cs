/// <summary>
/// Holds the .padfx project file extension as a constant that includes its leading dot.
/// </summary>
internal static class FileExtensions
{
    public static class ProjectExtensions
    {
        public const string PadfxExtension = ".padfx";
    }
}
