using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ipp;
using Ion.Sdk.Ddr;
using Ion.Sdk.Logging;
using Ion.Sdk.Shared;
using Ion.Sdk.Idi;
using Ion.Sdk.Ici.Data.Measurements;


namespace Ion.Sdk.Ici
{
    /// <summary>
    /// Helper class for BlackBox commands and responses.
    /// </summary>
    public static class BlackBox
    {
        /// <summary>
        /// Apply the response content to the test.
        /// </summary>
        /// <param name="response">The respones.</param>
        /// <param name="test">The test.</param>
        /// <returns>The given response.</returns>
        internal static BlackBoxResponse.ISingleTestResponse AddResultToMeasurement(this BlackBoxResponse.ISingleTestResponse response, Ion.Sdk.Ici.Data.Tests.IciSingleTest test)
        {
            if (test == null)
                return response;

            switch (response)
            {
                case BlackBoxResponse.SingleTest.Parameter r:
                    test.Measurement.Parameters.Add(r.Payload);
                    break;
                case BlackBoxResponse.SingleTest.Limit r:
                    test.Measurement.Limits.Add(r.Payload);
                    break;
                case BlackBoxResponse.SingleTest.IntermediateResult r:
                    test.Measurement.Results.Add(r.Payload);
                    break;
                case BlackBoxResponse.SingleTest.IntermediateResultStream r:
                {
                    IMeasurementInfo mesInfo = DataDisplayInfos.MeasurementInfoList.Get(test.Measurement.MeasurementId);
                    MeasurementGraphInfo gInfo = mesInfo.GraphInfoList.FirstOrDefault(x => x.StreamInfoList.Any(xx => xx.Id == r.Payload.StreamId));

                    Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraph iciMeasurementGraph = new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraph 
                    { 
                        GraphId = gInfo.Id 
                    };

                    iciMeasurementGraph.Streams.Add(r.Payload);

                    test.Measurement.Graphs.Add(iciMeasurementGraph);
                    break;
                }
                case BlackBoxResponse.SingleTest.Status r:
                    test.Measurement.Status = r.Payload;
                    break;
            }

            return response;
        }

        internal static async Task<BlackBoxResponse.ISingleTestResponse> AddResultToMeasurementAsync(this BlackBoxResponse.ISingleTestResponse response, Ion.Sdk.Ici.Data.Tests.IciSingleTest test)
        {
            if (test == null)
                return response;

            switch (response)
            {
                case BlackBoxResponse.SingleTest.Parameter r:
                    test.Measurement.Parameters.Add(r.Payload);
                    break;
                case BlackBoxResponse.SingleTest.Limit r:
                    test.Measurement.Limits.Add(r.Payload);
                    break;
                case BlackBoxResponse.SingleTest.IntermediateResult r:
                    test.Measurement.Results.Add(r.Payload);
                    break;
                case BlackBoxResponse.SingleTest.IntermediateResultStream r:
                {
                    IMeasurementInfo mesInfo = await DataDisplayInfosAsync.GetMeasurementInfoById(test.Measurement.MeasurementId);
                    IEnumerable<MeasurementGraphInfo> graphInfos = await mesInfo.GetGraphInfoListAsync();
                    MeasurementGraphInfo gInfo = await graphInfos.FirstOrDefaultAsync(async x => (await x.GetStreamInfoListAsync()).Any(xx => xx.Id == r.Payload.StreamId));

                    Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraph iciMeasurementGraph = new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraph
                    {
                        GraphId = gInfo.Id
                    };

                    iciMeasurementGraph.Streams.Add(r.Payload);

                    test.Measurement.Graphs.Add(iciMeasurementGraph);
                    break;
                }
                case BlackBoxResponse.SingleTest.Status r:
                    test.Measurement.Status = r.Payload;
                    break;
            }

            return response;
        }


        /// <summary>
        /// Helper class for predefined BlackBox actions.
        /// </summary>
        public static class Predefined
        {
            /// <summary>
            /// Helper class for predefined BlackBox actions.
            /// </summary>
            public static class Actions
            {
                /// <summary>
                /// Gets the continue action.
                /// </summary>
                public static string Proceed => nameof(Proceed);
                /// <summary>
                /// Gets the skip action.
                /// </summary>
                public static string Skip => nameof(Skip);
                /// <summary>
                /// Gets the repeat action.
                /// </summary>
                public static string Repeat => nameof(Repeat);
                /// <summary>
                /// Gets the retest action.
                /// </summary>
                public static string Retest => nameof(Retest);
                /// <summary>
                /// Gets the endloop action.
                /// </summary>
                public static string EndLoop => nameof(EndLoop);
                /// <summary>
                /// Gets the end action.
                /// </summary>
                public static string End => nameof(End);
                /// <summary>
                /// Gets the stop test action.
                /// </summary>
                public static string StopTest => nameof(StopTest);
                /// <summary>
                /// Gets the start test action.
                /// </summary>
                public static string StartTest => nameof(StartTest);
                /// <summary>
                /// Gets the change status action.
                /// </summary>
                public static string ChangeStatus => nameof(ChangeStatus);

