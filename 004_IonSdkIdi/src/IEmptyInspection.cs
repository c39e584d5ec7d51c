using System.ComponentModel;

namespace Ion.Sdk.Idi;

/// <summary>
/// Inspection with a concept of an empty value
/// </summary>
public interface IEmptyInspection : IInspection, ITest, INotifyPropertyChanged
{
	/// <summary>
	/// Resets value of inspection to a default
	/// </summary>
	void ResetToDefaultValue();
}
