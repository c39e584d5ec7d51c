/*
 * Frames an IPP data package payload as '{', an encoding letter, the encoded content and '}', and
 * parses that layout back out of a serialized package. The constructor taking device and port
 * values stores raw content and an encoding for AdditionalData to serialize. The byte-array
 * constructor lets the base class parse the header and CRC, then reads the encoding letter at
 * index 8 and the payload after it. Three nested encoders turn raw bytes into wire text and back,
 * selected through the Encoding enum, and fromEncoding and toEnconding map that enum to and from
 * its wire letter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ion.Sdk.Ipp
{
	internal abstract class DataIppPackage : BaseIppPackage
	{
		// Special chars 
		private const char DATA_START_VALUE = '{';
		private const char DATA_END_VALUE = '}';
		private const char HEX_INDICATOR_VALUE = '#';

		/// <summary>
		/// Raw, unencoded payload; null means no payload and yields nothing between the braces.
		/// </summary>
		private IList<byte> content;
		private Encoding encoding;

		/// <summary>
		/// Maps an encoding to its wire letter: Utf8 to 'A', Hex to 'H', Base64 to '6'; any other
		/// value throws, so AdditionalData cannot serialize it.
		/// </summary>
		private char fromEncoding(Encoding value)
		{
			char result;

			switch (value)
			{
				case Encoding.Utf8:
					result = 'A';
					break;
				case Encoding.Hex:
					result = 'H';
					break;
				case Encoding.Base64:
					result = '6';
					break;
				default:
					throw new ArgumentException("Not implemented");
			}
			return result;
		}

		/// <summary>
		/// Inverse of fromEncoding; an unknown letter at the encoding position throws
		/// ArgumentException out of the parsing constructor.
		/// </summary>
		private Encoding toEnconding(char value)
		{
			Encoding encoding;

			switch (value)
			{
				case 'A':
					encoding = Encoding.Utf8;
					break;
				case 'H':
					encoding = Encoding.Hex;
					break;
				case '6':
					encoding = Encoding.Base64;
					break;
				default:
					throw new ArgumentException("Not implemented");
			}
			return encoding;
		}

		/// <summary>
		/// Unlike the two mappings above, an unknown encoding falls back to the escaping UTF-8
		/// encoder instead of throwing.
		/// </summary>
		private IEncoder getEncoder(Encoding encoding)
		{
			switch (encoding)
			{
				case Encoding.Utf8:
					return new Utf8Encoder();
				case Encoding.Hex:
					return new HexEncoder();
				case Encoding.Base64:
					return new Base64Encoder();
				default:
					return new Utf8Encoder();
			}
		}


		/// <summary>
		/// Builds the payload section that follows the base header. Example: Hex encoding with
		/// content 0x01, 0xAB yields the bytes of "{H01AB}".
		/// </summary>
		protected override byte[] AdditionalData
		{
			get
			{
				var buffer = new List<byte>();
				IEncoder encoder = default(IEncoder);

				// StartChar
				buffer.Add((byte)DATA_START_VALUE);
				// Encoding type
				buffer.Add((byte)fromEncoding(encoding));

				encoder = getEncoder(encoding);

				//  Char values
				if (content != null)
				{
					buffer.AddRange(encoder.Encode(content));
				}

				// End char
				buffer.Add((byte)DATA_END_VALUE);

				return buffer.ToArray();
			}
		}

		protected override int MinPackageSize
		{
			get
			{
				// Adds the three framing bytes of this class: start char, encoding letter and end
				// char.
				return base.MinPackageSize + 3;
			}
		}

		public override bool DemandAcknowledge
		{
			get
			{
				// Every packet type asks for an acknowledgement except NoAck.
				return (PacketId != PacketTypeId.NoAck);
			}
		}

		public override IList<byte> GetContent()
		{
			return content;
		}

		public DataIppPackage(char fromDevice, char toDevice, char srcPort, char dstPort, IList<byte> content, Encoding encoding) : base(fromDevice, toDevice, srcPort, dstPort)
		{
			this.content = content;
			this.encoding = encoding;
		}

		public DataIppPackage(byte[] serializedPackage) : base(serializedPackage)
		{
			int i = 0;
			bool isDataStarted = true;
			var buffer = new List<byte>(serializedPackage.Length);

            // Packages no longer than the header plus the three framing bytes throw ParseException
            // before any index is read.
            if(serializedPackage.Length <= MinPackageSize)
            {
                throw new ParseException(serializedPackage);
            }

			// With a failed CRC the payload is not read: content stays null and encoding defaults
			// to Utf8 instead of being taken from index 8.
			if (CrcStatus != CrcStatusType.Invalid)
			{
				encoding = toEnconding((char)serializedPackage[8]);
			}
			else
			{
				content = null;
				encoding = Encoding.Utf8;
				return;
			}

			// Skip start char
			for (i = 9; i < serializedPackage.Length; i++)
			{
				if (serializedPackage[i] == DATA_START_VALUE)
				{
					isDataStarted = true;
					continue;
				}

				if (serializedPackage[i] == DATA_END_VALUE)
				{
					break;
				}

				if (isDataStarted)
				{
					buffer.Add(serializedPackage[i]);
				}
			}

			// or do not copy values
			if (buffer.Count > 0)
			{
				content = getEncoder(encoding).Decode(buffer);
			}
			else
			{
				content = null;
			}
		}

		/// <summary>
		/// Escapes the bytes in specialValues as '#' plus two uppercase hex digits and passes all
		/// others through. The list includes '#', '{' and '}', so encoded content cannot end the
		/// payload early or be read as an escape. Example: 0x7D becomes "#7D".
		/// </summary>
		public class Utf8Encoder : IEncoder
		{
			private readonly byte[] specialValues = { 0x7E, 0x5E, 0x0D, 0x23, 0x7B, 0x7D, 0xFF, 0xFE, 0xFD };

			public IList<byte> Encode(IList<byte> values)
			{
				int i = 0;
				var result = new List<byte>(values.Count);


				for (i = 0; i < values.Count; i++)
				{
					if (specialValues.Contains(values[i]))
					{
						result.Add(0x23);
						result.AddRange(System.Text.Encoding.UTF8.GetBytes(values[i].ToString("X2")));
					}
					else
					{
						result.Add(values[i]);
					}
				}
				return result;
			}

			public IList<byte> Decode(IList<byte> values)
			{
				int i = 0, value = 0;
				var result = new List<byte>(values.Count);

				for (i = 0; i < values.Count; i++)
				{
					// '#' always starts an escape; the next two bytes are read as hex digits and
					// consumed by the two ++i, so "#7B" decodes to 0x7B.
					if (values[i] == HEX_INDICATOR_VALUE)
					{
						var stringValue = new StringBuilder();
						stringValue.Append((char)values[++i]);
						stringValue.Append((char)values[++i]);
						value = Convert.ToInt32(stringValue.ToString(), 16);
						result.Add(Convert.ToByte(value));
					}
					else
					{
						result.Add(values[i]);
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Writes every byte as two uppercase hex digits, doubling the length; Decode reads its
		/// input two characters at a time and so expects an even count.
		/// </summary>
		public class HexEncoder : IEncoder
		{

			public IList<byte> Encode(IList<byte> values)
			{
				int i = 0;
				var result = new List<byte>(values.Count);

				for (i = 0; i < values.Count; i++)
				{
					result.AddRange(System.Text.Encoding.UTF8.GetBytes(values[i].ToString("X2")));
				}

				return result;
			}

			public IList<byte> Decode(IList<byte> values)
			{
				int i = 0, value = 0;
				var result = new List<byte>(values.Count);
				var convert = new char[2];

				for (i = 0; i < values.Count; i += 2)
				{
					convert[0] = (char)values[i];
					convert[1] = (char)values[i + 1];
					value = Convert.ToInt32(new string(convert), 16);
					result.Add(Convert.ToByte(value));
				}

				return result;
			}
		}

		public class Base64Encoder : IEncoder
		{
			public IList<byte> Encode(IList<byte> values)
			{
				// Base64 length estimate: four-thirds of the input, truncated, then rounded up to
				// a multiple of 4. Example: 5 bytes gives 6, then 8 characters, the exact padded
				// length.
				var count = (long)(values.Count * 1.3333333333333333);

				if (count % 4 != 0)
				{
					count += 4 - count % 4;
				}

				var result = new char[count];

				Convert.ToBase64CharArray(values.ToArray(), 0, values.Count, result, 0);

				return System.Text.Encoding.UTF8.GetBytes(result);
			}

			public IList<byte> Decode(IList<byte> values)
			{
				// Base64 text is ASCII, so each byte maps to one char and values.Count equals the
				// char count.
				return Convert.FromBase64CharArray(System.Text.Encoding.UTF8.GetChars(values.ToArray()), 0, values.Count);
			}
		}

		public enum Encoding
		{
			Utf8,
			Hex,
			Base64,
		}

		public interface IEncoder
		{
			IList<byte> Encode(IList<byte> value);
			IList<byte> Decode(IList<byte> value);
		}
	}
}
