// Hand-written in the form flatc emits for C# (Google.FlatBuffers): the `mucore` tables of the
// instrument's custom-list file (dataFromFile.bin), read and written by Channel.CustomList
// (CustomList.cs, CustomList.Writers.cs). The schema they follow, worked out from their callers:
//
//   namespace mucore;
//   table ParameterValue { value:string; }
//   table Parameter { id:int; values:[ParameterValue]; }
//   table DataFromFile { parameters:[Parameter]; }
//   root_type DataFromFile;

namespace mucore
{

using global::Google.FlatBuffers;

/// <summary>
/// Root table of the custom-list file. Like every struct here it holds only a Table, a position
/// plus the ByteBuffer, so making one allocates no copy of the data and each accessor reads the
/// bytes in place.
/// </summary>
public struct DataFromFile : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static DataFromFile GetRootAsDataFromFile(ByteBuffer _bb) { return GetRootAsDataFromFile(_bb, new DataFromFile()); }
  /// <summary>
  /// A FlatBuffers buffer opens with a 4-byte offset to the root table, counted from that spot.
  /// With Position 0 and a stored 12, the table starts at byte 12. The ByteBuffer's Position must
  /// therefore sit on the first byte of the file's data.
  /// </summary>
  public static DataFromFile GetRootAsDataFromFile(ByteBuffer _bb, DataFromFile obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public DataFromFile __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Slot 0 of the vtable is found at offset 4, and each further slot adds 2. An offset of 0 means
  /// the field was never written, giving null. Otherwise element j is a 4-byte relative offset at
  /// the vector start plus j*4 (j = 3 is 12 bytes in), which __indirect follows to the Parameter
  /// table. j is not checked here, so callers keep it below ParametersLength.
  /// </summary>
  public mucore.Parameter? Parameters(int j) { int o = __p.__offset(4); return o != 0 ? (mucore.Parameter?)(new mucore.Parameter()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  /// <summary>
  /// An absent vector reads as length 0, so a loop up to this length runs zero times on a file
  /// without parameters.
  /// </summary>
  public int ParametersLength { get { int o = __p.__offset(4); return o != 0 ? __p.__vector_len(o) : 0; } }

  /// <summary>
  /// Children come before their parent: the parameters vector must be finished before this call,
  /// since the builder keeps only one table or vector open at a time.
  /// </summary>
  public static Offset<mucore.DataFromFile> CreateDataFromFile(FlatBufferBuilder builder,
      VectorOffset parametersOffset = default(VectorOffset)) {
    builder.StartTable(1);
    DataFromFile.AddParameters(builder, parametersOffset);
    return DataFromFile.EndDataFromFile(builder);
  }

  public static void StartDataFromFile(FlatBufferBuilder builder) { builder.StartTable(1); }
  /// <summary>
  /// A default VectorOffset has Value 0, equal to the default passed here, so the builder leaves
  /// the field out and readers then see ParametersLength 0.
  /// </summary>
  public static void AddParameters(FlatBufferBuilder builder, VectorOffset parametersOffset) { builder.AddOffset(0, parametersOffset.Value, 0); }
  /// <summary>
  /// The builder fills its buffer from the end toward the front, so offsets are added from the last
  /// element down. Element 0 then lands at the lowest address and reads back as Parameters(0).
  /// StartVector is told the elements are 4 bytes wide and aligned to 4.
  /// </summary>
  public static VectorOffset CreateParametersVector(FlatBufferBuilder builder, Offset<mucore.Parameter>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static Offset<mucore.DataFromFile> EndDataFromFile(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<mucore.DataFromFile>(o);
  }
}

/// <summary>
/// One parameter of the custom list: its id and the values stored under it.
/// </summary>
public struct Parameter : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public Parameter __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Slot 0 holds a 4-byte int. A missing slot reads as 0, and this is also how an id of 0 comes
  /// back, since AddId leaves that value out.
  /// </summary>
  public int Id { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  /// <summary>
  /// Slot 1 sits at vtable offset 6. It is indexed like DataFromFile.Parameters, with j kept below
  /// ValuesLength.
  /// </summary>
  public mucore.ParameterValue? Values(int j) { int o = __p.__offset(6); return o != 0 ? (mucore.ParameterValue?)(new mucore.ParameterValue()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  public int ValuesLength { get { int o = __p.__offset(6); return o != 0 ? __p.__vector_len(o) : 0; } }

  public static Offset<mucore.Parameter> CreateParameter(FlatBufferBuilder builder,
      int id = 0,
      VectorOffset valuesOffset = default(VectorOffset)) {
    // Two slots: id in 0 and values in 1. Fields are placed by slot number, so the order of the
    // Add calls does not change what is read back.
    builder.StartTable(2);
    Parameter.AddValues(builder, valuesOffset);
    Parameter.AddId(builder, id);
    return Parameter.EndParameter(builder);
  }

  public static void StartParameter(FlatBufferBuilder builder) { builder.StartTable(2); }
  public static void AddId(FlatBufferBuilder builder, int id) { builder.AddInt(0, id, 0); }
  public static void AddValues(FlatBufferBuilder builder, VectorOffset valuesOffset) { builder.AddOffset(1, valuesOffset.Value, 0); }
  /// <summary>
  /// Added in reverse for the same reason as DataFromFile.CreateParametersVector, so Values(0) is
  /// data[0].
  /// </summary>
  public static VectorOffset CreateValuesVector(FlatBufferBuilder builder, Offset<mucore.ParameterValue>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static Offset<mucore.Parameter> EndParameter(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<mucore.Parameter>(o);
  }
}

public struct ParameterValue : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public ParameterValue __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Decodes the string the slot points to. The result is null when no value was added for this
  /// entry.
  /// </summary>
  public string Value { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }

  public static Offset<mucore.ParameterValue> CreateParameterValue(FlatBufferBuilder builder,
      StringOffset valueOffset = default(StringOffset)) {
    builder.StartTable(1);
    ParameterValue.AddValue(builder, valueOffset);
    return ParameterValue.EndParameterValue(builder);
  }

  public static void StartParameterValue(FlatBufferBuilder builder) { builder.StartTable(1); }
  /// <summary>
  /// The string must be made with builder.CreateString before StartParameterValue, as no string can
  /// be written while a table is open.
  /// </summary>
  public static void AddValue(FlatBufferBuilder builder, StringOffset valueOffset) { builder.AddOffset(0, valueOffset.Value, 0); }
  public static Offset<mucore.ParameterValue> EndParameterValue(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<mucore.ParameterValue>(o);
  }
}


}
