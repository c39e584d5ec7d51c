namespace Ion.Sdk.Idi;

/// <summary>
/// Command parameter where this property is set depending on if the on-the-fly value should be applied or not (based on the AutoSequenceCommandParameter's
/// description & the userProfileWriteFunctionOnTheFly)
/// </summary>
internal interface IAutoSequenceCommandParameterOnTheFly
{
	/// <summary>
	/// Gets or sets the flag indicating if command parameter shall be executed on-the-fly or not.
	/// </summary>
	/// <value><c>true</c> if execute on-the-fly, <c>false</c> otherwise</value>
	bool OnTheFly
	{
		get;
		// The flag can be set after construction; the interface does not define what applying
		// on-the-fly does.
		set;
	}
}