                public static string Calibrate => nameof(Calibrate);

                public static string Break => nameof(Break);
            }
            /// <summary>
            /// Helper class for predefined BlackBox keys.
            /// </summary>
            public static class Keys
            {
                /// <summary>
                /// Gets the enter key.
                /// </summary>
                public static string Enter => nameof(Enter);
                /// <summary>
                /// Gets the escape key.
                /// </summary>
                public static string Esc => nameof(Esc);
                /// <summary>
                /// Gets the option key.
                /// </summary>
                public static string Option => nameof(Option);
                /// <summary>
                /// Gets the up key.
                /// </summary>
                public static string Up => nameof(Up);
                /// <summary>
                /// Gets the down key.
                /// </summary>
                public static string Down => nameof(Down);
                /// <summary>
                /// Gets the left key.
                /// </summary>
                public static string Left => nameof(Left);
                /// <summary>
                /// Gets the right key.
                /// </summary>
                public static string Right => nameof(Right);
            }
        }

        /// <summary>
        /// Helper class that contains some static helper methods.
        /// </summary>
        internal static class BlackBoxService
        {
            #region Fields

            /// <summary>
            /// Timeout in milliseconds for communication with the instrument.
            /// </summary>
            private static int sq = 30_000;

            /// <summary>
            /// Dictionary to convert GeneralStatus enum value to a string.
            /// </summary>
            private static readonly Dictionary<GeneralStatus, string> sr = new Dictionary<GeneralStatus, string>
            {
                {GeneralStatus.Required, nameof(GeneralStatus.Required) },
                {GeneralStatus.Passed, nameof(GeneralStatus.Passed) },
                {GeneralStatus.Failed, nameof(GeneralStatus.Failed) },
                {GeneralStatus.Aborted, nameof(GeneralStatus.Aborted) },
                {GeneralStatus.Retest, nameof(GeneralStatus.Retest) },
                {GeneralStatus.Skipped, nameof(GeneralStatus.Skipped) },
            };

            #endregion

            #region Converters

            /// <summary>
            /// Converts the specified string to a general test status.
            /// </summary>
            /// <param name="value">The string value to convert.</param>
            public static GeneralStatus ParseGeneralStatus(string value)
            {
                var result = GeneralStatus.Required;

                if (String.IsNullOrEmpty(value))
                    return GeneralStatus.Required;

                if (value == "undefined")
                    return GeneralStatus.Required;

                if (result == GeneralStatus.Required)
                {
                    result = (GeneralStatus)Enum.Parse(typeof(GeneralStatus), value, true);
                }

                return result;
            }

            /// <summary>
            /// Converts the general test status to a string.
            /// </summary>
            /// <param name="value">The value to convert.</param>
            public static string GetStatusText(GeneralStatus value)
            {
                return sr.TryGetValue(value, out var text) ? text : value.ToString();
            }

            /// <summary>
            /// Converts the specified string to a touch test message. Returns null if 
            /// the value is empty.
            /// </summary>
            /// <param name="value">The value to convert.</param>
            public static TouchTestMessage? ParseTouchTestMessage(string value)
            {
                TouchTestMessage? result = null;

                if (string.IsNullOrEmpty(value))
                    return null;

                result = (TouchTestMessage?)Enum.Parse(typeof(TouchTestMessage), value, true);

                return result;
            }

            #endregion

            #region Methods / Functions

