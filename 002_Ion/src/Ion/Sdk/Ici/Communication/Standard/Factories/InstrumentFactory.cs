/*
 * Builds an IciInstrument from lines that each start with a numeric position, then a separator,
 * then a value. ParseMwhEntry splits each line, ParseFromMwhValues maps positions to fields, and
 * ParseLicense turns position 17 values into licences. The position 13 value is held until every
 * line is read, because where it goes depends on the position 14 profile code. The GUID is
 * computed last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Shared;

namespace Ion.Sdk.Ici.Communication.Standard.Factories
{
	internal static class InstrumentFactory
	{
		internal static IciInstrument ParseFromMwhValues(IEnumerable<string> valueIn)
		{
			List<string> list = valueIn.ToList<string>();
			IciInstrument iciInstrument = new IciInstrument();
			// Holds the position 13 value; if no such line arrives, an empty string is stored
			// later.
			string text = "";
			for (int i = 0; i < list.Count; i++)
			{
				// Positions not listed, such as 9, 18, 19 and 21, are ignored. A repeated position
				// overwrites the earlier value, except 17, which adds one licence per line.
				MwhPositionValue mwhPositionValue = InstrumentFactory.ParseMwhEntry(list[i]);
				if (mwhPositionValue.Position == 1)
				{
					iciInstrument.InstrumentCode = mwhPositionValue.Value;
				}
				else
				{
					if (mwhPositionValue.Position == 2)
					{
						iciInstrument.Name = mwhPositionValue.Value;
					}
					else
					{
						if (mwhPositionValue.Position == 3)
						{
							iciInstrument.MiName = mwhPositionValue.Value;
						}
						else
						{
							if (mwhPositionValue.Position == 4)
							{
								iciInstrument.SoftwareVersion = mwhPositionValue.Value;
							}
							else
							{
								if (mwhPositionValue.Position == 5)
								{
									iciInstrument.HardwareVersion = mwhPositionValue.Value;
								}
								else
								{
									if (mwhPositionValue.Position == 6)
									{
										iciInstrument.Language = mwhPositionValue.Value;
									}
									else
									{
										if (mwhPositionValue.Position == 7)
										{
											iciInstrument.SerialNumber = mwhPositionValue.Value;
										}
										else
										{
											if (mwhPositionValue.Position == 8)
											{
												iciInstrument.UserData = mwhPositionValue.Value;
											}
											else
											{
												if (mwhPositionValue.Position == 10)
												{
													iciInstrument.DocVersion = mwhPositionValue.Value;
												}
												else
												{
													if (mwhPositionValue.Position == 11)
													{
														// All spaces are removed before the exact-format
														// date parse.
														iciInstrument.CalibrationDate = DateTimeParseFactory.ParseDateTimeExact(mwhPositionValue.Value.Replace(" ", string.Empty));
													}
													else
													{
														if (mwhPositionValue.Position == 12)
														{
															string value = mwhPositionValue.Value.Replace(" ", string.Empty);
															int numberOfMemoryLevels;
															// A non-numeric level count stops the whole parse
															// with an exception that quotes the value.
															if (!int.TryParse(value, out numberOfMemoryLevels))
															{
																throw new Exception("Error during Number of Memory Levels parsing : " + value);
															}
															iciInstrument.NumberOfMemoryLevels = numberOfMemoryLevels;
														}
														else
														{
															if (mwhPositionValue.Position == 13)
															{
																text = mwhPositionValue.Value.Replace(" ", string.Empty);
															}
															else
															{
																if (mwhPositionValue.Position == 14)
																{
																	iciInstrument.ProfileCode = mwhPositionValue.Value.Replace(" ", string.Empty);
																}
																else
																{
																	if (mwhPositionValue.Position == 15)
																	{
																		iciInstrument.CommProtocolVersion = mwhPositionValue.Value.Replace(" ", string.Empty);
																	}
																	else
																	{
																		if (mwhPositionValue.Position == 16)
																		{
																			iciInstrument.BinaryMemoryLevelSystemVersion = mwhPositionValue.Value.Replace(" ", string.Empty);
																		}
																		else
																		{
																			if (mwhPositionValue.Position == 17)
																			{
																				// For example, "3 : ABC" becomes ["3","ABC"] after
																				// space removal and splitting; a value with no
																				// colon, or with more than one, is skipped silently.
																				string[] array = mwhPositionValue.Value.Replace(" ", string.Empty).Split(new char[] { ':' });
																				if (array.Length == 2)
																				{
																					iciInstrument.Licences.Add(InstrumentFactory.ParseLicense(array));
																				}
																			}
																			else
																			{
																				if (mwhPositionValue.Position == 20)
																				{
																					string text2 = mwhPositionValue.Value.Replace(" ", string.Empty);
																					int instrumentDbId;
																					if (!int.TryParse(text2, out instrumentDbId))
																					{
																						throw new Exception("Error during 20 row parsing : " + text2);
																					}
																					iciInstrument.InstrumentDbId = instrumentDbId;
																				}
																				else
																				{
																					if (mwhPositionValue.Position == 22)
																					{
																						iciInstrument.FuseVersion = mwhPositionValue.Value;
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// An empty or missing profile code keeps position 13 as the structure GUID.
			if (string.IsNullOrEmpty(iciInstrument.ProfileCode))
			{
				iciInstrument.StructureGuId = text;
			}
			else
			{
				OldInstrumentFamilyId oldInstrumentFamilyId = InstrumentDecoderHelper.DecodeOldInstrumentFamilyFromProfileCode(iciInstrument.ProfileCode);
				// The range is inclusive: the five family ids from EurotestXe to EurotestXe + 4
				// take position 13 as a structure GUID, and any other family takes it as the IPP
				// protocol.
				if (oldInstrumentFamilyId >= OldInstrumentFamilyId.EurotestXe && oldInstrumentFamilyId <= OldInstrumentFamilyId.EurotestXe + 4)
				{
					iciInstrument.StructureGuId = text;
				}
				else
				{
					iciInstrument.IppProtocol = text;
				}
			}
			// Runs after every field, including the position 13 choice, has been assigned.
			iciInstrument.Guid = iciInstrument.CalculateGuid();
			return iciInstrument;
		}

		/// <summary>
		/// Expects a numeric id followed by a value; because the array is passed as the format
		/// arguments, the error message shows the first element.
		/// </summary>
		private static InstrumentLicences ParseLicense(string[] data)
		{
			int id;
			if (!int.TryParse(data[0], out id))
			{
				string text = "error during license parsing : {0}";
				object[] array = data;
				throw new Exception(string.Format(text, array));
			}
			return new InstrumentLicences
			{
				Id = id,
				Value = data[1]
			};
		}

		/// <summary>
		/// Separators are tried in the order '.', ':', ';', '-', and the line is split at the first
		/// one found near the start. The key must convert to an int, and both parts are trimmed.
		/// For example, "12.Serial" gives 12 and "Serial". A line with no separator throws.
		/// </summary>
		internal static InstrumentFactory.MwhPositionValue ParseMwhEntry(string dataIn)
		{
			// The dot is searched only at index 1 or 2, or only at index 1 for lines shorter than
			// three characters, so "123.4" finds no dot and falls through to the other separators.
			int num = 2;
			if (dataIn.Length < 3)
			{
				num = 1;
			}
			int num2 = dataIn.IndexOf('.', 1, num);
			if (num2 > -1)
			{
				string text = dataIn.Substring(0, num2).Trim();
				string text2 = dataIn.Substring(num2 + 1, dataIn.Length - num2 - 1).Trim();
				return new InstrumentFactory.MwhPositionValue(Convert.ToInt32(text), text2);
			}
			// The other separators are searched at indexes 1 to 3, which allows keys of up to
			// three digits; Math.Min keeps the count inside short strings.
			num2 = dataIn.IndexOf(':', 1, Math.Min(3, dataIn.Length - 1));
			if (num2 > -1)
			{
				string text3 = dataIn.Substring(0, num2).Trim();
				string text4 = dataIn.Substring(num2 + 1, dataIn.Length - num2 - 1).Trim();
				return new InstrumentFactory.MwhPositionValue(Convert.ToInt32(text3), text4);
			}
			num2 = dataIn.IndexOf(';', 1, Math.Min(3, dataIn.Length - 1));
			if (num2 > -1)
			{
				string text5 = dataIn.Substring(0, num2).Trim();
				string text6 = dataIn.Substring(num2 + 1, dataIn.Length - num2 - 1).Trim();
				return new InstrumentFactory.MwhPositionValue(Convert.ToInt32(text5), text6);
			}
			// '-' is tried last, so "5:a-b" splits at the colon and gives the value "a-b".
			num2 = dataIn.IndexOf('-', 1, Math.Min(3, dataIn.Length - 1));
			if (num2 > -1)
			{
				string text7 = dataIn.Substring(0, num2).Trim();
				string text8 = dataIn.Substring(num2 + 1, dataIn.Length - num2 - 1).Trim();
				return new InstrumentFactory.MwhPositionValue(Convert.ToInt32(text7), text8);
			}
			string message = ResourceTextDecoder.DecodeText("", 62080);
			throw new Exception(message);
		}

		internal class MwhPositionValue
		{
			public int Position { get; set; }

			public string Value { get; set; }

			public MwhPositionValue(int position, string val)
			{
				this.Position = position;
				this.Value = val;
			}
		}
	}
}
