using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ion.Sdk.Ipp
{
	/// <summary>
	/// Create and use IPP packages.
	/// </summary>
	internal static class IppPackageHelper
	{
		/// <summary>
		/// Return the IPP Terminal address 'p', Home Terminal.
		/// </summary>
		public const char HOME_ADDRESS = 'p';

		/// <summary>
		/// Return the IPP Terminal address 'G', Remote Terminal.
		/// </summary>
		public const char REMOTE_ADDRESS = 'G';

		/// <summary>
		/// Create a Standard IPP Package.
		/// </summary>
		/// <param name="content">The content of the package.</param>
		/// <param name="encoding">The encoding of the content.</param>
		/// <param name="from">From address, home ('p') or remote ('G').</param>
		/// <param name="to">To address, remote ('G') or home ('p').</param>
		/// <returns>A Standard IPP Package.</returns>
		public static StandardIppPackage CreateStandardPackage(IList<byte> content, DataIppPackage.Encoding encoding = DataIppPackage.Encoding.Utf8, char from = HOME_ADDRESS, char to = REMOTE_ADDRESS)
		{
			return new StandardIppPackage(from, to, '-', '-', content, encoding);
		}

		/// <summary>
		/// Create a Standard IPP Package.
		/// </summary>
		/// <param name="text">The text content of the package.</param>
		/// <param name="encoding">The <see cref="DataIppPackage.Encoding"/> of the content.</param>
		/// <param name="from">From address, home ('p') or remote ('G').</param>
		/// <param name="to">To address, remote ('G') or home ('p').</param>
		/// <returns>A Standard IPP Package.</returns>
		public static StandardIppPackage CreateStandardPackage(string text, DataIppPackage.Encoding encoding = DataIppPackage.Encoding.Utf8, char from = HOME_ADDRESS, char to = REMOTE_ADDRESS)
		{
			return new StandardIppPackage(from, to, '-', '-', ConvertTextToByteList(text), encoding);
		}

		/// <summary>
		/// Creates a textual IPP package.
		/// </summary>
		/// <param name="text">The text content of the package.</param>
		/// <param name="encoding">The encoding of the package.</param>
		/// <param name="waitForAnswer">Busy wait while getting the answer.</param>
		/// <returns>A textual IPP package.</returns>
		public static TextualIppPackage CreateTextualPackage(string text, Encoding encoding, bool waitForAnswer = false)
		{
			return new TextualIppPackage(text, encoding, waitForAnswer);
		}

		/// <summary>
		/// Creates a textual IPP package using UTF-8.
		/// </summary>
		/// <param name="text">The text content of the package.</param>
		/// <param name="waitForAnswer">Busy wait while getting the answer.</param>
		/// <returns>A textual IPP package.</returns>
		public static TextualIppPackage CreateTextualPackage(string text, bool waitForAnswer = false)
		{
			return new TextualIppPackage(text, Encoding.UTF8, waitForAnswer);
		}

		/// <summary>
		/// Convert the byte list to text using the given encoding or UTF-8.
		/// </summary>
		/// <param name="list">The byte list.</param>
		/// <param name="encoding">The encoding, or null for UTF-8.</param>
		/// <returns>The text.</returns>
		public static string ConvertByteListToText(IList<byte> list, Encoding encoding)
		{
			encoding = encoding ?? Encoding.UTF8;
			return encoding.GetString(list.ToArray());
		}

		/// <summary>
		/// Convert the byte list to text using UTF-8.
		/// </summary>
		/// <param name="list">The byte list.</param>
		/// <returns>The text.</returns>
		public static string ConvertByteListToText(IList<byte> list)
		{
			return ConvertByteListToText(list, Encoding.UTF8);
		}

		/// <summary>
		/// Convert the text to a byte list using a given encoding or UTF-8.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="encoding">The encoding, or null for UTF-8.</param>
		/// <returns>The byte list.</returns>
		public static IList<byte> ConvertTextToByteList(string text, Encoding encoding)
		{
			encoding = encoding ?? Encoding.UTF8;
			return encoding.GetBytes(text).ToList();
		}

		/// <summary>
		/// Convert the text to a byte list using UTF-8.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <returns>The byte list.</returns>
		public static IList<byte> ConvertTextToByteList(string text)
		{
			return ConvertTextToByteList(text, Encoding.UTF8);
		}

		/// <summary>
		/// Converts the given text to a hex text using <see cref="Encoding.UTF8"/> as
		/// the encoding. To be used when requests the package answer immediately from 
		/// the terminal. May happen on big requests.
		/// </summary>
		/// <param name="text">The text string to be converted to hex as UTF-8.</param>
		/// <param name="hexText">The converted text in hex.</param>
		/// <returns>'true' if the conversion was successful. 'false' otherwise.</returns>
		public static bool TryConvertTextToHexCodedUtf8(string text, out string hexText)
		{
			hexText = string.Empty;
			if (string.IsNullOrEmpty(text))
			{
				return false;
			}

			var bytes = Encoding.UTF8.GetBytes(text);
			return TryBytesToHex(bytes, out hexText);
		}

		/// <summary>
		/// Converts the given bytes to hex text.
		/// </summary>
		/// <param name="bytes">The bytes to be converted.</param>
		/// <param name="hex">The hexadecimal converted text.</param>
		/// <returns>'true' if the conversion was successful. 'false' otherwise.</returns>
		public static bool TryBytesToHex(byte[] bytes, out string hex)
		{
			hex = string.Empty;
			if (bytes == null || bytes.Length == 0)
			{
				return false;
			}

			var builder = new StringBuilder(bytes.Length * 2);
			for (int i = 0; i < bytes.Length; i++)
			{
				builder.Append(bytes[i].ToString("X2"));
			}

			hex = builder.ToString();
			return true;
		}
	}
}
