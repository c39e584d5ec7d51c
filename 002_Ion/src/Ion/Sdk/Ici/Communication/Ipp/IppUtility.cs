/*
 * Builds the IppCommand objects and holds the reply, path, delimiter and tag constants used to
 * talk to an instrument over the Ipp protocol. Every factory in Commands returns a new IppCommand
 * built from five arguments: a command name, an optional parameter string, the kind of result
 * expected, how errors are reported, and an optional predicate over a reply line. Parameter
 * strings are NAME=value pairs joined by ';', and each value is inserted exactly as given. Command
 * names carry group prefixes such as "DU;", "MOS;" and "CR;". The directory factory builds its
 * path with Paths.Combine, so instrument paths always use backslashes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Ipp {
  internal static class IppUtility {
    #region Constants
    /// <summary>
    /// Each factory builds a new command on every call. Five of them pass a predicate that matches
    /// one exact reply line, and all the others pass null as the last argument.
    /// </summary>
    public static class Commands {
      public static IppCommand CreateIsPresentCommand() {
        return new IppCommand(
          "CR;IS_PRESENT",
          null,
          IppCommandResultType.Ser,
          IppCommandErrorType.None,
          null);
      }
      public static IppCommand CreateGetInfoCommand() {
        return new IppCommand(
          "INSTR_INFO",
          null,
          IppCommandResultType.Ser,
          IppCommandErrorType.None,
          null);
      }
      public static IppCommand CreateGetListOfProjectsCommand() {
        return new IppCommand(
          "DU;GET_LIST_OF_PROJECTS",
          null,
          IppCommandResultType.Done,
          IppCommandErrorType.None,
          null);
      }

      /// <summary>
      /// With project "p" and export "e", this yields "PROJECT_PATH=p;EXPORT_PATH=e".
      /// </summary>
      public static IppCommand CreateConvertProjectToXmlCommand(string projectPath, string exportPath) {
        return new IppCommand(
          "DU;CONVERT_PROJECT_TO_XML",
          "PROJECT_PATH=" + projectPath +
            ";EXPORT_PATH=" + exportPath,
          IppCommandResultType.Done,
          IppCommandErrorType.Standard,
          null);
      }
      /// <summary>
      /// The import path is sent under the EXPORT_PATH key and placed first, with PROJECT_PATH
      /// second, which reverses the key order of CreateConvertProjectToXmlCommand.
      /// </summary>
      public static IppCommand CreateConvertXmlToProjectCommand(string projectPath, string importPath) {
        return new IppCommand(
          "DU;CONVERT_XML_TO_PROJECT",
          "EXPORT_PATH=" + importPath +
            ";PROJECT_PATH=" + projectPath,
          IppCommandResultType.Done,
          IppCommandErrorType.Standard,
          null);
      }
      public static IppCommand CreateConvertAutotestGroupToXmlCommand(
        string autosequenceGroupPath,
        string exportPath)
      {
        return new IppCommand(
          "DU;CONVERT_AUTOTEST_GROUP_TO_XML",
          "AUTOTEST_GROUP_PATH=" + autosequenceGroupPath +
            ";EXPORT_PATH=" + exportPath,
          IppCommandResultType.Done,
          IppCommandErrorType.Standard,
          null);
      }
      public static IppCommand CreateConvertXmlToAutotestGroupCommand(
        string autosequenceGroupPath,
        string importPath,
        bool isProfileAutotest)
      {
        // As in the project import, the import path travels under EXPORT_PATH. The flag is written
        // as "YES" or "NO", so true ends the text with ";EXPORT_TO_PROFILE_AUTOTEST=YES".
        return new IppCommand(
          "DU;CONVERT_XML_TO_AUTOTEST_GROUP",
          "EXPORT_PATH=" + importPath +
            ";AUTOTEST_GROUP_PATH=" + autosequenceGroupPath +
            ";EXPORT_TO_PROFILE_AUTOTEST=" + (isProfileAutotest ? "YES" : "NO"),
          IppCommandResultType.Done,
          IppCommandErrorType.Standard,
          null);
      }
      public static IppCommand CreateAutotestGroupSelectCommand(string autosequenceGroup) {
        return new IppCommand(
          "DU;AUTOTEST_GROUP_SELECT",
          "AUTOTEST_GROUP_NAME=" + autosequenceGroup,
          IppCommandResultType.Done,
          IppCommandErrorType.Standard,
          null);
      }

      /// <summary>
      /// forWriting chooses FILE_TYPE. For example, true with path "x" gives
      /// "FILE_TYPE=WRITE;FULLPATH=x", and the reply is expected as a value.
      /// </summary>
      public static IppCommand CreateFileOpenCommand(string fullFileNamePath, bool forWriting) {
        return new IppCommand(
          "MOS;FILE_OPEN",
          "FILE_TYPE=" + (forWriting ? "WRITE" : "READ") +
            ";FULLPATH=" + fullFileNamePath,
          IppCommandResultType.Value,
          IppCommandErrorType.Standard,
          null);
      }
      public static IppCommand CreateFileCloseCommand(string fileId) {
        return new IppCommand(
          "MOS;FILE_CLOSE",
          "FILE_ID=" + fileId,
          IppCommandResultType.Done,
          IppCommandErrorType.Standard,
          null);
      }
      public static IppCommand CreateGetFileSizeCommand(string fileId) {
        return new IppCommand(
          "MOS;GET_FILE_SIZE",
          "FILE_ID=" + fileId,
          IppCommandResultType.Value,
          IppCommandErrorType.Standard,
          null);
      }
      public static IppCommand CreateGetFileListCommand(string folderPath) {
        return new IppCommand(
          "MOS;GET_PATH_CONTENT",
          "PATH=" + folderPath,
          IppCommandResultType.Done,
          IppCommandErrorType.None,
          null);
      }
      public static IppCommand CreateGetComBufSize() {
        return new IppCommand(
          "MOS;GET_COM_BUF_SIZE",
          null,
          IppCommandResultType.Value,
          IppCommandErrorType.None,
          null);
      }
      /// <summary>
      /// The block size is written in decimal, so file id "3" with 512 gives
      /// "FILE_ID=3;BLOCK_SIZE=512".
      /// </summary>
      public static IppCommand CreateFileReadCommand(string fileId, int blockSize) {
        return new IppCommand(
          "MOS;FILE_READ",
          "FILE_ID=" + fileId +
            ";BLOCK_SIZE=" + blockSize.ToString(),
          IppCommandResultType.Value,
          IppCommandErrorType.Standard,
          null);
      }
      /// <summary>
      /// The bytes are turned into text by IppPackageHelper.ConvertByteListToText and placed last
      /// under BYTES, after the file id and the decimal data type.
      /// </summary>
      public static IppCommand CreateFileWriteCommand(string fileId, int dataType, IList<byte> data) {
        return new IppCommand(
          "MOS;FILE_WRITE",
          "FILE_ID=" + fileId +
            ";DATA_TYPE=" + dataType.ToString() +
            ";BYTES=" + IppPackageHelper.ConvertByteListToText(data),
          IppCommandResultType.Done,
          IppCommandErrorType.Standard,
          null);
      }
      /// <summary>
      /// The folder name is joined to the base with Paths.Combine. Paths.TEMP_PATH with "xmlout"
      /// gives "FULLPATH=.\__MOS__\temp\xmlout".
      /// </summary>
      public static IppCommand CreateCreateDirectoryCommand(string basePath, string folderName) {
        return new IppCommand(
          "MOS;MD",
          "FULLPATH=" + Paths.Combine(basePath, folderName),
          IppCommandResultType.Done,
          IppCommandErrorType.Standard,
          null);
      }
      /// <summary>
      /// Both directory removals take a PATH key, while file removal and directory creation use
      /// FULLPATH.
      /// </summary>
      public static IppCommand CreateDeleteDirectoryAllCommand(string folderPath) {
        return new IppCommand(
          "MOS;RD_ALL",
          "PATH=" + folderPath,
          IppCommandResultType.Done,
          IppCommandErrorType.Standard,
          null);
      }
      public static IppCommand CreateDeleteDirectoryCommand(string folderPath) {
        return new IppCommand(
          "MOS;RD",
          "PATH=" + folderPath,
          IppCommandResultType.Done,
          IppCommandErrorType.Standard,
          null);
      }
      public static IppCommand CreateDeleteFileCommand(string fileNamePath) {
        return new IppCommand(
          "MOS;RM",
          "FULLPATH=" + fileNamePath,
          IppCommandResultType.Done,
          IppCommandErrorType.Standard,
          null);
      }
      
      /// <summary>
      /// This is the only command whose result type and error type are both None, and it sends an
      /// empty parameter string rather than null.
      /// </summary>
      public static IppCommand CreateDisableDebugOutputCommand() {
        return new IppCommand(
          "NO_ER_MSG",
          string.Empty,
          IppCommandResultType.None,
          IppCommandErrorType.None,
          null);
      }

      /// <summary>
      /// "DU" names the menu to enter. The predicate accepts only a reply line that is exactly
      /// "MENU_ENTERED".
      /// </summary>
      public static IppCommand CreateEnterDownloadUploadMenuCommand() {
        return new IppCommand(
          "ENTER",
          "DU",
          IppCommandResultType.Done,
          IppCommandErrorType.Standard,
          line => line == "MENU_ENTERED");
      }

      public static IppCommand CreateProjectPrepareCommand(string workspaceName) {
        return new IppCommand(
          "DU;PROJECT_PREPARE",
          "PROJECT_NAME=" + workspaceName,
          IppCommandResultType.Done,
          IppCommandErrorType.Standard,
          null);
      }
      /// <summary>
      /// The command name equals Tags.DATA_FROM_FILE_PATH, so replies can be matched against that
      /// tag.
      /// </summary>
      public static IppCommand CreateDataFromFilePathCommand() {
        return new IppCommand(
          "DU;DATA_FROM_FILE_PATH",
          "UI",
          IppCommandResultType.Value,
          IppCommandErrorType.Standard,
          null);
      }
      /// <summary>
      /// The command name equals Tags.PV_MODULES_FILE_PATH, and a list of values is expected back.
      /// </summary>
      public static IppCommand CreatePvModulesFilePathCommand() {
        return new IppCommand(
          "PV_MODULES_FILE_PATH",
          "ui",
          IppCommandResultType.ValuesList,
          IppCommandErrorType.Standard,
          null);
      }

      /// <summary>
      /// Both null and empty keys throw ArgumentNullException. Every occurrence of
      /// ConstStrings.SDK_UNREGISTERED_LICENSE_VERSION is removed, and the rest is split on ';'.
      /// The second piece is used when there are several pieces, otherwise the whole string:
      /// "a;b;c" sends "LICENSE=b", "abc" sends "LICENSE=abc", and "a;" sends an empty licence.
      /// </summary>
      public static IppCommand CreateUploadLicenseCommand(string licenseKey) {
        if (string.IsNullOrEmpty(licenseKey))
          throw new ArgumentNullException("licenseKey");

        string[] licenseKeyParts = licenseKey.Replace(ConstStrings.SDK_UNREGISTERED_LICENSE_VERSION, string.Empty).Split(';');
        string licenseText = licenseKeyParts.Length > 1 ? licenseKeyParts[1] : licenseKeyParts[0];
        return new IppCommand(
          "DU;ADD_LICENSE",
          "LICENSE=" + licenseText,
          IppCommandResultType.Done,
          IppCommandErrorType.Standard,
          null);
      }
      
      /// <summary>
      /// The invariant culture keeps the month abbreviation in English whatever the host locale.
      /// The text is the day without a leading zero, a three-letter month, a four-digit year, two
      /// spaces, then 24-hour hours and minutes.
      /// </summary>
      public static IppCommand CreateSetDateTimeOnTheInstrumentCommand(DateTime dtm) {
        return new IppCommand(
          "DU;SET_DATE_TIME",
          "DATE_TIME=" + dtm.ToString("d MMM yyyy  HH:mm", System.Globalization.CultureInfo.InvariantCulture),
          IppCommandResultType.Done,
          IppCommandErrorType.Standard,
          null);
      }
      public static IppCommand CreateSetCalibrationDateTimeOnTheInstrumentCommand() {
        return new IppCommand(
          "DU;SET_CALIBRATION_DATE_TIME",
          null,
          IppCommandResultType.None,
          IppCommandErrorType.Standard,
          null);
      }
      /// <summary>
      /// The month count is written as a plain number, so 12 sends "TIME=12". Errors use the None
      /// style, and completion is recognised by a "DONE" line.
      /// </summary>
      public static IppCommand CreateSetCalibrationPeriodCommand(int months) {
        return new IppCommand(
          "DU;SET_CALIBRATION_PERIOD",
          string.Format("TIME={0}", months),
          IppCommandResultType.Done,
          IppCommandErrorType.None,
          line => line == "DONE");
      }
      /// <summary>
      /// When the helper reports a failed conversion, the command is still built, with an empty
      /// TEXT value instead of throwing.
      /// </summary>
      public static IppCommand CreateSetCalibrationReminderTextCommand(string text) {
        string convertedText;
        if (!IppPackageHelper.TryConvertTextToHexCodedUtf8(text, out convertedText))
          convertedText = string.Empty;

        return new IppCommand(
          "DU;SET_CALIBRATION_REMINDER_TEXT",
          "TEXT=" + convertedText,
          IppCommandResultType.Done,
          IppCommandErrorType.None,
          line => line == "DONE");
      }
      /// <summary>
      /// The boolean is sent as a number, so true gives "STATUS=1" and false gives "STATUS=0".
      /// </summary>
      public static IppCommand CreateSetCalibrationReminderCommand(bool enable) {
        int code = enable ? 1 : 0;
        return new IppCommand(
          "DU;SET_CALIBRATION_REMINDER",
          string.Format(@"STATUS={0}", code),
          IppCommandResultType.Done,
          IppCommandErrorType.None,
          line => line == "DONE"
        );
      }
      public static IppCommand CreateGetCalibrationReminderStatusCommand() {
        return new IppCommand(
          "DU;GET_CALIBRATION_REMINDER_STATUS",
          string.Empty,
          IppCommandResultType.ValuesList,
          IppCommandErrorType.Standard,
          null);
      }
      /// <summary>
      /// The result type is Done, yet the predicate accepts only a "SER" line.
      /// </summary>
      public static IppCommand CreateSetCalibrationReminderTestCommand() {
        return new IppCommand(
          "DU;SET_CALIBRATION_REMINDER_TEST",
          string.Empty,
          IppCommandResultType.Done,
          IppCommandErrorType.None,
          line => line == "SER");
      }
      
      /// <summary>
      /// The position is written in decimal, so 2 sends "POSITION=2". The set-active command below
      /// uses the same format.
      /// </summary>
      public static IppCommand CreateRemoveLicenseCommand(int possition) {
        return new IppCommand(
          "DU;REMOVE_LICENCE",
          string.Format("POSITION={0}", possition),
          IppCommandResultType.Done,
          IppCommandErrorType.Standard,
          null);
      }
      public static IppCommand CreateSetActiveLicenceCommand(int possition) {
        return new IppCommand(
          "DU;SET_ACTIVE_LICENCE",
          string.Format("POSITION={0}", possition),
          IppCommandResultType.Done,
          IppCommandErrorType.Standard,
          null);
      }

    }
    /// <summary>
    /// Exact reply lines that other code compares instrument output against.
    /// </summary>
    public static class Replies {
      public const string OPERATION_COMPLETE_DONE_TEXT = "DONE";
      public const string OPERATION_COMPLETE_SER_TEXT = "SER";
      public const string MENU_ENTERED_TEXT = "DU;MENU_ENTERED";
      public const string ERROR_TEXT = "ERROR";
      public const string CR_ERROR_TEXT = "CR;ERROR";
      public const string OPERATION_COMPLETE_CR_DONE_TEXT = "CR;DONE";

      /// <summary>
      /// Holds three entries: "MENU_FOUND" plus the SER and DONE completion texts.
      /// </summary>
      public static readonly IReadOnlyCollection<string> END_OF_COMMUNICATION_TEXTS =
        new string[] { "MENU_FOUND", OPERATION_COMPLETE_SER_TEXT, OPERATION_COMPLETE_DONE_TEXT };
    }
    /// <summary>
    /// Static readonly fields are set in textual order, so TEMP_PATH must stay above the two paths
    /// built from it; otherwise they would combine a null part and Path.Combine would throw.
    /// Path.Combine also drops every part before a later part that is rooted. After that, each
    /// non-overlapping pair of backslashes becomes one, so ".\__MOS__" and "temp" give
    /// ".\__MOS__\temp" on any host.
    /// </summary>
    public static class Paths {
      public const string MOS_PATH = @".\__MOS__";
      public static readonly string PROJECTS_PATH = Combine(MOS_PATH, "proj");
      public static readonly string TEMP_PATH = Combine(MOS_PATH, "temp");
      public static readonly string EXPORT_PROJECT_PATH = Combine(TEMP_PATH, "xmlout");
      public static readonly string IMPORT_PROJECT_PATH = Combine(TEMP_PATH, "xmlin");
      /// <summary>Joins instrument path parts with the instrument's '\', whatever the host's separator.</summary>
      public static string Combine(params string[] parts) => Path.Combine(parts).Replace('/', '\\').Replace(@"\\", @"\");
    }
    public static class Defaults {
      public const int BLUETOOTH_LAG = 1250;
    }
    /// <summary>
    /// The factories above write '=' and ';' as literals, so changing these characters does not
    /// change the parameter text they build.
    /// </summary>
    public static class Delimiters {
      public const char NAME_ASSIGMENT_CHAR = '=';
      public const char PARAMETER_DELIMITER_CHAR = ';';
    }
    /// <summary>
    /// The extension keeps its leading dot, so it can be appended straight to a name such as
    /// PROJECT_FILE_DEFAULT_NAME.
    /// </summary>
    public static class Information {
      public const string PROJECT_FILE_DEFAULT_NAME = @"DataSource";
      public const string PROJECT_FILE_EXTENSION = @".padf";
      public const string AUTOTEST_PICTURES_DIRECTORY = @"a_picts";
      public const string DOCUMENT_DIRECTORY = @"doc";
      public const string CUSTOMLIST_FILE_NAME = @"dataFromFile.bin";
    }
    /// <summary>
    /// FOLDER_CHAR and FILE_CHAR share the value 'F', so they cannot both be case labels of one
    /// switch. COM_BUF_SIZE_TEXT already contains the ';' parameter delimiter.
    /// </summary>
    public static class Tags {
      public const string DATA_TEXT = "DATA";
      public const string PROJECT_TEXT = "PROJECT";
      public const string AUTOTEST_TEXT = "AUTOTEST";
      public const string PROGRESS_TEXT = "PROGRESS";
      public const string OUTPUT_FILE_TEXT = "OUTFILE";
      public const string FILE_ID_TEXT = "FILEID";
      public const string SIZE_TEXT = "SIZE";
      public const string COM_BUF_SIZE_TEXT = "COM_BUF_SIZE;R";
      public const string FILE_DATA_TEXT = "FILEDATA";
      public const string DATA_FROM_FILE_PATH = "DU;DATA_FROM_FILE_PATH";
      public const string PV_MODULES_FILE_PATH = "PV_MODULES_FILE_PATH";      
      public const string MAX_MODULES = "MAX_MODULES";

      public const char PROJECT_CHAR = 'P';
      public const char FOLDER_CHAR = 'F';
      public const char ERROR_CHAR = 'E';
      public const char FILE_CHAR = 'F';
      public const char DIRECTORY_CHAR = 'D';
      public const char READ_SIZE_CHAR = 'R';
    }
    #endregion
  }
}
