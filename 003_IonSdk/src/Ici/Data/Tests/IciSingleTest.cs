/*
 * Test that wraps exactly one measurement. Every IciTest property reads and writes straight
 * through to that measurement, so this class holds no other state. Copy goes through the copy
 * constructor, which copies the measurement.
 */
using System;
using System.Linq;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Ici.Data.Tests
{
	internal class IciSingleTest : IciTest
	{
		#region Public properties

		public IciMeasurement Measurement { get; }
		#region Overridden from IciTest

		public override string Guid { get => this.Measurement.Guid; set => this.Measurement.Guid = value; }
		public override string BaseGuid { get => this.Measurement.BaseGuid; set => this.Measurement.BaseGuid = value; }

		/// <summary>
		/// Skipped by mapping. Reads the first instrument guid, or an empty string when there is
		/// none.
		/// </summary>
		[Map (Ignore = true)]
		public override string InstrumentGuid
		{
			get => this.Measurement.InstrumentGuids.FirstOrDefault () ?? string.Empty;
			set
			{
				// A null or empty value is ignored. Once a guid is present, setting another one
				// throws, so this can be set only once.
				if (!string.IsNullOrEmpty (value)) {
					if (this.Measurement.InstrumentGuids.Count > 0) {
						throw new ArgumentException ("TODO => Handle multiple instruments scenario");
					}

					this.Measurement.InstrumentGuids.Add (value);
				}
			}
		}
		public override string UserGuid { get => this.Measurement.UserGuid; set => this.Measurement.UserGuid = value; }
		public override GeneralStatus Status { get => this.Measurement.Status; set => this.Measurement.Status = value; }
		#endregion // Overridden from IciTest
		#endregion // Public properties

		#region Constructors

		public IciSingleTest (IciMeasurement measurement)
		{
			// A null measurement is rejected here, because every property above dereferences
			// Measurement.
			if (measurement == null) {
				throw new NullReferenceException ("TODO => Handle single test without measurement");
			}

			this.Measurement = measurement;
		}

		internal IciSingleTest (IciSingleTest originalInstance)
		{
			// Uses the measurement's own Copy rather than reusing the original reference.
			this.Measurement = originalInstance.Measurement.Copy ();
		}
		#endregion // Constructors

		#region Public methods

		public override IciTest Copy ()
		{
			return new IciSingleTest (this);
		}
		#endregion // Public methods
	}
}
