/// <summary>
/// A parameter entry that MeasurementTranslator2.RowTranslator.ParameterRecordFilter selects; nothing reads it yet.
/// </summary>
internal class ParameterRecord
{
}