            /// <summary>
            /// Asks the connection for the current status. On success returns true, otherwise false.
            /// </summary>
            /// <exception cref="InstrumentChannelCommunicationException" />
            /// <exception cref="BlackBoxOperationErrorException" />
            public static async Task<bool> QueryStatusAsync(IppConnection connection)
            {
                try
                {
                    BlackBoxCommand cmd = new BlackBoxCommand.Status();
                    var resString = cmd.Serialize();
                    var package = IppPackageHelper.CreateStandardPackage(resString);

                    if (connection.SendPackage(package) != IppConnection.SendResult.Ok)
                        return await Task.FromResult(false);

                    string response = String.Empty;

                    // Store the current tick count to detect timeout.
                    int start = Environment.TickCount;

                    // Receive data from instrument.
                    IIppPackage received = null;
                    do
                    {
                        if (Environment.TickCount - start > sq)
                        {
                            throw new Exception("Communication timeout.");
                        }

                        if (connection.ReceivePackage(out received) != IppConnection.ReceiveResult.Ok)
                        {
                            return await Task.FromResult(false);
                        }
                        response = IppPackageHelper.ConvertByteListToText(received.GetContent()).Trim();

                        cmd = BlackBoxCommand.Parse(response);
                        if (cmd?.Name == "Status")
                        {
                            var p = cmd.Parameters.FirstOrDefault((x) => x.Primary == "Result");
                            if (p == null)
                                return await Task.FromResult(false);

                            if (p.Detail != "Passed")
                                return await Task.FromResult(false);

                            return await Task.FromResult(true);
                        }

                        if (cmd?.Name == "Error")
                        {
                            var response2 = await BlackBoxResponse.ResolveAsync(cmd);
                            var error = response2 as BlackBoxResponse.Error;
                            if (error != null)
                                throw new BlackBoxOperationErrorException(error.Name, error.Payload, error.Comment);
                        }
                    } while (true);
                }
                catch (BlackBoxOperationErrorException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new InstrumentChannelCommunicationException(ex);
                }
            }

            /// <summary>
            /// This method enables and disables the BlackBox feature. If the given configuration is 
            /// not null and blackbox is given to be enabled, the given configuration will be sent to 
            /// the instrument. If the given configuration is null and blackbox will be enabled a 
            /// default configuration will be sent to the instrument.<br />
            /// Note: This method should not be used internally but only form another assembly that is 
            /// called from the testbox.
            /// </summary>
            /// <param name="enable">Indicates whether to enable or disable blackbox.</param>
            /// <param name="configuration">The configuration to send to the instrument.</param>
            /// <param name="appVersion">The current application version.</param>
            /// <exception cref="InstrumentChannelCommunicationException" />
            /// <exception cref="BlackBoxOperationErrorException" />
            public static void EnableBlackBox(IppConnection connection, bool enable, Channel.BlackBox.IConfiguration configuration, VersionInfo appVersion)
            {
                BlackBoxCommand cmd = new BlackBoxCommand.Enable(enable, configuration, appVersion);

                var data = cmd.Serialize();

                var package = IppPackageHelper.CreateStandardPackage(data);

                if (connection.SendPackage(package) != IppConnection.SendResult.Ok)
                {
                    throw new InstrumentChannelCommunicationException();
                }

                // Store the current tick count to detect timeout.
                int start = Environment.TickCount;

                // Receive data from instrument.
                IIppPackage received = null;
                do
                {
                    if (Environment.TickCount - start > sq)
                    {
                        throw new Exception("Communication timeout.");
                    }

                    if (connection.ReceivePackage(out received) != IppConnection.ReceiveResult.Ok)
                    {
                        throw new InstrumentChannelCommunicationException();
                    }

                    var responseText = IppPackageHelper.ConvertByteListToText(received.GetContent()).Trim();
                    cmd = BlackBoxCommand.Parse(responseText);

                    if (cmd?.Name == "ResultAcknowledgeNotification")
                        return;

                    if (cmd?.Name == "Error")
                    {
                        if (BlackBoxResponse.Resolve(cmd) is BlackBoxResponse.Error e)
                            throw new BlackBoxOperationErrorException(e.Name, e.Payload, e.Comment);
                    }
                } while (true);
            }

