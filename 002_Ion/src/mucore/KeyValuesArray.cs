// Hand-written in the form flatc emits for C# (Google.FlatBuffers): the `mucore` tables of the
// instrument's PV-modules file, read and written by Channel.PvModule (Channel.PvModule.cs). The schema they
// follow, worked out from their callers:
//
//   namespace mucore;
//   table SubParameter { id:int; value:string; }
//   table KvaParameter { id:int; sub_parameters:[SubParameter]; }
//   table KeyValuesArray { parameters:[KvaParameter]; }
//   root_type KeyValuesArray;

namespace mucore
{

using global::Google.FlatBuffers;

/// <summary>
/// Root of the PV-modules file. A read walks from KeyValuesArray to KvaParameter to SubParameter,
/// each step a new struct view over the same ByteBuffer.
/// </summary>
public struct KeyValuesArray : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static KeyValuesArray GetRootAsKeyValuesArray(ByteBuffer _bb) { return GetRootAsKeyValuesArray(_bb, new KeyValuesArray()); }
  /// <summary>
  /// The first 4 bytes from Position give the root table's distance from there. A stored 20 with
  /// Position 8 puts the table at byte 28.
  /// </summary>
  public static KeyValuesArray GetRootAsKeyValuesArray(ByteBuffer _bb, KeyValuesArray obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public KeyValuesArray __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Slot 0 at vtable offset 4. A missing vector gives null. Otherwise the j-th 4-byte entry, at
  /// vector start plus j*4, is a relative offset that __indirect turns into the KvaParameter's
  /// position. j is not bounds-checked, so stay below ParametersLength.
  /// </summary>
  public mucore.KvaParameter? Parameters(int j) { int o = __p.__offset(4); return o != 0 ? (mucore.KvaParameter?)(new mucore.KvaParameter()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  /// <summary>
  /// Zero when the file has no parameters vector, so iteration simply does nothing.
  /// </summary>
  public int ParametersLength { get { int o = __p.__offset(4); return o != 0 ? __p.__vector_len(o) : 0; } }

  /// <summary>
  /// The parameters vector, and everything inside it, must be complete before this call. The
  /// builder cannot open this table while another table or vector is still open.
  /// </summary>
  public static Offset<mucore.KeyValuesArray> CreateKeyValuesArray(FlatBufferBuilder builder,
      VectorOffset parametersOffset = default(VectorOffset)) {
    builder.StartTable(1);
    KeyValuesArray.AddParameters(builder, parametersOffset);
    return KeyValuesArray.EndKeyValuesArray(builder);
  }

  public static void StartKeyValuesArray(FlatBufferBuilder builder) { builder.StartTable(1); }
  public static void AddParameters(FlatBufferBuilder builder, VectorOffset parametersOffset) { builder.AddOffset(0, parametersOffset.Value, 0); }
  /// <summary>
  /// Offsets go in from the last element to the first because the builder grows backward.
  /// Parameters(0) then returns data[0].
  /// </summary>
  public static VectorOffset CreateParametersVector(FlatBufferBuilder builder, Offset<mucore.KvaParameter>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static Offset<mucore.KeyValuesArray> EndKeyValuesArray(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<mucore.KeyValuesArray>(o);
  }
}

/// <summary>
/// One PV-module parameter: an id and its list of sub-parameters.
/// </summary>
public struct KvaParameter : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public KvaParameter __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Slot 0. An absent field, which includes an id of 0 written through AddId, reads as 0.
  /// </summary>
  public int Id { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  /// <summary>
  /// Slot 1 at vtable offset 6, followed through the same 4-byte offset per element. Keep j below
  /// SubParametersLength.
  /// </summary>
  public mucore.SubParameter? SubParameters(int j) { int o = __p.__offset(6); return o != 0 ? (mucore.SubParameter?)(new mucore.SubParameter()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  public int SubParametersLength { get { int o = __p.__offset(6); return o != 0 ? __p.__vector_len(o) : 0; } }

  /// <summary>
  /// Builds a whole KvaParameter in one call. Build innermost first: value strings, then
  /// SubParameter tables, then their vector, then this table.
  /// </summary>
  public static Offset<mucore.KvaParameter> CreateKvaParameter(FlatBufferBuilder builder,
      int id = 0,
      VectorOffset subParametersOffset = default(VectorOffset)) {
    // Two slots are reserved. Each Add names its slot, so listing sub-parameters before the id is
    // not the read order.
    builder.StartTable(2);
    KvaParameter.AddSubParameters(builder, subParametersOffset);
    KvaParameter.AddId(builder, id);
    return KvaParameter.EndKvaParameter(builder);
  }

  public static void StartKvaParameter(FlatBufferBuilder builder) { builder.StartTable(2); }
  public static void AddId(FlatBufferBuilder builder, int id) { builder.AddInt(0, id, 0); }
  /// <summary>
  /// A default VectorOffset (Value 0) equals the default here, so no field is written and
  /// SubParametersLength reads 0.
  /// </summary>
  public static void AddSubParameters(FlatBufferBuilder builder, VectorOffset subParametersOffset) { builder.AddOffset(1, subParametersOffset.Value, 0); }
  /// <summary>
  /// Reverse insertion keeps data[0] as SubParameters(0).
  /// </summary>
  public static VectorOffset CreateSubParametersVector(FlatBufferBuilder builder, Offset<mucore.SubParameter>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static Offset<mucore.KvaParameter> EndKvaParameter(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<mucore.KvaParameter>(o);
  }
}

/// <summary>
/// One sub-parameter: an int id and a string value.
/// </summary>
public struct SubParameter : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public SubParameter __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public int Id { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  /// <summary>
  /// Slot 1. The string is decoded from where the offset points. It is null when the value was left
  /// out.
  /// </summary>
  public string Value { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }

  /// <summary>
  /// Create the value string with CreateString before calling this. A default StringOffset (Value
  /// 0) leaves the value out and the getter returns null.
  /// </summary>
  public static Offset<mucore.SubParameter> CreateSubParameter(FlatBufferBuilder builder,
      int id = 0,
      StringOffset valueOffset = default(StringOffset)) {
    builder.StartTable(2);
    SubParameter.AddValue(builder, valueOffset);
    SubParameter.AddId(builder, id);
    return SubParameter.EndSubParameter(builder);
  }

  public static void StartSubParameter(FlatBufferBuilder builder) { builder.StartTable(2); }
  /// <summary>
  /// An id of 0 equals the default, so it is not written and reads back as 0 from the missing slot.
  /// </summary>
  public static void AddId(FlatBufferBuilder builder, int id) { builder.AddInt(0, id, 0); }
  public static void AddValue(FlatBufferBuilder builder, StringOffset valueOffset) { builder.AddOffset(1, valueOffset.Value, 0); }
  public static Offset<mucore.SubParameter> EndSubParameter(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<mucore.SubParameter>(o);
  }
}


}
