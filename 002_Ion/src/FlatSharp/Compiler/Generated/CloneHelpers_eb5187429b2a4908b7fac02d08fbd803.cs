/*
 * Provides Clone overloads for mucore.KeyValuesArray, KvaParameter and SubParameter, for lists of
 * KvaParameter and SubParameter, and for int and string. Each list overload passes the overload
 * for its element type to VectorCloneHelpers.Clone, which applies it to each item.
 */
namespace FlatSharp.Compiler.Generated
{
    using System.Buffers;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Used to deep clone.
    /// </summary>
    [CompilerGenerated]
    internal static class CloneHelpers_eb5187429b2a4908b7fac02d08fbd803
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static mucore.KeyValuesArray Clone(mucore.KeyValuesArray item)
        {
            // Null maps to null; a non-null item is copied by its type's constructor that takes an
            // instance of the same type.
            return item == null ? null : new mucore.KeyValuesArray(item);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IList<mucore.KvaParameter> Clone(IList<mucore.KvaParameter> item)
        {
            // Passing Clone as a method group picks the KvaParameter overload from the list's
            // element type.
            return VectorCloneHelpers.Clone(item, Clone);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static mucore.KvaParameter Clone(mucore.KvaParameter item)
        {
            return item == null ? null : new mucore.KvaParameter(item);
        }

        public static int Clone(int item)
        {
            // Value semantics make returning the argument a copy.
            return item;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IList<mucore.SubParameter> Clone(IList<mucore.SubParameter> item)
        {
            // Here Clone resolves to the SubParameter overload, matching the element type.
            return VectorCloneHelpers.Clone(item, Clone);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static mucore.SubParameter Clone(mucore.SubParameter item)
        {
            return item == null ? null : new mucore.SubParameter(item);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string Clone(string item)
        {
            // Since strings cannot be changed, sharing the reference is equivalent to copying.
            return item;
        }
    }
}
