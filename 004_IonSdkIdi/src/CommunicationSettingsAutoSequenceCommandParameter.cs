/*
 * Keeps the communication channel of the parameter with id 14 as an enum and its text form, "USB"
 * or "RS232PC", in step. The Channel setter stores the value and hands its text to SetText, and
 * OnTextSet parses text back into the field. The field and the default both start at USB, and
 * nothing changes the readonly default, so GetDefaultText always yields "USB".
 */
using System;

namespace Ion.Sdk.Idi
{
	public class CommunicationSettingsAutoSequenceCommandParameter : AutoSequenceCommandParameter
	{
		internal const int ID = 14;

		protected internal override int Id => ID;

		private static class CommandTypes
		{
			public const string USB = "USB";
			public const string RS232PC = "RS232PC";
		}

		public enum CommunicationChannel
		{ 
			RS232PC,

			USB
		}

		private CommunicationChannel communicationChannel = CommunicationChannel.USB;

		private readonly CommunicationChannel defaultCommunicationChannel = CommunicationChannel.USB;

		public CommunicationChannel Channel
		{
			get
			{
				return communicationChannel;
			}

			internal set
			{
				communicationChannel = value;

				SetText(CommunicationChannelToText(value));
			}
		}

		internal CommunicationSettingsAutoSequenceCommandParameter()
		{

		}

		/// <summary>
		/// Maps each channel to its wire text; a value outside the enum, such as a cast integer,
		/// throws.
		/// </summary>
		private static string CommunicationChannelToText(CommunicationChannel value)
		{
			switch (value)
			{
				case CommunicationChannel.USB:

					return CommandTypes.USB;

				case CommunicationChannel.RS232PC:

					return CommandTypes.RS232PC;
			}
			throw new ArgumentException("Invalid CommunicationChannel value");
		}

		/// <summary>
		/// Only surrounding spaces are ignored and the match is case-sensitive, so " USB " gives
		/// USB while "usb" throws.
		/// </summary>
		private static CommunicationChannel TextToCommunicationChannel(string value)
		{
			string trimmed = value.Trim();

			if (trimmed == CommandTypes.USB)
			{
				return CommunicationChannel.USB;
			}

			if (trimmed == CommandTypes.RS232PC)
			{
				return CommunicationChannel.RS232PC;
			}

			throw new ArgumentException("Invalid value: '" + value + "' expected either: " + CommandTypes.USB + " or " + CommandTypes.RS232PC);
		}

		protected override string GetDefaultText()
		{
			return CommunicationChannelToText(defaultCommunicationChannel);
		}

		protected override void OnTextSet(string text)
		{
			communicationChannel = TextToCommunicationChannel(text);
		}
	}
}
