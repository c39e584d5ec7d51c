using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Communication.Standard;
using Ion.Sdk.Ici.Communication.Standard.MI3102;
using Ion.Sdk.Ipp;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Commands reading values and the instrument information from the instrument.
/// </summary>
internal static class InstrumentCommands
{
	#region Public Methods

	/// <summary>
	/// Reads the count of stored results.
	/// </summary>
	/// <param name="ippConnection">The ipp connection.</param>
	/// <param name="cancelCheck">The cancel check.</param>
	/// <returns>The count read from the instrument</returns>
	public static CommandResult<int> ReadIntValue(IppConnection ippConnection, Func<bool> cancelCheck)
	{
		// The name does not say what is read; it forwards to the stored result count. Cancellation
		// is decided only by the cancelCheck passed in.
		return StandardInstrumentCommands.GetStoredResultCount(ippConnection, cancelCheck);
	}

	/// <summary>
	/// Reads the measurement results as string list.
	/// </summary>
	/// <param name="ippConnection">The ipp connection.</param>
	/// <param name="chunkLength">Length of the chunk.</param>
	/// <param name="charset">The CharSet Encoding.</param>
	/// <param name="cancelCheck">The cancel check.</param>
	/// <returns>The lines read from the instrument</returns>
	public static CommandResult<IEnumerable<String>> ReadTextLines(IppConnection ippConnection, int chunkLength, Encoding charset, Func<bool> cancelCheck)
	{
		// chunkLength and charset are passed through unchanged, so the caller decides the transfer
		// size and how the bytes become text.
		return StandardInstrumentCommands.ReadMeasurementResults(ippConnection, chunkLength, charset, cancelCheck);
	}

	/// <summary>
	/// Reads the count of stored names.
	/// </summary>
	/// <param name="ippConnection">The ipp connection.</param>
	/// <param name="cancelCheck">The cancel check.</param>
	/// <returns>The count read from the instrument</returns>
	public static CommandResult<int> ReadStatusValue(IppConnection ippConnection, Func<bool> cancelCheck)
	{
		// Despite the name, this returns the count of stored names, not a status.
		return StandardInstrumentCommands.GetStoredNameCount(ippConnection, cancelCheck);
	}

	/// <summary>
	/// Reads the measurement name.
	/// </summary>
	/// <param name="ippConnection">The ipp connection.</param>
	/// <param name="chunkLength">Length of the chunk.</param>
	/// <param name="charset">The CharSet Encoding.</param>
	/// <param name="cancelCheck">The cancel check.</param>
	/// <returns>The text read from the instrument</returns>
	public static CommandResult<String> ReadText(IppConnection ippConnection, int chunkLength, Encoding charset, Func<bool> cancelCheck)
	{
		// Reads a single measurement name with the same chunk and encoding rules as the result
		// lines.
		return StandardInstrumentCommands.ReadMeasurementName(ippConnection, chunkLength, charset, cancelCheck);
	}

	/// <summary>
	/// Reads the instrument information.
	/// </summary>
	/// <param name="ippConnection">The ipp connection.</param>
	/// <param name="cancelCheck">The cancel check.</param>
	/// <returns>The string list read from the instrument</returns>
	public static CommandResult<IEnumerable<String>> ReadInstrumentInfo(IppConnection ippConnection, Func<bool> cancelCheck)
	{
		// The identification request is built by the MI3102 helper, so this model shares that
		// model's command for reading instrument information. If that helper changes, this model's
		// identification changes with it.
		FilteredCommand getIdCommand = Mi3102Utility.Commands.CreateGetInstrumentInfoCommand();
		CommandResult<IEnumerable<String>> getIdResult = StandardTools.SendCommand(ippConnection, getIdCommand, cancelCheck);

		// Cancelled  
		if (true == getIdResult.WasCanceled)
		{
			// On cancellation the result is rebuilt with the cancel flag set and whatever value
			// the send returned, so the caller sees the cancel even when the value is partial or
			// empty. Only the flag and the value are carried over; nothing else on the send result
			// reaches the caller.
			return new CommandResult<IEnumerable<String>>(true, getIdResult.Value);
		}

		// This branch differs from the cancelled one only in the flag. A completed send is passed
		// on as not cancelled, and its value is forwarded without any check for null or empty.
		return new CommandResult<IEnumerable<String>>(false, getIdResult.Value);
	}

	#endregion
}
