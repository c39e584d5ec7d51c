/*
 * Repository contract for binary serialization of IBaseModel items. Serializing takes a folder
 * path, which defaults to a relative path ending in a separator.
 */
using Ion.Sdk.Ddr.Models.Base;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

namespace Ion.Sdk.Ddr.Interfaces 
{
    public interface IBaseSerialializerRepository<T> where T: IBaseModel
    {
        void BinarySerialize(List<T> items, string folderPath = ".\\BinMdls\\");
        void BinaryDeserialize(List<T> items);
    }
}
