/*
 * Exposes a log message as a type string paired with its text.
 */
namespace Ion.Sdk.Idi
{
	public interface ILogMessage
	{
		string Type { get; }

		string Text { get; }
	}
}
