/// <summary>
/// A parameter entry that Mi3108MeasurementTranslator.RowTranslator.ParameterRecordFilter selects; nothing reads it yet.
/// </summary>
internal class ParameterRecord
{
}