            /// <summary>
            /// This method enables and disables the BlackBox feature. If the given configuration is 
            /// not null and blackbox is given to be enabled, the given configuration will be sent to 
            /// the instrument. If the given configuration is null and blackbox will be enabled a 
            /// default configuration will be sent to the instrument.<br />
            /// Note: This method should not be used internally but only form another assembly that is 
            /// called from the testbox.
            /// </summary>
            /// <param name="enable">Indicates whether to enable or disable blackbox.</param>
            /// <param name="configuration">The configuration to send to the instrument.</param>
            /// <param name="appVersion">The current application version.</param>
            /// <exception cref="InstrumentChannelCommunicationException" />
            /// <exception cref="BlackBoxOperationErrorException" />
            public static async Task EnableBlackBoxAsync(IppConnection connection, bool enable, Channel.BlackBox.IConfiguration configuration, VersionInfo appVersion)
            {
                BlackBoxCommand cmd = new BlackBoxCommand.Enable(enable, configuration, appVersion);

                var data = cmd.Serialize();

                var package = IppPackageHelper.CreateStandardPackage(data);

                if (connection.SendPackage(package) != IppConnection.SendResult.Ok)
                {
                    throw new InstrumentChannelCommunicationException();
                }

                // Store the current tick count to detect timeout.
                int start = Environment.TickCount;

                // Receive data from instrument.
                IIppPackage received = null;
                do
                {
                    if (Environment.TickCount - start > sq)
                    {
                        throw new Exception("Communication timeout.");
                    }

                    if (connection.ReceivePackage(out received) != IppConnection.ReceiveResult.Ok)
                    {
                        throw new InstrumentChannelCommunicationException();
                    }

                    var responseText = IppPackageHelper.ConvertByteListToText(received.GetContent()).Trim();
                    cmd = BlackBoxCommand.Parse(responseText);

                    if (cmd?.Name == "ResultAcknowledgeNotification")
                        return;

                    if (cmd?.Name == "Error")
                    {
                        var response = await BlackBoxResponse.ResolveAsync(cmd);
                        if (response is BlackBoxResponse.Error e)
                            throw new BlackBoxOperationErrorException(e.Name, e.Payload, e.Comment);
                    }
                } while (true);
            }

            /// <summary>
            /// Resets the BlackBox.
            /// </summary>
            /// <param name="ignoreError">Indicates whether an error reported by the instrument is ignored.</param>
            /// <exception cref="InstrumentChannelCommunicationException" />
            /// <exception cref="BlackBoxOperationErrorException" />
            public static async Task ResetBlackBoxAsync(IppConnection connection, bool ignoreError = false)
            {
                BlackBoxCommand cmd = new BlackBoxCommand.Reset();
                var resString = cmd.Serialize();
                var package = IppPackageHelper.CreateStandardPackage(resString);

                if (connection.SendPackage(package) != IppConnection.SendResult.Ok)
                {
                    throw new InstrumentChannelCommunicationException();
                }

                string response = String.Empty;

                // Store the current tick count to detect timeout.
                int start = Environment.TickCount;

                // Receive data from instrument.
                IIppPackage received = null;
                do
                {
                    if (Environment.TickCount - start > sq)
                    {
                        throw new Exception("Communication timeout.");
                    }

                    if (connection.ReceivePackage(out received) != IppConnection.ReceiveResult.Ok)
                    {
                        throw new InstrumentChannelCommunicationException();
                    }
                    response = IppPackageHelper.ConvertByteListToText(received.GetContent()).Trim();

                    cmd = BlackBoxCommand.Parse(response);

                    if (cmd?.Name == "ResultAcknowledgeNotification")
                        return;

                    if (cmd?.Name == "Error")
                    {
                        var response2 = await BlackBoxResponse.ResolveAsync(cmd);
                        var error = response2 as BlackBoxResponse.Error;
                        if (error != null)
                        {
                            if (ignoreError)
                                return;

                            throw new BlackBoxOperationErrorException(error.Name, error.Payload, error.Comment);
                        }
                    }
                } while (true);
            }

            public static void SendCommand(IppConnection connection, BlackBoxCommand command)
            {
                var response = command.Serialize();
                var package = IppPackageHelper.CreateStandardPackage(command.Serialize());

                if (connection.SendPackage(package) != IppConnection.SendResult.Ok)
                    throw new InstrumentChannelCommunicationException();
            }
            #endregion

            #region Parsing

