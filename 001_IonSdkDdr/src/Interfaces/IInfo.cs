/*
 * Two contracts for loading a model through SetModel. IInfo limits the model to IBaseModel, while
 * IInfoProp accepts any type.
 */
using Ion.Sdk.Ddr.Models.Base;

namespace Ion.Sdk.Ddr.Interfaces
{
    public interface IInfoProp<T>
    {
        void SetModel(T model);
    }
    public interface IInfo<T> where T:IBaseModel
    {
        void SetModel(T model);
    }
}
