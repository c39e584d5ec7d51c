using System;
using System.Collections.Generic;
using System.Linq;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Standard.MI3295
{
	/// <summary>
	/// The Communication Channel for MI3295 instruments.
	/// </summary>
	/// <seealso cref="Ion.Sdk.Ici.StandardInstrumentChannelBase" />
	internal class Mi3295InstrumentChannel : StandardInstrumentChannelBase
	{
		#region Project Methods

		/// <summary>
		/// Downloads the current project from the instrument into a new project
		/// </summary>
		/// <param name="info">The IciProjectInfo object</param>
		/// <returns>The IciProject downloaded</returns>
		protected override IInstrumentChannelWorker<IciProject> _DownloadProject(IciProjectInfo info)
		{
			// Each call builds a new worker bound to the shared connection and this channel. The
			// download itself is done by the worker, not here.
			return new ProjectWorker(IppConnection, info, this);
		}

		/// <summary>
		/// Uploads the project to the instrument.
		/// </summary>
		/// <param name="project">The project to upload</param>
		/// <returns>A IInstrumentChannelWorker that handles the upload of the project</returns>
		protected override IInstrumentChannelWorker<bool> _UploadProject(IciProject project)
		{
			// The same sync worker serves both the single-project and the workspace uploads, so
			// changes to it affect both paths.
			return new ProjectSyncWorker(IppConnection, project, this);
		}

		protected override IInstrumentChannelWorker<bool> _UploadProject(Workspace workspace)
		{
			// Workspace overload of the upload above, using the same connection and channel.
			return new ProjectSyncWorker(IppConnection, workspace, this);
		}

		/// <summary>
		/// Deletes the project on the instrument.
		/// </summary>
		/// <param name="info">The IciProjectInfo object</param>
		/// <returns>The command result.</returns>
		protected override IInstrumentChannelWorker<bool> _DeleteProject(IciProjectInfo info)
		{
			// This model supports project download and upload but not deletion, so callers must
			// expect this exception.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Deletes the autotest group.
		/// </summary>
		/// <param name="info">The info.</param>
		/// <returns>The command result.</returns>
		protected override IInstrumentChannelWorker<bool> _DeleteAutotestGroup(IciAutoSequenceGroupInfo info)
		{
			// Autotest group deletion is likewise refused for this model.
			throw new NotSupportedException();
		}

		#endregion Project Methods

		#region Module Methods

		/// <summary>
		/// Gets the maximum of PV modules supported
		/// </summary>
		/// <returns>max of PV modules supported</returns>
		protected override IInstrumentChannelWorker<int> _GetMaxPvModules()
		{
			// The limit is reported as 0 through a worker rather than by throwing. Callers that
			// query the limit get a value, while the module download and upload below throw.
			return new ResultWorker<int>(this, 0);
		}

		/// <summary>
		/// Downloads the PV Module Configuration of the selected instrument.
		/// </summary>
		/// <returns>The list of PV Modules</returns>
		protected override IInstrumentChannelWorker<IEnumerable<IciPvModule>> _DownloadPvModules()
		{
			// Module methods is not part of MI3295
			throw new NotSupportedException();
		}

		/// <summary>
		/// Uploads the PV Module configuration to the selected instrument.
		/// </summary>
		/// <param name="pvModules">The list of the PV Modules</param>
		/// <returns>The command result</returns>
		protected override IInstrumentChannelWorker<bool> _UploadPvModules(IEnumerable<IciPvModule> pvModules)
		{
			// Module methods is not part of MI3295
			throw new NotSupportedException();
		}

		#endregion

		#region CustomList Methods

		/// <summary>
		/// Uploads the custom list to the testsystem.
		/// </summary>
		/// <returns>The command result.</returns>
		protected override IInstrumentChannelWorker<bool> _UploadCustomList(Data.CustomList.IciCustomList customList)
		{
			// CustomList methods is not part of MI3295
			throw new NotSupportedException();
		}

		/// <summary>
		/// Downloads the custom list from the testsystem.
		/// </summary>
		/// <returns>The command results.</returns>
		protected override IInstrumentChannelWorker<Data.CustomList.IciCustomList> _DownloadCustomList()
		{
			// CustomList methods is not part of MI3295
			throw new NotSupportedException();
		}

		#endregion

		#region Logs Download

		/// <summary>
		/// Downloads the logs.
		/// </summary>
		/// <param name="targetDir">The target dir.</param>
		/// <returns>The command result.</returns>
		protected override IInstrumentChannelWorker<string> _DownloadLogs(string targetDir)
		{
			// Log download is not refused; it yields a worker holding null instead of a directory
			// path. Callers must treat null as no logs.
			return new ResultWorker<string>(this, null);
		}

		#endregion Logs Download

		#region RawVintageDataConvertion

		/// <summary>
		///  Downloads all raw data and convert it in to rawVintageData string
		/// </summary>
		/// <returns>Tuple that contains list of rules as first item and list of testpoints as the second</returns>
		internal override IInstrumentChannelWorker<Tuple<List<string>, List<string>>> DownloadToRawVintageData()
		{
			// Raw data goes through InstrumentValuesWorker over the same connection. The tuple
			// holds the rules list first and the testpoints list second.
			return new InstrumentValuesWorker(IppConnection, this);
		}

		#endregion

		#region License

		/// <summary>
		/// Uploads the license to MI3295
		/// </summary>
		/// <returns>The command result</returns>
		internal override IInstrumentChannelWorker<bool> __UploadLicense(string licenseKey)
		{
			// License upload is refused for this model.
			throw new NotSupportedException();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Gets the communication protocol.
		/// </summary>
		/// <value>The communication protocol.</value>
		protected override ProtocolType _CommunicationProtocol
		{
			// Selects the protocol for this channel. It must match the model, or commands are
			// built for the wrong instrument.
			get { return ProtocolType.MI3295; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Mi3295InstrumentChannel" />
		/// class with the input parameters.
		/// </summary>
		/// <param name="ippConnection">The ipp connection.</param>
		/// <param name="instrumentInfo">The instrument info.</param>
		internal Mi3295InstrumentChannel(IppConnection ippConnection, InstrumentInfo instrumentInfo)
			: base(ippConnection, instrumentInfo)
		{

		}

		#endregion
	}
}
