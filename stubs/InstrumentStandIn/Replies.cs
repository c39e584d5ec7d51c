// Instrument stand-in: the spellings of the reply tokens and terminators the host side reads (002: IIppToken,
// IppConstants.Tags, IppUtility.Replies/Tags, ICS.STANDARD.COM.CTYPE3.RESULT, FilteredCommand.OkString). They are kept
// here in one place so that they can be aligned with the host's constants.
namespace InstrumentStandIn;

internal static class Replies
{
    // IPP replies, each one package holding TAG:VALUE or a bare token.
    public const string Done = "DONE";
    public const string Ser = "SER";
    public const string LastSer = "LAST";
    public const string Value = "VALUE";
    public const string Error = "ERROR";
    public const string Info = "INFO";
    public const string Progress = "PROGRESS";
    public const string OutFile = "OUTFILE";
    public const string FileData = "FILEDATA";
    public const string FileTag = "F";
    public const string DirectoryTag = "D";
    public const string Project = "PROJECT";
    public const string Autotest = "AUTOTEST";
    public const string MaxModules = "MAX_MODULES";
    public const string ModuleRow = "modulerow";

    // BlackBox mode (BlackBoxMode.cs): the acknowledgement of BLACKBOX and RESET, and the name of an error line.
    public const string BlackBoxAck = "ResultAcknowledgeNotification";
    public const string BlackBoxError = "Error";

    // Error numbers: 9 is the one the host reads as "no such file".
    public const int ErrInvalid = 1;
    public const int ErrNotFound = 9;

    // Textual replies end with one of these lines.
    public const string TextEndOk = "END 0";
    public const string TextEndError = "END 1";

    // The line that closes an older family's result record (FilteredCommand.OkString); the host reads up to it.
    public const string RecordEnd = "OK";

    public static string Tag(string tag, object value) => tag + ":" + value;

    public static string Err(int number) => Error + " " + number;
}
