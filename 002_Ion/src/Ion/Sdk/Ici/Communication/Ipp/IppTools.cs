/*
 * Wraps the instrument's IPP command protocol in file, folder, project, autotest and
 * instrument-info operations that each return an IppCommandResult carrying cancel and error flags,
 * an error number and a value. Every operation builds a command through IppUtility.Commands and
 * passes it to SendCommand, which sends one UTF-8 request package and then reads response packages
 * until the command's result type says the reply is complete. File transfers chain calls in a
 * fixed order: query the communication buffer size, open the file to get a file id, read or write
 * in blocks, then close, with a best-effort close on each failure path after the open. Directory
 * transfers build on GetFileList, DownloadFile and UploadFile and merge per-file progress into one
 * overall percentage. Failures in the link or in parsing surface as
 * InstrumentChannelCommunicationException, while protocol-level refusals come back as WasError
 * with the instrument's error number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading.Tasks;
using Ion.Sdk.Ici.Properties;
using Ion.Sdk.Ipp;
using static Ion.Sdk.Ici.Channel;

namespace Ion.Sdk.Ici.Communication.Ipp
{
    /// <summary>
    /// Stateless helpers: the only shared things are the IppConnection each caller passes in and
    /// the static Debugger reached through the using static import of Channel, which is
    /// null-checked before every log call so that logging is skipped when it is not set.
    /// </summary>
    internal static class IppTools
    {
        #region Private Methods

        /// <summary>
        /// Maps an encoding to the numeric data type sent in write commands: Utf8 is 1, Base64 is 2
        /// and Hex is 3; any other value throws a plain Exception.
        /// </summary>
        private static int GetDataType(DataIppPackage.Encoding encoding)
        {
            if (encoding == DataIppPackage.Encoding.Utf8)
                return 1;

            if (encoding == DataIppPackage.Encoding.Base64)
                return 2;

            if (encoding == DataIppPackage.Encoding.Hex)
                return 3;

            throw new Exception(null);
        }

        /// <summary>
        /// Inverse of GetDataType, used on the digit that ends a data tag in a read response; a
        /// digit other than 1, 2 or 3 throws, and DownloadFile turns that into a communication
        /// failure after closing the file.
        /// </summary>
        private static DataIppPackage.Encoding GetEncoding(int dataType)
        {
            if (dataType == 1)
                return DataIppPackage.Encoding.Utf8;

            if (dataType == 2)
                return DataIppPackage.Encoding.Base64;

            if (dataType == 3)
                return DataIppPackage.Encoding.Hex;

            throw new Exception(null);
        }

        /// <summary>
        /// Returns a new encoder instance for the encoding, so no encoder state is shared between
        /// blocks or calls.
        /// </summary>
        private static DataIppPackage.IEncoder GetEncoder(DataIppPackage.Encoding encoding)
        {
            if (encoding == DataIppPackage.Encoding.Utf8)
                return new DataIppPackage.Utf8Encoder();

            if (encoding == DataIppPackage.Encoding.Base64)
                return new DataIppPackage.Base64Encoder();

            if (encoding == DataIppPackage.Encoding.Hex)
                return new DataIppPackage.HexEncoder();

            throw new Exception(null);
        }

        /// <summary>
        /// Halves the packet size the connection recommends to get the raw byte count of one read
        /// or write block, with integer division dropping any remainder: 1024 gives 512 and 1025
        /// also gives 512.
        /// </summary>
        private static int GetCorrectBlockSize(int requestedSize)
        {
            return requestedSize / 2;
        }

        /// <summary>
        /// Resolves relativePath under rootFolder and throws
        /// InstrumentChannelCommunicationException if the result would land outside it, so names
        /// coming from the instrument cannot place local files elsewhere.
        /// </summary>
        private static string GetPathInsideFolder(string rootFolder, string relativePath)
        {
            var root = Path.GetFullPath(rootFolder);
            // The trailing separator makes the prefix test match whole folder names only: for root
            // C:\out a resolved path C:\outside does not start with C:\out\ and is rejected.
            var rootWithSeparator = root.EndsWith(Path.DirectorySeparatorChar.ToString()) ? root : root + Path.DirectorySeparatorChar;
            // Backslashes from instrument paths become the platform separator before combining,
            // and GetFullPath resolves any ".." segments; with root C:\out, "..\x" resolves to
            // C:\x and fails the test below, and an absolute relativePath replaces the root in
            // Path.Combine and is rejected the same way unless it lies under the root.
            var fullPath = Path.GetFullPath(Path.Combine(root, relativePath.Replace('\\', Path.DirectorySeparatorChar)));

            // The comparison ignores case, and a path equal to the root itself is accepted as well
            // as anything beneath it.
            if (!fullPath.StartsWith(rootWithSeparator, StringComparison.OrdinalIgnoreCase) && !string.Equals(fullPath, root, StringComparison.OrdinalIgnoreCase))
                throw new InstrumentChannelCommunicationException();

            return fullPath;
        }

        /// <summary>
        /// Best-effort close used on failure paths: it sends the close command without cancel or
        /// progress callbacks, ignores the result, and swallows every exception so the caller's own
        /// error or exception is what propagates.
        /// </summary>
        private static void TryToCloseFile(Ion.Sdk.Ipp.IppConnection ippConnection, string fileId)
        {
            try
            {
                var command = IppUtility.Commands.CreateFileCloseCommand(fileId);
                _ = SendCommand(ippConnection, command, null, null);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Asks the instrument for its communication buffer size, which DownloadFile and UploadFile
        /// feed to the connection to size their blocks.
        /// </summary>
        private static IppCommandResult<int> GetComBufSize(IppConnection ippConnection, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod)
        {
            int comBufSize;
            var command = IppUtility.Commands.CreateGetComBufSize();
            var result = SendCommand(ippConnection, command, shouldCancelMethod, reportProgressMethod);

            // On cancel or error the size is 0 and only the flags and error number are meaningful.
            if (result.WasCanceled || result.WasError)
                return new IppCommandResult<int>(result.WasCanceled, result.WasError, result.ErrorNumber, default(int));

            // The size is the first tagged value with the Value tag; a missing tag throws and a
            // non-integer value is wrapped into the same exception type.
            var singleValue = result.Value.FirstOrDefault(tv => tv.Tag == IIppToken.Value);

            if (singleValue is null)
                throw new InstrumentChannelCommunicationException();

            try
            {
                comBufSize = int.Parse(singleValue.Value);
            }
            catch (Exception e)
            {
                throw new InstrumentChannelCommunicationException(e);
            }

            return new IppCommandResult<int>(result.WasCanceled, result.WasError, result.ErrorNumber, comBufSize);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Opens a file on the instrument for reading or, when forWriting is set, for writing, and
        /// returns the file id that the size, read, write and close commands expect.
        /// </summary>
        public static IppCommandResult<string> OpenFile(IppConnection ippConnection, string fullPath, bool forWriting, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod)
        {
            var command = IppUtility.Commands.CreateFileOpenCommand(fullPath, forWriting);
            var result = SendCommand(ippConnection, command, shouldCancelMethod, reportProgressMethod);

            // On cancel or error Value holds a localized failure message rather than a file id, so
            // callers must test the flags before using Value as an id.
            if (result.WasCanceled || result.WasError)
                return new IppCommandResult<string>(result.WasCanceled, result.WasError, result.ErrorNumber, Resources.Com_CommandOpenFileRet_Failed);

            var valueTag = result.Value.FirstOrDefault(tv => tv.Tag == IIppToken.Value);

            if (valueTag is null)
                throw new InstrumentChannelCommunicationException();

            var returnValue = valueTag.Value;

            return new IppCommandResult<string>(result.WasCanceled, result.WasError, result.ErrorNumber, returnValue);
        }

        /// <summary>
        /// Sends the command without waiting for the result to be checked or any callbacks; its
        /// result is discarded.
        /// </summary>
        public static void DisableDebugMessages(IppConnection ippConnection)
        {
            var command = IppUtility.Commands.CreateDisableDebugOutputCommand();
            _ = SendCommand(ippConnection, command, null, null);
        }

        /// <summary>
        /// The caller owns the returned open connection and must dispose it;
        /// EstablishAndUseIppCommunication is the variant that disposes for you.
        /// </summary>
        public static IppConnection CreateAndOpenIppConnection(IIppLink ippLink, ChannelAddress connectionSettings)
        {
            var result = new IppConnection(ippLink, connectionSettings.BoardId, connectionSettings.PortId, connectionSettings.SlotIndex);
            result.Open();
            return result;
        }

        /// <summary>
        /// Runs useMethod on the connection and normalises failures: the five exception types
        /// caught first are rethrown unchanged so callers can react to cancellation, communication,
        /// instrument, region and licence problems, and anything else is wrapped into
        /// InstrumentChannelCommunicationException.
        /// </summary>
        public static async Task<T> UseIppCommunication<T>(this IppConnection ippConnection, Func<IppConnection, Task<T>> useMethod)
        {
            try
            {
                return await useMethod.Invoke(ippConnection);
            }
            catch (WorkerProgressCanceledException e)
            {
                throw e;
            }
            catch (InstrumentChannelCommunicationException e)
            {
                throw e;
            }
            catch (UnsupportedInstrumentException e)
            {
                throw e;
            }
            catch (UnsupportedRegionException e)
            {
                throw e;
            }
            catch (MissingLicenseException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new InstrumentChannelCommunicationException(e);
            }
        }

        /// <summary>
        /// Synchronous form: the delegate runs inside the async overload's try block, so its
        /// exceptions get the same filtering, and the call blocks until the completed task's result
        /// or exception is available.
        /// </summary>
        public static T UseIppCommunication<T>(this IppConnection ippConnection, Func<IppConnection, T> useMethod)
            => UseIppCommunication(ippConnection, connection => Task.FromResult(useMethod(connection))).GetAwaiter().GetResult();

        /// <summary>
        /// Opens a new connection for the given board, port and slot, by default disables the
        /// instrument's debug output, runs useMethod, and disposes the connection when useMethod
        /// returns or throws.
        /// </summary>
        public static T EstablishAndUseIppCommunication<T>(IIppLink ippLink, ChannelAddress connectionSettings, Func<IppConnection, T> useMethod, bool disableDebugMessages = true)
        {
            try
            {
                // The using declaration disposes the connection on every exit from the try block,
                // including when Open or DisableDebugMessages throws.
                using var ippConnection = new IppConnection(ippLink, connectionSettings.BoardId, connectionSettings.PortId, connectionSettings.SlotIndex);
                ippConnection.Open();

                if (disableDebugMessages)
                    DisableDebugMessages(ippConnection);

                return useMethod(ippConnection);
            }
            catch (WorkerProgressCanceledException e)
            {
                throw e;
            }
            catch (InstrumentChannelCommunicationException e)
            {
                throw e;
            }
            catch (UnsupportedInstrumentException e)
            {
                throw e;
            }
            catch (UnsupportedRegionException e)
            {
                throw e;
            }
            catch (MissingLicenseException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new InstrumentChannelCommunicationException(e);
            }
        }

        /// <summary>
        /// Central request/response exchange: one request package goes out, then response packages
        /// are read one at a time until the command's result type or error type ends the exchange,
        /// cancellation is requested, or a receive fails. Each response's tagged values are
        /// collected and returned with the cancel and error flags and the instrument's error
        /// number.
        /// </summary>
        public static IppCommandResult<IEnumerable<TaggedValue>> SendCommand(IppConnection ippConnection, IppCommand command, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod = null, int? timeout = null)
        {
            try
            {
                var wasCanceled = false;
                var wasError = false;
                var errorType = 0;
                var returnValue = new List<TaggedValue>();
                // Highest progress value reported so far, used to keep reported progress from
                // going backwards.
                var currentReportedProgress = 0;

                var requestString = command.Serialize();
                Debugger?.Info($"   > IPP: {requestString}");
                // The request is always sent as a standard UTF-8 package; its runtime type is
                // later used to pick which incoming packages are responses.
                var requestPackage = IppPackageHelper.CreateStandardPackage(requestString, DataIppPackage.Encoding.Utf8);

                if (ippConnection.SendPackage(requestPackage) != IppConnection.SendResult.Ok)
                    throw new InstrumentChannelCommunicationException(null);

                // Commands with result type None return an empty, successful result immediately
                // and no response is read.
                if (command.ResultType == IppCommandResultType.None)
                    return new IppCommandResult<IEnumerable<TaggedValue>>(false, false, 0, returnValue);

                IIppPackage responsePackage = null;

                while (true)
                {
                    // Cancellation is checked only before each receive, so a receive that is
                    // already waiting still completes or times out first; a canceled result keeps
                    // whatever values were collected so far.
                    if (shouldCancelMethod != null)
                    {
                        if (shouldCancelMethod())
                        {
                            wasCanceled = true;
                            break;
                        }
                    }

                    // Without a timeout the connection's own default receive overload is used; any
                    // receive result other than Ok aborts the exchange with an exception.
                    var receiveResult = timeout.HasValue ? ippConnection.ReceivePackage(out responsePackage, timeout.Value) : ippConnection.ReceivePackage(out responsePackage);

                    if (receiveResult != IppConnection.ReceiveResult.Ok)
                        throw new InstrumentChannelCommunicationException(null);

                    // Packages of a different type than the request are logged and skipped, and
                    // the loop goes on reading.
                    if (responsePackage.GetType() != requestPackage.GetType())
                        Debugger?.Info($"   < IPP: Skipping : Package type: {responsePackage.GetType().Name}");
                    else
                    {
                        var responseString = IppPackageHelper.ConvertByteListToText(responsePackage.GetContent()).Trim();

                        Debugger?.Info($"   < IPP: {responseString}");

                        // Error detection applies only to commands with the Standard error type;
                        // others never set WasError here and see error-looking lines as ordinary
                        // responses.
                        if (command.ErrorType == IppCommandErrorType.Standard)
                        {
                            // The invalid-data prefix is tested first, so a response that matches
                            // both prefixes counts under it; the text after the prefix is parsed
                            // as the error number, which stays 0 if it is not an integer.
                            if (responseString.StartsWith(IIppToken.ErrInvalidDataPrefix))
                            {
                                wasError = true;

                                if (int.TryParse(responseString.Remove(0, IIppToken.ErrInvalidDataPrefix.Length), out int result))
                                    errorType = result;

                                break;
                            }
                            else if (responseString.StartsWith(IIppToken.ErrPrefix))
                            {
                                wasError = true;

                                if (int.TryParse(responseString.Remove(0, IIppToken.ErrPrefix.Length), out int result))
                                    errorType = result;

                                break;
                            }
                        }

                        // Done commands accumulate every response line until the Done token, which
                        // itself is not added to the result.
                        if (command.ResultType == IppCommandResultType.Done)
                        {
                            if (responseString == IIppToken.Done)
                                break;

                            var tag = TaggedValue.Deserialize(responseString);

                            // Progress lines are never added to the result; without a reporter
                            // they are simply dropped.
                            if (tag.Tag == IIppToken.ProgressGraphTag)
                            {
                                if (!(reportProgressMethod is null))
                                {
                                    // A non-integer progress value throws here and reaches the
                                    // caller wrapped in InstrumentChannelCommunicationException.
                                    var currentValue = int.Parse(tag.Value);

                                    // Progress only rises and is capped at 100: after 40, a
                                    // reported 30 is passed on as 40, and 120 is passed on as 100.
                                    if (currentValue < currentReportedProgress)
                                        currentValue = currentReportedProgress;

                                    if (currentValue > 100)
                                        currentValue = 100;

                                    currentReportedProgress = currentValue;

                                    reportProgressMethod(currentValue);
                                }
                            }
                            else
                            {
                                returnValue.Add(tag);
                            }
                        }
                        else if (command.ResultType == IppCommandResultType.Ser)
                        {
                            // Ser commands collect lines until one tagged Ser with the LastSer
                            // value; that terminator line is not returned.
                            var value = TaggedValue.Deserialize(responseString);

                            if ((value.Tag == IIppToken.Ser) && (value.Value == IIppToken.LastSer))
                                break;
                            else
                                returnValue.Add(value);
                        }
                        else if (command.ResultType == IppCommandResultType.Value)
                        {
                            // Value commands end after the first matching response and return that
                            // single tagged value.
                            var value = TaggedValue.Deserialize(responseString);
                            returnValue.Add(value);
                            break;
                        }
                        else if (command.ResultType == IppCommandResultType.ValuesList)
                        {
                            // ValuesList commands also end after one response, which is split into
                            // several tagged values.
                            returnValue.AddRange(TaggedValue.DeserializeValues(responseString));
                            break;
                        }
                        else if (command.ResultType == IppCommandResultType.Custom)
                        {
                            // Custom commands stop when their handler returns true; with no
                            // handler, or with a result type none of these branches handles, the
                            // loop ends only by cancellation or a receive failure.
                            if (!(command.CustomHandler is null))
                            {
                                if (command.CustomHandler(responseString))
                                    break;
                            }
                        }
                    }
                }

                return new IppCommandResult<IEnumerable<TaggedValue>>(wasCanceled, wasError, errorType, returnValue);
            }
            catch (InstrumentChannelCommunicationException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new InstrumentChannelCommunicationException(e);
            }
        }

        /// <summary>
        /// Gets a file's size by opening it for reading, querying the size by file id, and closing
        /// it again; cancellation and progress apply to each of the three commands.
        /// </summary>
        public static IppCommandResult<long> GetFileSize(IppConnection ippConnection, string fullPath, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod)
        {
            long length = 0;
            var result = OpenFile(ippConnection, fullPath, false, shouldCancelMethod, reportProgressMethod);

            // When the open fails nothing is left open, so no close is attempted and the size is
            // 0.
            if ((result.WasCanceled) || (result.WasError))
                return new IppCommandResult<long>(result.WasCanceled, result.WasError, result.ErrorNumber, length);

            var fileId = result.Value;
            var command = IppUtility.Commands.CreateGetFileSizeCommand(fileId);
            var commandResult = SendCommand(ippConnection, command, shouldCancelMethod, reportProgressMethod);

            if ((commandResult.WasCanceled) || (commandResult.WasError))
            {
                TryToCloseFile(ippConnection, fileId);
                return new IppCommandResult<long>(commandResult.WasCanceled, commandResult.WasError, commandResult.ErrorNumber, length);
            }

            // The size is the first Value-tagged entry, parsed as a long; a missing tag or
            // unparsable value closes the file and throws.
            var lengthString = commandResult.Value.FirstOrDefault(tv => tv.Tag == IIppToken.Value);

            if (lengthString is null)
            {
                TryToCloseFile(ippConnection, fileId);
                throw new InstrumentChannelCommunicationException(null);
            }

            try
            {
                length = long.Parse(lengthString.Value);
            }
            catch (Exception e)
            {
                TryToCloseFile(ippConnection, fileId);
                throw new InstrumentChannelCommunicationException(e);
            }

            command = IppUtility.Commands.CreateFileCloseCommand(fileId);
            commandResult = SendCommand(ippConnection, command, shouldCancelMethod, reportProgressMethod);

            // If the close itself fails or is canceled, a second close is attempted without
            // callbacks, and the already parsed length is returned with the close's flags.
            if ((commandResult.WasCanceled) || (commandResult.WasError))
            {
                TryToCloseFile(ippConnection, fileId);
                return new IppCommandResult<long>(commandResult.WasCanceled, commandResult.WasError, commandResult.ErrorNumber, length);
            }

            return new IppCommandResult<long>(false, false, 0, length);
        }

        /// <summary>
        /// Lists a folder on the instrument, one entry per F (file) or D (directory) tag, and
        /// optionally descends into subfolders; other tags are ignored. File entries carry their
        /// size, which costs one GetFileSize exchange (open, size, close) per file.
        /// </summary>
        public static IppCommandResult<IEnumerable<IppFileInfo>> GetFileList(IppConnection ippConnection, string folderPath, bool scanRecursively, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod = null, Func<string, bool> filter = null)
        {
            List<IppFileInfo> fileInfos = new List<IppFileInfo>();

            // Trailing backslashes are trimmed only for the command; the untrimmed folderPath is
            // what is combined with names and stored in the entries.
            var command = IppUtility.Commands.CreateGetFileListCommand(folderPath.TrimEnd('\\'));
            var commandResult = SendCommand(ippConnection, command, shouldCancelMethod, reportProgressMethod);

            if ((commandResult.WasCanceled) || (commandResult.WasError))
                return new IppCommandResult<IEnumerable<IppFileInfo>>(commandResult.WasCanceled, commandResult.WasError, commandResult.ErrorNumber, new IppFileInfo[0]);

            foreach (var responseTagValue in commandResult.Value)
            {
                if (!(shouldCancelMethod is null))
                {
                    // Cancellation here returns the entries gathered so far with WasCanceled set,
                    // while errors below return an empty array.
                    if (shouldCancelMethod())
                        return new IppCommandResult<IEnumerable<IppFileInfo>>(true, false, 0, fileInfos);
                }

                if (responseTagValue.Tag == "F")
                {
                    var returnedFilePath = IppUtility.Paths.Combine(folderPath, responseTagValue.Value);

                    // The filter sees the combined full path and applies only to files;
                    // directories are always listed and, when recursing, always entered.
                    if ((filter is null) || (filter(returnedFilePath)))
                    {
                        var fileLength = GetFileSize(ippConnection, returnedFilePath, shouldCancelMethod, reportProgressMethod);

                        if ((fileLength.WasCanceled) || (fileLength.WasError))
                            return new IppCommandResult<IEnumerable<IppFileInfo>>(fileLength.WasCanceled, fileLength.WasError, fileLength.ErrorNumber, new IppFileInfo[0]);

                        fileInfos.Add(new IppFileInfo(responseTagValue.Value, folderPath, IppFileType.File, fileLength.Value));
                    }
                }
                else if (responseTagValue.Tag == "D")
                {
                    // Each directory entry is added before its contents, so parents precede
                    // children in the list; directory sizes are 0.
                    fileInfos.Add(new IppFileInfo(responseTagValue.Value, folderPath, IppFileType.Directory, 0));

                    var dirPath = IppUtility.Paths.Combine(folderPath, responseTagValue.Value);

                    if (scanRecursively)
                    {
                        // Recursion passes the same callbacks and filter, and a cancel or error
                        // anywhere below discards the whole listing.
                        var directoryFileInfos = GetFileList(ippConnection, dirPath, true, shouldCancelMethod, reportProgressMethod, filter);

                        if ((directoryFileInfos.WasCanceled) || (directoryFileInfos.WasError))
                            return new IppCommandResult<IEnumerable<IppFileInfo>>(directoryFileInfos.WasCanceled, directoryFileInfos.WasError, directoryFileInfos.ErrorNumber, new IppFileInfo[0]);

                        fileInfos.AddRange(directoryFileInfos.Value);
                    }
                }
            }

            return new IppCommandResult<IEnumerable<IppFileInfo>>(false, false, 0, fileInfos);
        }

        /// <summary>
        /// Asks the instrument for a file path, then gets that file's size and returns it as an
        /// IppFileInfo split into name and folder.
        /// </summary>
        public static IppCommandResult<IppFileInfo> GetDataFromFileFile(IppConnection ippConnection, Func<bool> shouldCancelMethod)
        {
            string filePathAndName;

            var command = IppUtility.Commands.CreateDataFromFilePathCommand();
            var commandResult = SendCommand(ippConnection, command, shouldCancelMethod, null);

            if ((commandResult.WasCanceled) || (commandResult.WasError))
                return new IppCommandResult<IppFileInfo>(commandResult.WasCanceled, commandResult.WasError, commandResult.ErrorNumber, null);

            // A missing Value tag yields an empty path, which is still passed on to GetFileSize.
            var v = (commandResult.Value.FirstOrDefault(v => v.Tag == IIppToken.Value)?.Value ?? string.Empty);

            // Doubled backslashes in the reply are collapsed, so Data\\run.dat becomes
            // Data\run.dat.
            filePathAndName = v.Replace(@"\\", @"\");

            var getFileSize = GetFileSize(ippConnection, filePathAndName, shouldCancelMethod, null);
            // The file info is built either when the size query succeeded or when its error number
            // is 9, even if the flags are set; the size then is whatever GetFileSize returned,
            // which is 0 if the open or size query failed.
            if ((!(getFileSize.WasCanceled || (getFileSize.WasError)) || getFileSize.ErrorNumber == 9))
            {
                // The text after the last backslash is the name and the folder is the path with
                // that name removed: C:\Data\run.dat gives run.dat in folder C:\Data\, and the
                // result's flags are cleared.
                var directories = filePathAndName.Split('\\');

                return new IppCommandResult<IppFileInfo>(false, false, 0, new IppFileInfo(directories.Last(), filePathAndName.Replace(directories.Last(), ""), IppFileType.File, getFileSize.Value));
            }
            else
            {
                return new IppCommandResult<IppFileInfo>(getFileSize.WasCanceled, getFileSize.WasError, getFileSize.ErrorNumber, null);
            }
        }

        /// <summary>
        ///     Returns : a file pointing to the PV modules file, and the maximum number of PV modules the instrument takes
        /// </summary>
        /// <param name="ippConnection"></param>
        /// <param name="shouldCancelMethod"></param>
        /// <returns></returns>
        public static IppCommandResult<(IppFileInfo, int)> GetPvModulesFile(IppConnection ippConnection, Func<bool> shouldCancelMethod)
        {
            // Filled in two steps below: the file info first, then the module count, which stays 0
            // unless parsed.
            var Result = default((IppFileInfo, int));

            var command = IppUtility.Commands.CreatePvModulesFilePathCommand();
            var commandResult = SendCommand(ippConnection, command, shouldCancelMethod, null);

            if ((commandResult.WasCanceled) || (commandResult.WasError))
                return new IppCommandResult<(IppFileInfo, int)>(commandResult.WasCanceled, commandResult.WasError, commandResult.ErrorNumber, default((IppFileInfo, int)));

            var v = (commandResult.Value.FirstOrDefault(v => v.Tag == IIppToken.Value)?.Value ?? string.Empty);

            // Same backslash collapsing and name/folder split as GetDataFromFileFile, with the
            // same acceptance of error number 9.
            var s = v.Replace(@"\\", @"\");

            //Get the file name
            var getFileSize = GetFileSize(ippConnection, s, shouldCancelMethod, null);
            if ((!(getFileSize.WasCanceled || (getFileSize.WasError)) || getFileSize.ErrorNumber == 9))
            {
                var directories = s.Split('\\');

                Result.Item1 = new IppFileInfo(directories.Last(), s.Replace(directories.Last(), ""), IppFileType.File, getFileSize.Value);
            }
            else
            {
                return new IppCommandResult<(IppFileInfo, int)>(getFileSize.WasCanceled, getFileSize.WasError, getFileSize.ErrorNumber, default((IppFileInfo, int)));
            }

            // Get the maximum number of modules
            v = (commandResult.Value.FirstOrDefault(v => v.Tag == IppUtility.Tags.MAX_MODULES)?.Value ?? string.Empty);
            
            int maxModules;
            if(int.TryParse(v, out maxModules))
                Result.Item2 = maxModules;

            return new IppCommandResult<(IppFileInfo, int)>(false, false, 0, Result);
        }

        /// <summary>
        /// Copies an instrument file into outputStream in blocks: the block size comes from the
        /// buffer size and the connection's recommended read packet size, and the loop reads until
        /// the byte count reaches fileInfo.Size, so that size must match the file on the
        /// instrument.
        /// </summary>
        public static IppCommandResult<bool> DownloadFile(IppConnection ippConnection, IppFileInfo fileInfo, Stream outputStream, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod)
        {
            var getComBufferSize = GetComBufSize(ippConnection, shouldCancelMethod, null);

            // The buffer size and open steps use no progress reporter; only the read loop reports
            // progress.
            if ((getComBufferSize.WasCanceled) || (getComBufferSize.WasError))
                return new IppCommandResult<bool>(getComBufferSize.WasCanceled, getComBufferSize.WasError, getComBufferSize.ErrorNumber, false);

            var comBufferSize = getComBufferSize.Value;
            var blockSize = GetCorrectBlockSize(ippConnection.GetRecommendedMaxReadPacketSizeInBytes(comBufferSize));
            var result = OpenFile(ippConnection, fileInfo.FullPath, false, shouldCancelMethod, null);

            if ((result.WasCanceled) || (result.WasError))
                return new IppCommandResult<bool>(result.WasCanceled, result.WasError, result.ErrorNumber, false);

            var fileId = result.Value;
            var wasCanceled = false;
            var wasError = false;
            int errorNumber = 0;
            long totalReceivedData = 0;

            while (true)
            {
                if (!(shouldCancelMethod is null))
                {
                    if (shouldCancelMethod())
                    {
                        wasCanceled = true;
                        break;
                    }
                }

                // Progress is the share of bytes received so far, truncated: 300 of 1200 reports
                // 25; a zero-size file reports 100 and finishes without any read command.
                reportProgressMethod?.Invoke(fileInfo.Size == 0 ? 100 : (int)(100.0 * totalReceivedData / fileInfo.Size));

                if (totalReceivedData == fileInfo.Size)
                {
                    wasCanceled = false;
                    wasError = false;
                    errorNumber = 0;
                    break; // done;
                }

                // Each read asks for a full block or the remainder, whichever is smaller: with
                // block 512 and 100 bytes left it asks for 100.
                var command = IppUtility.Commands.CreateFileReadCommand(fileId, (int)Math.Min(blockSize, fileInfo.Size - totalReceivedData));
                var commandResult = SendCommand(ippConnection, command, shouldCancelMethod, reportProgressMethod);

                if ((commandResult.WasCanceled) || (commandResult.WasError))
                {
                    wasCanceled = commandResult.WasCanceled;
                    wasError = commandResult.WasError;
                    errorNumber = commandResult.ErrorNumber;
                    break;
                }

                // The payload is the first value whose tag starts with the data tag; the tag's
                // last character is the data type digit that picks the decoder.
                var dataTaggedValue = commandResult.Value.FirstOrDefault(tv => tv.Tag.StartsWith(IIppToken.DataTag));

                if (dataTaggedValue is null)
                {
                    TryToCloseFile(ippConnection, fileId);
                    throw new InstrumentChannelCommunicationException();
                }

                try
                {
                    var dataType = int.Parse(dataTaggedValue.Tag.Last().ToString());

                    var encoder = GetEncoder(GetEncoding(dataType));
                    var decodedData = encoder.Decode(IppPackageHelper.ConvertTextToByteList(dataTaggedValue.Value));

                    // The received count grows by the decoded bytes actually returned, not by the
                    // size requested.
                    totalReceivedData += decodedData.Count;
                    outputStream.Write(decodedData.ToArray(), 0, decodedData.Count);
                }
                catch (Exception e)
                {
                    TryToCloseFile(ippConnection, fileId);
                    throw new InstrumentChannelCommunicationException(e);
                }
            }

            var closeCommand = IppUtility.Commands.CreateFileCloseCommand(fileId);
            // The close runs after success, cancel or error alike and uses the same cancel
            // callback, so after a cancel it may itself report canceled, in which case
            // TryToCloseFile sends the close again without callbacks.
            var closeResult = SendCommand(ippConnection, closeCommand, shouldCancelMethod, reportProgressMethod);

            if ((closeResult.WasCanceled) || (closeResult.WasError))
            {
                TryToCloseFile(ippConnection, fileId);
                return new IppCommandResult<bool>(closeResult.WasCanceled, closeResult.WasError, closeResult.ErrorNumber, false);
            }

            // Value is true whenever the close succeeded; whether the transfer completed is
            // carried by the cancel and error flags from the loop.
            return new IppCommandResult<bool>(wasCanceled, wasError, errorNumber, true);
        }

        /// <summary>
        /// Writes inputStream to destinationPath on the instrument in blocks sized from the
        /// recommended write packet size, always sending the bytes hex-encoded; the stream's Length
        /// is read once up front, so it must be a stream that reports a length.
        /// </summary>
        public static IppCommandResult<bool> UploadFile(IppConnection ippConnection, Stream inputStream, string destinationPath, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod)
        {
            var getComBufferSize = GetComBufSize(ippConnection, shouldCancelMethod, null);

            if ((getComBufferSize.WasCanceled) || (getComBufferSize.WasError))
                return new IppCommandResult<bool>(getComBufferSize.WasCanceled, getComBufferSize.WasError, getComBufferSize.ErrorNumber, false);

            var blockSize = GetCorrectBlockSize(ippConnection.GetRecommendedMaxWritePacketSizeInBytes(getComBufferSize.Value));

            var result = OpenFile(ippConnection, destinationPath, true, shouldCancelMethod, null);

            if ((result.WasCanceled) || (result.WasError))
                return new IppCommandResult<bool>(result.WasCanceled, result.WasError, result.ErrorNumber, false);

            var fileId = result.Value;

            var wasCanceled = false;
            var wasError = false;
            int errorNumber = 0;
            var buffer = new byte[blockSize];
            // Progress and completion are measured against this length, so the loop sends exactly
            // that many bytes even if the stream holds more.
            var totalSize = inputStream.Length;
            long totalSizeRead = 0;
            int sizeRead;

            while (true)
            {
                if (!(shouldCancelMethod is null))
                {
                    if (shouldCancelMethod())
                    {
                        wasCanceled = true;
                        break;
                    }
                }

                reportProgressMethod?.Invoke(totalSize == 0 ? 100 : (int)(100.0 * totalSizeRead / totalSize));

                // A zero-length stream reports 100, sends no write commands and goes straight to
                // the close.
                if (totalSizeRead == totalSize)
                {
                    wasCanceled = false;
                    wasError = false;
                    errorNumber = 0;
                    break; // done;
                }

                try
                {
                    // A failing read closes the remote file and rethrows the exception as it is,
                    // not wrapped.
                    sizeRead = inputStream.Read(buffer, 0, (int)Math.Min(buffer.Length, totalSize - totalSizeRead));
                }
                catch(Exception e)
                {
                    TryToCloseFile(ippConnection, fileId);
                    throw e;
                }

                totalSizeRead += sizeRead;

                // Reading 0 bytes before the expected length is reached means the stream ended
                // early; the file is closed and an IOException is thrown.
                if (sizeRead == 0)
                {
                    if (totalSizeRead == totalSize)
                        continue;
                    else
                    {
                        TryToCloseFile(ippConnection, fileId);
                        throw new IOException(Resources.Com_CommandWriteFile_Failed);
                    }
                }

                // Only the bytes actually read are sent: with a 512-byte buffer and a final read
                // of 100, the last 412 bytes are removed from the copy.
                var data = buffer.ToList();
                data.RemoveRange(sizeRead, buffer.Length - sizeRead);

                // The data type passed is 3, matching the hex text produced by the hex encoder.
                var command = IppUtility.Commands.CreateFileWriteCommand(fileId, GetDataType(DataIppPackage.Encoding.Hex), GetEncoder(DataIppPackage.Encoding.Hex).Encode(data));
                var commandResult = SendCommand(ippConnection, command, shouldCancelMethod, reportProgressMethod);

                if ((commandResult.WasCanceled) || (commandResult.WasError))
                {
                    wasCanceled = commandResult.WasCanceled;
                    wasError = commandResult.WasError;
                    errorNumber = commandResult.ErrorNumber;
                    break;
                }
            }

            var closeCommand = IppUtility.Commands.CreateFileCloseCommand(fileId);
            // As in DownloadFile, the close runs after every loop exit and falls back to a
            // callback-free close if it is canceled or fails.
            var closeResult = SendCommand(ippConnection, closeCommand, shouldCancelMethod, reportProgressMethod);

            if ((closeResult.WasCanceled) || (closeResult.WasError))
            {
                TryToCloseFile(ippConnection, fileId);
                return new IppCommandResult<bool>(closeResult.WasCanceled, closeResult.WasError, closeResult.ErrorNumber, false);
            }

            return new IppCommandResult<bool>(wasCanceled, wasError, errorNumber, true);
        }

        /// <summary>
        /// Sends the delete-directory-all command for folderPath and turns the reply into true, or
        /// false with the instrument's flags and error number.
        /// </summary>
        public static IppCommandResult<bool> DeleteDirectoryAll(IppConnection ippConnection, string folderPath, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod = null)
        {
            var command = IppUtility.Commands.CreateDeleteDirectoryAllCommand(folderPath);
            var result = SendCommand(ippConnection, command, shouldCancelMethod, reportProgressMethod);

            if ((result.WasCanceled) || (result.WasError))
                return new IppCommandResult<bool>(result.WasCanceled, result.WasError, result.ErrorNumber, false);

            return new IppCommandResult<bool>(false, false, 0, true);
        }

        /// <summary>
        /// Same pattern as DeleteDirectoryAll with the plain delete-directory command.
        /// </summary>
        public static IppCommandResult<bool> DeleteDirectory(IppConnection ippConnection, string folderPath, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod = null)
        {
            var command = IppUtility.Commands.CreateDeleteDirectoryCommand(folderPath);
            var result = SendCommand(ippConnection, command, shouldCancelMethod, reportProgressMethod);

            if ((result.WasCanceled) || (result.WasError))
                return new IppCommandResult<bool>(result.WasCanceled, result.WasError, result.ErrorNumber, false);

            return new IppCommandResult<bool>(false, false, 0, true);
        }

        /// <summary>
        /// Same pattern for deleting a single file at fileNamePath.
        /// </summary>
        public static IppCommandResult<bool> DeleteFile(IppConnection ippConnection, string fileNamePath, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod = null)
        {
            var command = IppUtility.Commands.CreateDeleteFileCommand(fileNamePath);
            var result = SendCommand(ippConnection, command, shouldCancelMethod, reportProgressMethod);

            if ((result.WasCanceled) || (result.WasError))
                return new IppCommandResult<bool>(result.WasCanceled, result.WasError, result.ErrorNumber, false);

            return new IppCommandResult<bool>(false, false, 0, true);
        }

        /// <summary>
        /// The empty progress callback means progress lines from the instrument are consumed and
        /// not returned, and nothing is reported to the caller.
        /// </summary>
        public static IppCommandResult<bool> ProjectPrepare(IppConnection ippConnection, string workspaceName, Func<bool> shouldCancelMethod)
        {
            var command = IppUtility.Commands.CreateProjectPrepareCommand(workspaceName);
            var result = SendCommand(ippConnection, command, shouldCancelMethod, p => { });

            if ((result.WasCanceled) || (result.WasError))
                return new IppCommandResult<bool>(result.WasCanceled, result.WasError, result.ErrorNumber, false);

            return new IppCommandResult<bool>(false, false, 0, true);
        }

        /// <summary>
        /// Mirrors an instrument folder tree, filtered by file path, into downloadTargetPath: local
        /// folders are created first, then each file is downloaded into its matching local path,
        /// with per-file progress merged into one overall percentage. A failing file stops the
        /// whole operation and leaves files already written in place.
        /// </summary>
        public static IppCommandResult<bool> DownloadDirectory(IppConnection ippConnection, string directoryPath, string downloadTargetPath, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod, Func<string, bool> filter = null)
        {
            var outDebug = "Start your directory downloading";

            var filesAndFolders = GetFileList(ippConnection, directoryPath, true, shouldCancelMethod, null, filter);

            if ((filesAndFolders.WasCanceled) || (filesAndFolders.WasError))
                return new IppCommandResult<bool>(filesAndFolders.WasCanceled, filesAndFolders.WasError, filesAndFolders.ErrorNumber, false);

            var filesAndFoldersNoEnd = filesAndFolders.Value.ToList();
            var filesDownloaded = new List<IppFileInfo>();

            Debugger?.Emmit(filesAndFoldersNoEnd, outDebug + " : Directory content found :");

            // Creates the target folder if needed; the returned full path is the root that every
            // local path below is checked against.
            var rootFolder = Directory.CreateDirectory(downloadTargetPath);

            foreach (var dir in filesAndFolders.Value.Where(c => c.FileType == IppFileType.Directory))
            {
                // Instrument paths are made relative by removing the source folder prefix and
                // leading backslashes, then resolved under the local root, which throws if a name
                // would leave it.
                var pathPc = GetPathInsideFolder(rootFolder.FullName, dir.FullPath.Replace(directoryPath, string.Empty).TrimStart('\\'));
                Directory.CreateDirectory(pathPc);
                Debugger?.Info($"Create directory {pathPc}");
            }

            var filesToDownload = filesAndFolders.Value.Where(c => c.FileType == IppFileType.File).ToList();

            // Each file weighs its size in bytes with a minimum of 1, so empty files still move
            // the overall progress.
            var progressIndicator = new ProgressIndicator()
            {
                Maximum = filesToDownload.Sum(ct => Math.Max(ct.Size, 1))
            };

            double currentSize = 0;

            for (int i = 0; i < filesToDownload.Count; i++)
            {
                var fileInfos = filesToDownload[i];
                var pathPc = GetPathInsideFolder(rootFolder.FullName, fileInfos.FullPath.Replace(directoryPath, string.Empty).TrimStart('\\'));

                var fileSize = Math.Max(fileInfos.Size, 1);

                // Maps one file's 0 to 100 onto the overall scale: with files of 300 and 100
                // bytes, the second file at 50 percent sets Value to 300 + 100 × 0.5 = 350 out of
                // a Maximum of 400.
                void reportProgressMethodSubCopy(int value)
                {
                    progressIndicator.Value = currentSize + fileSize * (Math.Max(value, 0) / 100.0);
                    reportProgressMethod(Convert.ToInt32(progressIndicator.PercentComplete));
                }

                // FileMode.Create replaces an existing local file of the same name, and the stream
                // is disposed even when the download fails or throws.
                using (var output = new FileStream(pathPc, FileMode.Create))
                {
                    var downloadResult = DownloadFile(ippConnection, fileInfos, output, shouldCancelMethod, reportProgressMethodSubCopy);

                    if ((downloadResult.WasError) || (downloadResult.WasCanceled))
                        return new IppCommandResult<bool>(downloadResult.WasCanceled, downloadResult.WasError, downloadResult.ErrorNumber, false);

                    filesDownloaded.Add(fileInfos);
                }

                // The finished file's full weight is added after its download, so the next file's
                // progress starts from there.
                currentSize += fileSize;
            }

            Debugger?.Emmit(filesDownloaded, outDebug + " : Directory downloaded :");
            return new IppCommandResult<bool>(false, false, 0, true);
        }

        /// <summary>
        /// Copies a local folder tree into directoryPath on the instrument: the remote folder is
        /// listed first, only so its cancel and error flags are checked before anything is sent,
        /// then every local subfolder is created remotely and every local file is uploaded in turn.
        /// </summary>
        public static IppCommandResult<bool> UploadDirectory(IppConnection ippConnection, string directoryPath, string uploadSourceDirPath, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod)
        {
            var instrumentSourcePathOrigin = GetFileList(ippConnection, directoryPath, true, shouldCancelMethod, null);

            if ((instrumentSourcePathOrigin.WasCanceled) || (instrumentSourcePathOrigin.WasError))
                return new IppCommandResult<bool>(instrumentSourcePathOrigin.WasCanceled, instrumentSourcePathOrigin.WasError, instrumentSourcePathOrigin.ErrorNumber, false);

            foreach (var dir in Directory.EnumerateDirectories(uploadSourceDirPath, "*", System.IO.SearchOption.AllDirectories))
            {
                // Local paths are made relative by removing the source folder prefix and any
                // leading separators, then created under directoryPath.
                var dirNoDrive = dir.Replace(uploadSourceDirPath, "").TrimStart('\\', Path.DirectorySeparatorChar);

                var result = CreateDirectory(ippConnection, directoryPath, dirNoDrive, shouldCancelMethod, null);

                if ((result.WasError) || (result.WasCanceled))
                    return new IppCommandResult<bool>(result.WasCanceled, result.WasError, result.ErrorNumber, false);
            }

            var files = Directory.EnumerateFiles(uploadSourceDirPath, "*", System.IO.SearchOption.AllDirectories).ToList();

            // The overall progress maximum is the sum of each file's Length, the same per-file
            // weight the callback below uses, floored at 1.
            var progressIndicator = new ProgressIndicator()
            {
                Maximum = files.Sum(ct => ct.Length)
            };

            double currentSize = 0;

            foreach (var file in files)
            {
                using (var input = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    // The remote path is directoryPath combined with the file's path relative to
                    // the source folder.
                    var fileToUpload = IppUtility.Paths.Combine(directoryPath, file.Replace(uploadSourceDirPath, string.Empty).TrimStart('\\', Path.DirectorySeparatorChar));

                    var fileSize = Math.Max(file.Length, 1);

                    // Same mapping as in DownloadDirectory: the file's 0 to 100 is scaled by its
                    // weight and added to the weight of files already uploaded.
                    void reportProgressMethodSubCopy(int value)
                    {
                        progressIndicator.Value = currentSize + fileSize * (Math.Max(value, 0) / 100.0);
                        reportProgressMethod(Convert.ToInt32(progressIndicator.PercentComplete));
                    }

                    var result = UploadFile(ippConnection, input, fileToUpload, shouldCancelMethod, reportProgressMethodSubCopy);

                    if ((result.WasError) || (result.WasCanceled))
                        return new IppCommandResult<bool>(result.WasCanceled, result.WasError, result.ErrorNumber, false);

                    currentSize += fileSize;
                }
            }

            return new IppCommandResult<bool>(false, false, 0, true);
        }

        /// <summary>
        /// Creates folderName under basePath on the instrument and reports success as true.
        /// </summary>
        public static IppCommandResult<bool> CreateDirectory(IppConnection ippConnection, string basePath, string folderName, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod = null)
        {
            var command = IppUtility.Commands.CreateCreateDirectoryCommand(basePath, folderName);
            var result = SendCommand(ippConnection, command, shouldCancelMethod, reportProgressMethod);

            if ((result.WasCanceled) || (result.WasError))
                return new IppCommandResult<bool>(result.WasCanceled, result.WasError, result.ErrorNumber, false);

            return new IppCommandResult<bool>(false, false, 0, true);
        }

        /// <summary>
        /// Asks the instrument to convert the project at sourcePath to XML at destinationPath,
        /// returning the text found under the PlottedValue tag; a successful reply without that tag
        /// throws.
        /// </summary>
        public static IppCommandResult<string> ConvertProjectToXml(IppConnection ippConnection, string sourcePath, string destinationPath, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod)
        {
            var command = IppUtility.Commands.CreateConvertProjectToXmlCommand(sourcePath, destinationPath);

            var result = SendCommand(ippConnection, command, shouldCancelMethod, reportProgressMethod);

            if ((result.WasCanceled) || (result.WasError))
                return new IppCommandResult<string>(result.WasCanceled, result.WasError, result.ErrorNumber, null);

            string returnValue = null;

            var respond = result.Value.FirstOrDefault(tv => tv.Tag == IIppToken.PlottedValue);

            if (respond is null)
                throw new InstrumentChannelCommunicationException();

            returnValue = respond.Value;

            return new IppCommandResult<string>(false, false, 0, returnValue);
        }

        public static IppCommandResult<string> ConvertXmlToProject(IppConnection ippConnection, string sourcePath, string projectName, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod)
        {
            // The command builder takes the project name first and the source path second, the
            // reverse of this method's parameter order.
            var command = IppUtility.Commands.CreateConvertXmlToProjectCommand(projectName, sourcePath);

            var result = SendCommand(ippConnection, command, shouldCancelMethod, reportProgressMethod);

            if ((result.WasCanceled) || (result.WasError))
                return new IppCommandResult<string>(result.WasCanceled, result.WasError, result.ErrorNumber, null);

            string returnValue = null;

            // As in ConvertProjectToXml, the returned text is the PlottedValue entry and its
            // absence throws.
            var respond = result.Value.FirstOrDefault(tv => tv.Tag == IIppToken.PlottedValue);

            if (respond is null)
                throw new InstrumentChannelCommunicationException();

            returnValue = respond.Value;

            return new IppCommandResult<string>(false, false, 0, returnValue);
        }

        /// <summary>
        /// Converts an autotest group to XML; the reply value is read from the
        /// ConvertAutotestGroupToXmlResult tag and its absence throws.
        /// </summary>
        public static IppCommandResult<string> ConvertAutotestGroupToXml(IppConnection ippConnection, string sourcePath, string destinationPath, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod)
        {
            var command = IppUtility.Commands.CreateConvertAutotestGroupToXmlCommand(sourcePath, destinationPath);

            var result = SendCommand(ippConnection, command, shouldCancelMethod, reportProgressMethod);

            if ((result.WasCanceled) || (result.WasError))
                return new IppCommandResult<string>(result.WasCanceled, result.WasError, result.ErrorNumber, null);

            string returnValue = null;

            var respond = result.Value.FirstOrDefault(tv => tv.Tag == IppConstants.Tags.ConvertAutotestGroupToXmlResult);

            if (respond is null)
                throw new InstrumentChannelCommunicationException();

            returnValue = respond.Value;

            return new IppCommandResult<string>(false, false, 0, returnValue);
        }

        /// <summary>
        /// Converts XML at sourcePath into an autotest group named autosequenceGroupName;
        /// isProfileAutotest is passed to the command builder, and the reply value comes from the
        /// ConvertXmlToAutotestGroupResult tag.
        /// </summary>
        public static IppCommandResult<string> ConvertXmlToAutotestGroup(IppConnection ippConnection, string sourcePath, string autosequenceGroupName, bool isProfileAutotest, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod)
        {
            var command = IppUtility.Commands.CreateConvertXmlToAutotestGroupCommand(autosequenceGroupName, sourcePath, isProfileAutotest);

            var result = SendCommand(ippConnection, command, shouldCancelMethod, reportProgressMethod);

            if ((result.WasCanceled) || (result.WasError))
                return new IppCommandResult<string>(result.WasCanceled, result.WasError, result.ErrorNumber, null);

            string returnValue = null;

            var respond = result.Value.FirstOrDefault(tv => tv.Tag == IppConstants.Tags.ConvertXmlToAutotestGroupResult);

            if (respond is null)
                throw new InstrumentChannelCommunicationException();

            returnValue = respond.Value;

            return new IppCommandResult<string>(false, false, 0, returnValue);
        }

        /// <summary>
        /// Selects the named autotest group on the instrument and reports success as true.
        /// </summary>
        public static IppCommandResult<bool> SelectAutotestGroup(IppConnection ippConnection, string autotestGroupName, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod = null)
        {
            var command = IppUtility.Commands.CreateAutotestGroupSelectCommand(autotestGroupName);
            var result = SendCommand(ippConnection, command, shouldCancelMethod, reportProgressMethod);

            if ((result.WasCanceled) || (result.WasError))
                return new IppCommandResult<bool>(result.WasCanceled, result.WasError, result.ErrorNumber, false);

            return new IppCommandResult<bool>(false, false, 0, true);
        }

        /// <summary>
        /// Requests the instrument's info and parses every PropertyInfo-tagged value into an
        /// InstrumentInfo; the progress parameter is not forwarded, and parse failures are wrapped
        /// into InstrumentChannelCommunicationException.
        /// </summary>
        public static IppCommandResult<InstrumentInfo> GetInstrumentInfo(IppConnection ippConnection, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod)
        {
            var command = IppUtility.Commands.CreateGetInfoCommand();
            var result = SendCommand(ippConnection, command, shouldCancelMethod, null);

            if ((result.WasCanceled) || (result.WasError))
                return new IppCommandResult<InstrumentInfo>(result.WasCanceled, result.WasError, result.ErrorNumber, null);

            try
            {
                var propertyInfos = result
                                        .Value
                                        .Where(tv => tv.Tag == IppConstants.Tags.PropertyInfo)
                                        .Select(tv => tv.Value);

                return new IppCommandResult<InstrumentInfo>(false, false, 0, InstrumentInfo.ParseFrom(propertyInfos));
            }
            catch (Exception e)
            {
                throw new InstrumentChannelCommunicationException(e);
            }
        }

        /// <summary>
        /// Sends the command that enters the instrument's download/upload menu and reports success
        /// as true.
        /// </summary>
        public static IppCommandResult<bool> EnterDownloadUploadMenu(IppConnection connection, Func<bool> shouldCancelMethod)
        {
            var command = IppUtility.Commands.CreateEnterDownloadUploadMenuCommand();
            var result = SendCommand(connection, command, shouldCancelMethod, null);

            if ((result.WasCanceled) || (result.WasError))
                return new IppCommandResult<bool>(result.WasCanceled, result.WasError, result.ErrorNumber, false);

            return new IppCommandResult<bool>(false, false, 0, true);
        }

        /// <summary>
        /// Fetches the same instrument info as GetInstrumentInfo and reports licensed when any
        /// licence property value contains the expected name part from the resources.
        /// </summary>
        public static IppCommandResult<bool> IsLicensed(IppConnection ippConnection, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod = null)
        {
            var command = IppUtility.Commands.CreateGetInfoCommand();
            var result = SendCommand(ippConnection, command, shouldCancelMethod, null);

            if ((result.WasCanceled) || (result.WasError))
                return new IppCommandResult<bool>(result.WasCanceled, result.WasError, result.ErrorNumber, false);
            try
            {
                var stringCollection = result
                                        .Value
                                        .Where(tv => tv.Tag == IppConstants.Tags.PropertyInfo)
                                        .Select(tv => tv.Value);

                var getInstrumentInfo = InstrumentInfo.ParseFrom(stringCollection);

                try
                {
                    // A missing licence property yields false, and any exception while reading it
                    // also yields a successful false result rather than an error.
                    var licenseValues = getInstrumentInfo.GetProperty(InstrumentInfo.KnownIds.License);

                    var valCorrectLicense = licenseValues?.Values.FirstOrDefault(item => item.Contains(Resources.Com_NamePartOfCorrectLicense));

                    if (!(valCorrectLicense is null))
                        return new IppCommandResult<bool>(false, false, 0, true);
                    else
                        return new IppCommandResult<bool>(false, false, 0, false);
                }
                catch
                {
                    return new IppCommandResult<bool>(false, false, 0, false);
                }                
            }
            catch (Exception e)
            {
                throw new InstrumentChannelCommunicationException(e);
            }
        }

        public static void CheckLicense(IppConnection ippConnection, Func<bool> shouldCancelMethod, Action handleCancelRequestMethod)
        {
        }

        /// <summary>
        /// Reads the IPP protocol version from the instrument info: a canceled or failed info
        /// request returns null, and a missing property is parsed as 0.0.0.0.
        /// </summary>
        public static VersionInfo GetProtocolVersion(IppConnection connection, Func<bool> shouldCancelMethod)
        {
            var result = GetInstrumentInfo(connection, shouldCancelMethod, progress => { }).Value;
            if (result is null)
                return null;

            var properties = ((IInstrumentInfo)result).GetAllProperties();

            // Properties are matched by the display name of the known IppProtocolVersion id, and
            // the first match wins.
            var property = properties.Where(property => property.Key == InstrumentInfo.KnownIds.GetName(InstrumentInfo.KnownIds.IppProtocolVersion)).Select(property => property.Value).FirstOrDefault();

            if (property is null)
                property = "0.0.0.0";

            return VersionInfo.Parse(property);
        }

        #endregion
    }
}
