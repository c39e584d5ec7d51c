/*
 * Instrument record holding identity, version and licence data, with a reflection-based copy and a
 * composite key builder. Copy calls the copy constructor, which transfers every instance property,
 * public or not, from the original. It then gives the copy its own licence entries. CalculateGuid
 * joins four identifying values into one string.
 */
using Ion.Sdk.Framework.Mapper;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Ion.Sdk.Ici.Data
{
	internal class IciInstrument : IciDataObject<IciInstrument>
	{
		#region Properties

		#region Not-Mapped

		internal string Producer { get; set; }
		internal string Name { get; set; }
		internal string InstrumentCode { get; set; }
		internal string Language { get; set; }
		internal string FirmData { get; set; }
		internal int NumberOfMemoryLevels { get; set; }
		internal string StructureGuId { get; set; }
		internal string IppProtocol { get; set; }
		internal string CommProtocolVersion { get; set; }
		internal string DataDisplayVersion { get; set; }
		internal string BinaryMemoryLevelSystemVersion { get; set; }
		internal int InstrumentDbId { get; set; }
		#endregion // Not-Mapped

		#region Mapped

		public string Guid { get; internal set; }

		/// <summary>
		/// Mapping fills MiName from a source member with a different name.
		/// </summary>
		[Map (Source = "ElsalixInstrumentName")]
		public string MiName { get; internal set; }
		public DateTime CalibrationDate { get; internal set; }
		public string SerialNumber { get; internal set; }
		public string SoftwareVersion { get; internal set; }
		public string HardwareVersion { get; internal set; }
		internal string DocVersion { get; set; }
		internal string FuseVersion { get; set; }
		public string ProfileCode { get; set; }
		public string UserData { get; internal set; }

		/// <summary>
		/// Starts as an empty list, so a newly constructed instance never has null Licences.
		/// </summary>
		internal List<InstrumentLicences> Licences { get; set; } = new List<InstrumentLicences> ();
		#endregion // Mapped

		#endregion // Properties

		#region Constructors

		public IciInstrument ()
		{
		}

		internal IciInstrument (IciInstrument originalInstance)
		{
			// Includes non-public properties so the internal, not-mapped fields are copied too.
			var properties = typeof (IciInstrument).GetProperties (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

			for (int noOfprop = 0; noOfprop < properties.Length; noOfprop++) {
				var propInfo = properties[noOfprop];

				if (propInfo.GetValue (this, null) != propInfo.GetValue (originalInstance, null)) {
					// Strings and the Licences list are copied by reference at this step.
					propInfo.SetValue (this, propInfo.GetValue (originalInstance, null), null);
				}
			}

			// Replaces the list copied by reference above with fresh entries, so editing the
			// copy's licences leaves the original's entries untouched.
			this.Licences = originalInstance.Licences.ConvertAll (licence => new InstrumentLicences { Id = licence.Id, Value = licence.Value });
		}
		#endregion // Constructors

		#region Public methods

		public override IciInstrument Copy ()
		{
			var copy = new IciInstrument (this);
			return copy;
		}

		internal string CalculateGuid ()
		{
			// For example, serial "SN1", software "2.0" and hardware "1.1" give
			// "SN1::<date>::2.0::1.1". The date is formatted with the current culture.
			return string.Format ("{0}::{1}::{2}::{3}", this.SerialNumber, this.CalibrationDate, this.SoftwareVersion, this.HardwareVersion);
		}
		#endregion // Public methods
	}

	/// <summary>
	/// Plain id and value pair for one instrument licence.
	/// </summary>
	internal class InstrumentLicences
	{
		public int Id { get; set; }
		public string Value { get; set; }
	}
}
