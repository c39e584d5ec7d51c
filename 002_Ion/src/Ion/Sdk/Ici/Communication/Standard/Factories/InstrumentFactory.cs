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
			string text = "";
			for (int i = 0; i < list.Count; i++)
			{
				MwhPositionValue mwhPositionValue = InstrumentFactory.ParseMwhEntry(list[i]);
				bool flag = mwhPositionValue.Position == 1;
				if (flag)
				{
					iciInstrument.InstrumentCode = mwhPositionValue.Value;
				}
				else
				{
					bool flag2 = mwhPositionValue.Position == 2;
					if (flag2)
					{
						iciInstrument.Name = mwhPositionValue.Value;
					}
					else
					{
						bool flag3 = mwhPositionValue.Position == 3;
						if (flag3)
						{
							iciInstrument.MiName = mwhPositionValue.Value;
						}
						else
						{
							bool flag4 = mwhPositionValue.Position == 4;
							if (flag4)
							{
								iciInstrument.SoftwareVersion = mwhPositionValue.Value;
							}
							else
							{
								bool flag5 = mwhPositionValue.Position == 5;
								if (flag5)
								{
									iciInstrument.HardwareVersion = mwhPositionValue.Value;
								}
								else
								{
									bool flag6 = mwhPositionValue.Position == 6;
									if (flag6)
									{
										iciInstrument.Language = mwhPositionValue.Value;
									}
									else
									{
										bool flag7 = mwhPositionValue.Position == 7;
										if (flag7)
										{
											iciInstrument.SerialNumber = mwhPositionValue.Value;
										}
										else
										{
											bool flag8 = mwhPositionValue.Position == 8;
											if (flag8)
											{
												iciInstrument.UserData = mwhPositionValue.Value;
											}
											else
											{
												bool flag9 = mwhPositionValue.Position == 10;
												if (flag9)
												{
													iciInstrument.DocVersion = mwhPositionValue.Value;
												}
												else
												{
													bool flag10 = mwhPositionValue.Position == 11;
													if (flag10)
													{
														iciInstrument.CalibrationDate = DateTimeParseFactory.ParseDateTimeExact(mwhPositionValue.Value.Replace(" ", string.Empty));
													}
													else
													{
														bool flag11 = mwhPositionValue.Position == 12;
														if (flag11)
														{
															string value = mwhPositionValue.Value.Replace(" ", string.Empty);
															int numberOfMemoryLevels;
															bool flag12 = !int.TryParse(value, out numberOfMemoryLevels);
															if (flag12)
															{
																throw new Exception("Error during Number of Memory Levels parsing : " + value);
															}
															iciInstrument.NumberOfMemoryLevels = numberOfMemoryLevels;
														}
														else
														{
															bool flag13 = mwhPositionValue.Position == 13;
															if (flag13)
															{
																text = mwhPositionValue.Value.Replace(" ", string.Empty);
															}
															else
															{
																bool flag14 = mwhPositionValue.Position == 14;
																if (flag14)
																{
																	iciInstrument.ProfileCode = mwhPositionValue.Value.Replace(" ", string.Empty);
																}
																else
																{
																	bool flag15 = mwhPositionValue.Position == 15;
																	if (flag15)
																	{
																		iciInstrument.CommProtocolVersion = mwhPositionValue.Value.Replace(" ", string.Empty);
																	}
																	else
																	{
																		bool flag16 = mwhPositionValue.Position == 16;
																		if (flag16)
																		{
																			iciInstrument.BinaryMemoryLevelSystemVersion = mwhPositionValue.Value.Replace(" ", string.Empty);
																		}
																		else
																		{
																			bool flag17 = mwhPositionValue.Position == 17;
																			if (flag17)
																			{
																				string[] array = mwhPositionValue.Value.Replace(" ", string.Empty).Split(new char[] { ':' });
																				bool flag18 = array.Length == 2;
																				if (flag18)
																				{
																					iciInstrument.Licences.Add(InstrumentFactory.ParseLicense(array));
																				}
																			}
																			else
																			{
																				bool flag19 = mwhPositionValue.Position == 20;
																				if (flag19)
																				{
																					string text2 = mwhPositionValue.Value.Replace(" ", string.Empty);
																					int instrumentDbId;
																					bool flag20 = !int.TryParse(text2, out instrumentDbId);
																					if (flag20)
																					{
																						throw new Exception("Error during 20 row parsing : " + text2);
																					}
																					iciInstrument.InstrumentDbId = instrumentDbId;
																				}
																				else
																				{
																					bool flag21 = mwhPositionValue.Position == 22;
																					if (flag21)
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
			bool flag22 = string.IsNullOrEmpty(iciInstrument.ProfileCode);
			if (flag22)
			{
				iciInstrument.StructureGuId = text;
			}
			else
			{
				OldInstrumentFamilyId oldInstrumentFamilyId = InstrumentDecoderHelper.DecodeOldInstrumentFamilyFromProfileCode(iciInstrument.ProfileCode);
				bool flag23 = oldInstrumentFamilyId >= OldInstrumentFamilyId.EurotestXe && oldInstrumentFamilyId <= OldInstrumentFamilyId.EurotestXe + 4;
				if (flag23)
				{
					iciInstrument.StructureGuId = text;
				}
				else
				{
					iciInstrument.IppProtocol = text;
				}
			}
			iciInstrument.Guid = iciInstrument.CalculateGuid();
			return iciInstrument;
		}

		private static InstrumentLicences ParseLicense(string[] data)
		{
			int id;
			bool flag = !int.TryParse(data[0], out id);
			if (flag)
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

		internal static InstrumentFactory.MwhPositionValue ParseMwhEntry(string dataIn)
		{
			int num = 2;
			bool flag = dataIn.Length < 3;
			if (flag)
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
			num2 = dataIn.IndexOf(':', 1, 3);
			if (num2 > -1)
			{
				string text3 = dataIn.Substring(0, num2).Trim();
				string text4 = dataIn.Substring(num2 + 1, dataIn.Length - num2 - 1).Trim();
				return new InstrumentFactory.MwhPositionValue(Convert.ToInt32(text3), text4);
			}
			num2 = dataIn.IndexOf(';', 1, 3);
			if (num2 > -1)
			{
				string text5 = dataIn.Substring(0, num2).Trim();
				string text6 = dataIn.Substring(num2 + 1, dataIn.Length - num2 - 1).Trim();
				return new InstrumentFactory.MwhPositionValue(Convert.ToInt32(text5), text6);
			}
			num2 = dataIn.IndexOf('-', 1, 3);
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
