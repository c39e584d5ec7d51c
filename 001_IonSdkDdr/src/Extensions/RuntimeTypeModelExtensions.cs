/*
 * Tells whether a protobuf-net RuntimeTypeModel already holds a type by comparing the string form
 * of each registered entry with the type's full name, returning false when none match.
 */
namespace Ion.Sdk.Ddr.Extensions
{
    using System;
    using ProtoBuf.Meta;

    internal static class RuntimeTypeModelExtensions
    {
        public static bool Contains(this RuntimeTypeModel runtimeTypeModel, Type type)
        {
            foreach (object item in runtimeTypeModel.GetTypes())
            {
                if (item.ToString().Equals(type.FullName))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
