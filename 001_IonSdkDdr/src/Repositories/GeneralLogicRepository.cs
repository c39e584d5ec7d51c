/*
 * Base for repositories that store a List<T> of one model type as a protobuf-net binary file using
 * LocalRuntimeTypeModel.Local; subclasses supply only the file name and the member layout. The
 * layout from FillMetaType is registered on the shared model by whichever of AddSchema or
 * GetProtoFileForModel runs first. Later calls find T already registered and skip FillMetaType.
 */
using System.Collections.Generic;
using System.IO;
using Ion.Sdk.Ddr.Extensions;
using Ion.Sdk.Ddr.Interfaces;
using Ion.Sdk.Ddr.Models.Base;
using ProtoBuf;
using ProtoBuf.Meta;

namespace Ion.Sdk.Ddr.Repositories
{
    /// <summary>
    /// type binary file Serialization, write to file and deSerialization  data from file
    /// </summary>
    ///       <typeparam name="T"></typeparam>
    public abstract class GeneralLogicRepository<T> : IBaseSerialializerRepository<T>
        where T : BaseModel
    {
        protected abstract string Filename { get; }

        /// <summary>
        /// Must assign field numbers to T's members on the given MetaType, as CommonAddSchema does;
        /// this class calls it only while T is unregistered.
        /// </summary>
        protected abstract void FillMetaType(MetaType metaType);

        /// <summary>
        /// Parameters the address binary serialize.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        /// <param name="items"></param>
        public void BinarySerialize(List<T> items
            , string folderPath = @".\BinMdls\")
        {
            string tmpFile = Path.Combine(folderPath, Filename);
            // An existing file is replaced, not appended to. The folder must already exist,
            // because FileStream does not create it.
            if (File.Exists(tmpFile))
                File.Delete(tmpFile);
            using (FileStream stream = new FileStream(tmpFile, FileMode.Create, FileAccess.Write))
            {
                LocalRuntimeTypeModel.Local.Serialize(stream, items);
                stream.Flush();
            }
        }

        /// <summary>
        /// Parameters the address binary deserialize.
        /// </summary>
        /// <returns></returns>
        public void BinaryDeserialize(List<T> items)
        {
            // Reads through DataCache.Instance.BinaryStore by the same Filename, not from a folder
            // path.
            using (Stream stream = DataCache.Instance.BinaryStore.Read(Filename))
            {
                List<T> infos = LocalRuntimeTypeModel.Local.Deserialize<List<T>>(stream, new List<T>(), typeof(List<T>));
                // Appends to the caller's list, so entries already in items are kept.
                items.AddRange(infos);
            }
        }

        public string GetProtoFileForModel()
        {
            if (!LocalRuntimeTypeModel.Local.Contains(typeof(T)))
            {
                MetaType metaType = LocalRuntimeTypeModel.Local.Add(typeof(T), false);
                FillMetaType(metaType);
            }
            return LocalRuntimeTypeModel.Local.GetSchema(typeof(T));
        }

        internal void AddSchema()
        {
            if (!LocalRuntimeTypeModel.Local.Contains(typeof(T)))
            {
                MetaType metaType = LocalRuntimeTypeModel.Local.Add(typeof(T), false);
                FillMetaType(metaType);
            }
        }
    }
}
