/*
 * Registers protobuf-net member layouts for several helper types on the shared
 * LocalRuntimeTypeModel.Local model, with one static method per type. Each method checks Contains
 * first, so repeated calls do nothing. Each adds its type with Add(type, false), which skips
 * default attribute-based member discovery and uses only the explicit member list. Members get
 * field numbers 1, 2, 3 in listed order. These numbers define the wire format, so reordering,
 * inserting or removing a line changes how existing binary data is read. The name strings must
 * match a field or property on the type.
 */
using System;
using ProtoBuf;
using ProtoBuf.Meta;

namespace Ion.Sdk.Ddr.Repositories
{
    using Ion.Sdk.Ddr.Extensions;
    using Ion.Sdk.Ddr.Models.CommonModels;
    using Ion.Sdk.Ddr.Models.InstrumentModels;
    using Ion.Sdk.Ddr.Models.MeasurementModels;
    using Ion.Sdk.Ddr.Models.PropertiesModels;
    using Ion.Sdk.Ddr.Models.StructureObjectsModels;
    #region Common

    /// <summary>
    /// CommonAddSchema
    /// </summary>
    internal class CommonAddSchema
    {
        /// <summary>
        /// MeasurementResultLimitWithComparerSchemaInfo
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        internal static void MeasurementResultLimitWithComparerAddSchema(string folderPath = @".\BinMdls\")
        {
            // The guard keeps a second call from registering the type again on the shared model.
            if (!LocalRuntimeTypeModel.Local.Contains(typeof(MeasurementResultLimitWithComparerInfo)))
            {
                MetaType metaType = LocalRuntimeTypeModel.Local.Add(typeof(MeasurementResultLimitWithComparerInfo), false);
                // Starts at 1 because protobuf field numbers must be positive. Post-increment
                // gives LimitInfoId 1 and Comparer 2, and the last line uses i without
                // incrementing, giving ResultInfoId 3.
                int i = 1;
                metaType.Add(i++, "LimitInfoId");
                metaType.Add(i++, "Comparer");
                metaType.Add(i, "ResultInfoId");
            }
        }
        /// <summary>
        /// StructureObjectParentAddSchema.
        /// </summary>
        /// <param name="folderPath">
        /// The folder path.
        /// </param>
        internal static void StructureObjectParentAddSchema(string folderPath = @".\BinMdls\")
        {
            if (!LocalRuntimeTypeModel.Local.Contains(typeof(StructureObjectParentInfo)))
            {
                // StructureObjectId becomes field 1 and RegionInfoList field 2.
                MetaType metaType = LocalRuntimeTypeModel.Local.Add(typeof(StructureObjectParentInfo), false);
                int i = 1;
                metaType.Add(i++, "StructureObjectId");
                metaType.Add(i, "RegionInfoList");
            }
        }

        /// <summary>
        /// ParameterPropertiesAddSchema.
        /// </summary>
        /// <param name="folderPath">
        /// The folder path.
        /// </param>
        internal static void ParameterPropertiesAddSchema(string folderPath = @".\BinMdls\")
        {
            if (!LocalRuntimeTypeModel.Local.Contains(typeof(ParameterProperties)))
            {
                // AllowCustomDropDownValues is 1, AllowCustomValues 2 and IsObsolete 3. To append
                // a flag, change the last line to i++ and add the new member after it, so existing
                // numbers stay unchanged.
                MetaType metaType = LocalRuntimeTypeModel.Local.Add(typeof(ParameterProperties), false);
                int i = 1;
                metaType.Add(i++, "AllowCustomDropDownValues");
                metaType.Add(i++, "AllowCustomValues");
                metaType.Add(i, "IsObsolete");
            }
        }
        /// <summary>
        /// SimpleRegionsAddSchema.
        /// </summary>
        /// <param name="folderPath">
        /// The folder path.
        /// </param>
        internal static void SimpleRegionsAddSchema(string folderPath = @".\BinMdls\")
        {
            if (!LocalRuntimeTypeModel.Local.Contains(typeof(SimpleRegionInfo)))
            {
                // Id is field 1 and ChildMask field 2.
                MetaType metaType = LocalRuntimeTypeModel.Local.Add(typeof(SimpleRegionInfo), false);
                int i = 1;
                metaType.Add(i++, "Id");
                metaType.Add(i, "ChildMask");
            }
        }

        /// <summary>
        /// InstrumentPropertieAddSchema.
        /// </summary>
        /// <param name="folderPath">
        /// The folder path.
        /// </param>
        internal static void InstrumentPropertieAddSchema(string folderPath = @".\BinMdls\")
        {
            if (!LocalRuntimeTypeModel.Local.Contains(typeof(InstrumentProperties)))
            {
                // InstrumentProperties here and PcProperties below list the same four names in the
                // same order, so both use numbers 1 to 4 for these flags.
                MetaType metaType = LocalRuntimeTypeModel.Local.Add(typeof(InstrumentProperties), false);
                int i = 1;
                metaType.Add(i++, "EditableInSettings");
                metaType.Add(i++, "EditableLocal");
                metaType.Add(i++, "VisibleInSettings");
                metaType.Add(i, "VisibleLocal");
            }
        }
        /// <summary>
        /// InstrumentSupportAddSchema.
        /// </summary>
        /// <param name="folderPath">
        /// The folder path.
        /// </param>
        internal static void InstrumentSupportAddSchema(string folderPath = @".\BinMdls\")
        {
            if (!LocalRuntimeTypeModel.Local.Contains(typeof(InstrumentSupportInfo)))
            {
                // InstrumentVariantId is field 1 and IsDefaultValue field 2.
                MetaType metaType = LocalRuntimeTypeModel.Local.Add(typeof(InstrumentSupportInfo), false);
                int i = 1;
                metaType.Add(i++, "InstrumentVariantId");
                metaType.Add(i, "IsDefaultValue");
            }
        }
        internal static void PcPropertieAddSchema(string folderPath = @".\BinMdls\")
        {
            if (!LocalRuntimeTypeModel.Local.Contains(typeof(PcProperties)))
            {
                MetaType metaType = LocalRuntimeTypeModel.Local.Add(typeof(PcProperties), false);
                int i = 1;
                metaType.Add(i++, "EditableInSettings");
                metaType.Add(i++, "EditableLocal");
                metaType.Add(i++, "VisibleInSettings");
                metaType.Add(i, "VisibleLocal");
            }
        }
    }

    #endregion
}
