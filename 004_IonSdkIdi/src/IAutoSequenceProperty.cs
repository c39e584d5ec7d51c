namespace Ion.Sdk.Idi
{
    /// <summary>
    /// A property of an auto sequence, a step or a header.
    /// </summary>
    public interface IAutoSequenceProperty
    {
    }

    /// <summary>
    /// A parameter of a standard auto sequence command.
    /// </summary>
    public interface IAutoSequenceCommandParameter
    {
    }

    /// <summary>
    /// A configurator that the caller hands to a measurement (<see cref="EmptyMeasurement.SetConfigurator"/>).
    /// </summary>
    public interface IEmptyConfigurator
    {
    }
}
