using System.Collections.Generic;

namespace Ion.Sdk.Idi;

/// <summary>
/// Grouping of parts and measurements in a test sequence.
/// </summary>
public interface IAutoSequence
{
	/// <summary>
	/// Gets the globally unique identifier.
	/// </summary>
	string Guid
	{
		get;
	}

	/// <summary>
	/// Returns this sequence's measurements; the contract promises no order or count.
	/// </summary>
	IEnumerable<Measurement> GetAllMeasurements();

	IEnumerable<IInspection> GetAllInspections();
}
