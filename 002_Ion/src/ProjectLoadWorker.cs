/*
 * Loads a project from a connected instrument over an IPP connection and compiles it into an
 * IciProject. DoWork passes ReadProject to IppTools.UseIppCommunication, which runs it against the
 * connection. ReadProject queries instrument info, reads each stored result and name one by one,
 * and folds them into text buffers for Mi3108MainProjectTranslator. Progress climbs with each item
 * read, out of the combined count, and ends at 100.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard.Factories;
using Ion.Sdk.Ici.Communication.Standard.MI3108.Translator;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ipp;

internal class ProjectLoadWorker : InstrumentChannelWorkerBase<IciProject>
{
	private IppConnection channel;

	private Task<IciProject> LoadProject()
	{
		return IppTools.UseIppCommunication(channel, ReadProject);
	}

	protected override Task<IciProject> DoWork()
	{
		return LoadProject();
	}

	public ProjectLoadWorker(IppConnection channel, IciProjectInfo projectInfo, InstrumentChannel ic)
		: base(ic)
	{
		this.channel = channel;
	}

	/// <summary>
	/// The info values come first because the instrument language they carry picks the encoding
	/// used for every later read.
	/// </summary>
	private Task<IciProject> ReadProject(IppConnection connection)
	{
		CommandResult<IEnumerable<string>> mwhValues = StandardInstrumentCommands.GetInfo(connection, ShouldCancel);
		if (mwhValues.WasCanceled)
		{
			HandlePossibleCancelRequest();
		}
		IciInstrument instrument = InstrumentFactory.ParseFromMwhValues(mwhValues.Value.ToList());
		Encoding encoding = StandardInstrumentCommands.GetEncoding(instrument.Language);
		CommandResult<int> progCount = StandardInstrumentCommands.GetStoredResultCount(connection, ShouldCancel);
		if (progCount.WasCanceled)
		{
			HandlePossibleCancelRequest();
		}
		CommandResult<int> resourceCount = StandardInstrumentCommands.GetStoredNameCount(connection, ShouldCancel);
		if (resourceCount.WasCanceled)
		{
			HandlePossibleCancelRequest();
		}
		// Both loops share one progress scale over total. With 3 results and 2 names, the first
		// loop reports 20, 40, 60 and the second reports 80, 100. When total is zero neither loop
		// runs, so the division never sees zero.
		int resultCount = progCount.Value;
		int nameCount = resourceCount.Value;
		int total = resultCount + nameCount;
		List<string> results = new List<string>(resultCount);
		// Reads run from index 1 up to the count inclusive.
		for (int i = 1; i <= resultCount; i++)
		{
			CommandResult<IEnumerable<string>> commandResult = StandardInstrumentCommands.ReadMeasurementResults(connection, i, encoding, ShouldCancel);
			if (commandResult.WasCanceled)
			{
				HandlePossibleCancelRequest();
			}
			results.AddRange(commandResult.Value);
			ReportProgress(100 * i / total);
		}
		List<string> names = new List<string>(nameCount);
		for (int j = 1; j <= nameCount; j++)
		{
			CommandResult<string> commandResult2 = StandardInstrumentCommands.ReadMeasurementName(connection, j, encoding, ShouldCancel);
			if (commandResult2.WasCanceled)
			{
				HandlePossibleCancelRequest();
			}
			names.Add(commandResult2.Value);
			ReportProgress(100 * (j + resultCount) / total);
		}
		// Every item is followed by the terminator text. An item starting with the marker prefix
		// also gets a separator before it unless the text is still empty. So items A (marked), B,
		// C (marked) become A, B, separator, C, each one terminated.
		string resultsText = "";
		foreach (string item in results)
		{
			if (item.StartsWith(ResourceTextDecoder.DecodeText("豺豼豾豫诿詮詿詽赫豶豺豺豲豫豿豫豼谼", 60274)) && !string.IsNullOrEmpty(resultsText))
			{
				resultsText += ResourceTextDecoder.DecodeText("比毑氐谼", 59281);
			}
			resultsText = resultsText + item + ResourceTextDecoder.DecodeText("赼诿詮詿詽", 59158);
		}
		string namesText = "";
		foreach (string item2 in names)
		{
			if (item2.StartsWith(ResourceTextDecoder.DecodeText("赼诿詮詿詽诿詮詿詽赫赽赻赵赾赾赽赻赼诿詮詿詽谼", 61952)) && !string.IsNullOrEmpty(namesText))
			{
				namesText += ResourceTextDecoder.DecodeText("比毑氐谼", 59281);
			}
			namesText = namesText + item2 + ResourceTextDecoder.DecodeText("赼诿詮詿詽", 59158);
		}
		// Text read in the instrument's encoding is stored as UTF-8 bytes in three buffers: the
		// results text, the names text, and the info values joined by the terminator text. The
		// translator compiles the project from this list.
		List<IciProjectResource> resources = new List<IciProjectResource>(3)
		{
			new IciProjectResource.Buffer(ResourceTextDecoder.DecodeText("緆绦绗绋绒绮绅绤绅绾绢绂绚绗绑绮绅绛绤绤绯緆绦绗绋绒绨绕绥绋组绿绰绤绋绯绢眣绿绡绾", 57786), string.Empty, Encoding.UTF8.GetBytes(resultsText)),
			new IciProjectResource.Buffer(ResourceTextDecoder.DecodeText("专丕业专中丛両丳两丙両両両両丅両专丕业丈中丆両両业专中丛両丳両両両両両両両両両両両両両両両両両両丅両两両丮丢丫两丯丨両丨丅丂专丒丰両두丿丽丆丳两丐専丙也", 60911), string.Empty, Encoding.UTF8.GetBytes(namesText)),
			new IciProjectResource.Buffer(ResourceTextDecoder.DecodeText("两何丄丛东両丛东两乕教两丏两丮丙丅丳两丩且两丸我丨两两丨両丣丆两乇丿丒両東両两丬专两乍两乕寿乛両丟両丳丄两丮丙丅丩两丯丨求丛两丅两丳丆两丝丩丄丣丆丶要丑", 60561), string.Empty, Encoding.UTF8.GetBytes(string.Join(ResourceTextDecoder.DecodeText("赼诿詮詿詽", 59158), mwhValues.Value)))
		};
		Mi3108MainProjectTranslator project = new Mi3108MainProjectTranslator();
		IciProject compiledProject = project.Compile(resources);
		ReportProgress(100);
		return Task.FromResult(compiledProject);
	}
}