            /// <summary>
            /// Parses the specified command to a measurement graph stream object.
            /// </summary>
            /// <param name="command">The command to parse.</param>
            private static IciMeasurementGraphStream Parse(BlackBoxCommand command)
            {
                IciMeasurementGraphStream result = null;

                if (!int.TryParse(command.Parameters[1].Alternate, out var streamId))
                    return result;

                MeasurementGraphStreamInfo info = Ion.Sdk.Idi.IdiExtensions.Get(DataDisplayInfos.MeasurementGraphStreamInfoList, streamId);

                result = new IciMeasurementGraphStream
                {
                    StreamId = streamId
                };

                List<MeasurementGraphStreamAxisInfo> axisInfoList = info.AxisInfoList.ToList();

                for (int i = 0; i < axisInfoList.Count; i++)
                {
                    MeasurementGraphStreamAxisInfo axisInfo = axisInfoList[i];

                    var associatedObject = axisInfo.AssociatedObject;

                    IciMeasurementGraphStreamAxis axis = new IciMeasurementGraphStreamAxis
                    {
                        AxisId = axisInfo.Id
                    };

                    result.Axes.Add(axis);

                    IciMeasurementGraphStreamPoint point = new IciMeasurementGraphStreamPoint();

                    var param = associatedObject as ParameterInfo;
                    if (param != null)
                    {
                        var p = command.Parameters.FirstOrDefault(x => x.Primary == "Value" && x.Alternate == string.Format("Parameter{0:d}", param.Id));
                        if (p != null)
                            point.Components.Add(p.Detail);
                    }
                    else
                    {
                        var limit = associatedObject as MeasurementResultLimitInfo;
                        if (limit != null)
                        {
                            var p = command.Parameters.FirstOrDefault(x => x.Primary == "Value" && x.Alternate == string.Format("Limit{0:d}", limit.Id));
                            if (p != null)
                                point.Components.Add(p.Detail);
                        }
                        else
                        {
                            var result_ = associatedObject as MeasurementResultInfo;
                            if (result_ != null)
                            {
                                var p = command.Parameters.FirstOrDefault(x => x.Primary == "Value" && x.Alternate == string.Format("Result{0:d}", result_.Id));
                                if (p != null)
                                    point.Components.Add(p.Detail);
                            }
                        }
                    }

                    result.Points.Add(point);
                }

                return result;
            }

            /// <summary>
            /// Parses the specified command to a measurement graph stream object asynchronously.
            /// </summary>
            /// <param name="command">The command to parse.</param>
            private static async Task<IciMeasurementGraphStream> ParseAsync(BlackBoxCommand command)
            {
                IciMeasurementGraphStream result = null;

                if (!int.TryParse(command.Parameters[1].Alternate, out var streamId))
                    return result;

                result = new IciMeasurementGraphStream
                {
                    StreamId = streamId
                };

                MeasurementGraphStreamInfo info = await DataDisplayInfosAsync.GetMeasurementGraphStreamInfoById(streamId);

                List<MeasurementGraphStreamAxisInfo> axisInfoList = (await info.GetAxisInfoListAsync()).ToList();

                for (int i = 0; i < axisInfoList.Count; i++)
                {
                    MeasurementGraphStreamAxisInfo axisInfo = axisInfoList[i];

                    IciMeasurementGraphStreamAxis axis = new IciMeasurementGraphStreamAxis
                    {
                        AxisId = axisInfo.Id
                    };

                    result.Axes.Add(axis);

                    IciMeasurementGraphStreamPoint point = new IciMeasurementGraphStreamPoint();

                    result.Points.Add(point);

                    var associatedObject = await axisInfo.GetAssociatedObjectAsync();

                    var param = associatedObject as ParameterInfo;
                    if (param != null)
                    {
                        var p = command.Parameters.FirstOrDefault(x => x.Primary == "Value" && x.Alternate == string.Format("Parameter{0:d}", param.Id));
                        if (p != null)
                            point.Components.Add(p.Detail);
                    }
                    else
                    {
                        var limit = associatedObject as MeasurementResultLimitInfo;
                        if (limit != null)
                        {
                            var p = command.Parameters.FirstOrDefault(x => x.Primary == "Value" && x.Alternate == string.Format("Limit{0:d}", limit.Id));
                            if (p != null)
                                point.Components.Add(p.Detail);
                        }
                        else
                        {
                            var result_ = associatedObject as MeasurementResultInfo;
                            if (result_ != null)
                            {
                                var p = command.Parameters.FirstOrDefault(x => x.Primary == "Value" && x.Alternate == string.Format("Result{0:d}", result_.Id));
                                if (p != null)
                                    point.Components.Add(p.Detail);
                            }
                        }
                    }
                }

                return result;
            }
            #endregion

            /// <summary>
            /// Provides the build version.
            /// </summary>
            public static class BuildInfo
            {
                /// <summary>
                /// Gets the build version.
                /// </summary>
                public static VersionInfo BuildVersion { get; } = VersionInfo.Parse("0.0.0.0");
            }
        }

        /// <summary>
        /// Defines messages which will open up different views on the testbox.
        /// </summary>
        public enum TouchTestMessage
        {
            /// <summary>
            /// Automatic proceed or not required is given.
            /// </summary>
            Required,
            /// <summary>
            /// The test has passed.
            /// </summary>
            Passed,
            /// <summary>
            /// The test has failed.
            /// </summary>
            Failed
        }
    }
}
