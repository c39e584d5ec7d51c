/*
 * Reads PV module data from an instrument over an IPP connection and compiles it into IciPvModule
 * objects. DoWork passes ReadModules to IppTools.UseIppCommunication. ReadModules gets instrument
 * info to pick the text encoding, asks EstablishCommunication for a count and fetches that many
 * status texts. It then hands those texts and the info values to
 * Mi3108MainProjectTranslator.CompilePvModules.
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
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ipp;

internal class PvModuleLoader : InstrumentChannelWorkerBase<IEnumerable<IciPvModule>>
{
	private readonly IppConnection channel;

	private Task<IEnumerable<IciPvModule>> LoadModules()
	{
		return IppTools.UseIppCommunication(channel, ReadModules);
	}

	protected override Task<IEnumerable<IciPvModule>> DoWork()
	{
		return LoadModules();
	}

	public PvModuleLoader(IppConnection channel, InstrumentChannel ic)
		: base(ic)
	{
		this.channel = channel;
	}

	private Task<IEnumerable<IciPvModule>> ReadModules(IppConnection connection)
	{
		CommandResult<IEnumerable<string>> mwhValues = StandardInstrumentCommands.GetInfo(connection, ShouldCancel);
		if (mwhValues.WasCanceled)
		{
			HandlePossibleCancelRequest();
		}
		IciInstrument instrument = InstrumentFactory.ParseFromMwhValues(mwhValues.Value.ToList());
		Encoding encoding = StandardInstrumentCommands.GetEncoding(instrument.Language);
		// The count returned here bounds the status loop, so it is read after the encoding is
		// known and before any status request.
		CommandResult<int> commandResult = ChannelCommands.EstablishCommunication(connection, encoding, ShouldCancel);
		if (commandResult.WasCanceled)
		{
			HandlePossibleCancelRequest();
		}
		int count = commandResult.Value;
		StringBuilder stringBuilder = new StringBuilder();
		// Progress is i out of count, so 4 entries report 25, 50, 75, 100. A count of zero skips
		// the loop, so the division never runs.
		for (int i = 1; i <= count; i++)
		{
			CommandResult<string> commandResult2 = ChannelCommands.GetInstrumentStatus(connection, i, encoding, ShouldCancel);
			if (commandResult2.WasCanceled)
			{
				HandlePossibleCancelRequest();
			}
			stringBuilder.Append(commandResult2.Value);
			stringBuilder.Append(ResourceTextDecoder.DecodeText("", 57668));
			ReportProgress(100 * i / count);
		}
		// Both buffers hold UTF-8 bytes whatever encoding was used to read them: the concatenated
		// status texts and the info values joined into one string.
		List<IciProjectResource> list = new List<IciProjectResource>(1)
		{
			new IciProjectResource.Buffer(ResourceTextDecoder.DecodeText("筵菥筩符竅竛竅笎竆筦符笍符灠灢灃灟灕灠灢灆灘灟灠灢灜灢灛笛", 57547), string.Empty, Encoding.UTF8.GetBytes(stringBuilder.ToString())),
			new IciProjectResource.Buffer(ResourceTextDecoder.DecodeText("筩符竅竛竅笎竆筦符笍符磸磺磸磽磿磢磼磺磾磽磁磺磃磺磾磽磺礚濽瀯篧礅瀮瀾炍灞灢灁灕灎灚炗灞礌礚筦符竅竛竅笎竆筦符笍符淢酤优也劄竅竛竅笎竆筦符笍符笍酤拉幻扼", 58768), string.Empty, Encoding.UTF8.GetBytes(string.Join(ResourceTextDecoder.DecodeText("", 63381), mwhValues.Value)))
		};
		Mi3108MainProjectTranslator translator = new Mi3108MainProjectTranslator();
		IEnumerable<IciPvModule> compiledModules = translator.CompilePvModules(list);
		ReportProgress(100);
		return Task.FromResult(compiledModules);
	}
}
