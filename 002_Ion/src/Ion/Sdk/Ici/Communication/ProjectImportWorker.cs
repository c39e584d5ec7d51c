/*
 * Uploads a project to the connected instrument over an IPP connection and returns true when the
 * upload loop finishes. The project is either given directly or converted from a workspace on the
 * first run. Inside the IPP communication wrapper, the instrument's reported info replaces the
 * project's instrument list, its language selects the text encoding and its profile code selects
 * the region. Translator output is appended to the project's own resources, internal memory is
 * cleared, and each non-empty carriage-return-separated segment is uploaded as a structure with
 * progress reports.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Ddr.Models.CommonModels;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects;
using Ion.Sdk.Ici.Communication.Standard.Factories;
using Ion.Sdk.Ici.Communication.Standard.MI3102.Translator;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Ion.Sdk.Ici.Communication
{
	internal class ProjectImportWorker : InstrumentChannelWorkerBase<bool>
	{
		/// <summary>
		/// Each constructor sets only one source; DoWork treats a null _project as the signal to
		/// convert _workspace.
		/// </summary>
		public ProjectImportWorker(IppConnection ippConnection, IciProject iciProject, InstrumentChannel instrumentChannel) : base(instrumentChannel)
		{
			this._ippConnection = ippConnection;
			if (iciProject == null)
			{
				throw new ArgumentNullException("iciProject");
			}
			this._project = iciProject;
		}

		public ProjectImportWorker(IppConnection ippConnection, Workspace workspace, InstrumentChannel instrumentChannel) : base(instrumentChannel)
		{
			this._ippConnection = ippConnection;
			if (workspace == null)
			{
				throw new ArgumentNullException("workspace");
			}
			this._workspace = workspace;
		}

		protected override async Task<bool> DoWork()
		{
			if (this._project == null)
			{
				// The converted project is stored, so later runs skip the conversion.
				IciProject project = await this._workspace.ToObjectAsync<IciProject>();
				this._project = project;
			}
			return await this.SendProject(this._project);
		}

		private Task<bool> SendProject(IciProject project)
		{
			return IppTools.UseIppCommunication<bool>(this._ippConnection, (IppConnection c) => this.SendProject(c, project));
		}

		private Task<bool> SendProject(IppConnection ippConnection, IciProject project)
		{
			Mi3102MainProjectTranslator translator = new Mi3102MainProjectTranslator();
			// Clearing first leaves the connected instrument as the only entry in the list.
			project.Instruments.Clear();
			CommandResult<IEnumerable<string>> infoResult = StandardInstrumentCommands.GetInfo(ippConnection, this.ShouldCancel);
			if (infoResult.WasCanceled)
			{
				this.HandlePossibleCancelRequest();
			}
			IciInstrument instrument = InstrumentFactory.ParseFromMwhValues(infoResult.Value.ToList<string>());
			project.Instruments.Add(instrument);
			Encoding languageEncoding = StandardInstrumentCommands.GetEncoding(instrument.Language);
			// Single throws unless exactly one variant matches the profile code, and only that
			// variant's first region is used.
			SimpleRegionInfo regionInfo = DataDisplayInfos.InstrumentVariantInfoList.Single((InstrumentVariantInfo x) => x.Code == instrument.ProfileCode).SimpleRegionInfoList[0];
			RegionChildMask rcm = new RegionChildMask(regionInfo.Id, (long)regionInfo.ChildMask);
			IEnumerable<IciProjectResource> resources = translator.Decompile(project, rcm);
			// ToList builds a new list, so appending translator output does not add to
			// project.Resources.
			List<IciProjectResource> uploadResources = project.Resources.ToList<IciProjectResource>();
			uploadResources.AddRange(resources);
			CommandResult<bool> clearMemoryResult = StandardInstrumentCommands.ClearInternalMemory(ippConnection, this.ShouldCancel);
			if (clearMemoryResult.WasCanceled)
			{
				this.HandlePossibleCancelRequest();
			}
			this.ReportProgress(0);
			// Empty segments are counted here too, which matches fileNumber. For example, "a\rb\r"
			// splits into 3 segments, so uploading "b" reports 100*2/3 = 66, and the final report
			// of 100 covers the trailing empty one.
			int totalFileCount = 0;
			foreach (IciProjectResource file in uploadResources)
			{
				totalFileCount += Encoding.UTF8.GetString(file.Read()).Split(new char[]
				{
					'\r'
				}).Length;
			}
			int fileNumber = 0;
			foreach (IciProjectResource resourceFile in uploadResources)
			{
				string[] files = Encoding.UTF8.GetString(resourceFile.Read()).Split(new char[]
				{
					'\r'
				});
				for (int i = 0; i < files.Length; i++)
				{
					string file2 = files[i];
					fileNumber++;
					if (!string.IsNullOrEmpty(file2))
					{
						CommandResult<bool> result = StandardInstrumentCommands.UploadStructure(ippConnection, file2, languageEncoding, this.ShouldCancel);
						// Multiplying before dividing keeps integer percentages. The divisor is at
						// least fileNumber, because every resource contributes at least one
						// segment.
						this.ReportProgress(100 * fileNumber / totalFileCount);
						bool wasCanceled = result.WasCanceled;
						if (wasCanceled)
						{
							this.HandlePossibleCancelRequest();
						}
					}
				}
			}
			this.ReportProgress(100);
			return Task.FromResult<bool>(true);
		}

		private readonly IppConnection _ippConnection;

		private IciProject _project;

		private readonly Workspace _workspace;
	}
}
