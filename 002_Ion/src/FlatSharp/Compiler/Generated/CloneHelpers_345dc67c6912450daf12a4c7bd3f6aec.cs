/*
 * Provides one Clone overload for each of mucore.DataFromFile, Parameter and ParameterValue, for
 * lists of the latter two, and for int and string. List overloads hand work to
 * VectorCloneHelpers.Clone with an element overload as the per-item callback.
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
    internal static class CloneHelpers_345dc67c6912450daf12a4c7bd3f6aec
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static mucore.DataFromFile Clone(mucore.DataFromFile item)
        {
            // A null input gives null; otherwise the type's constructor that takes an instance of
            // the same type makes the copy.
            return item == null ? null : new mucore.DataFromFile(item);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IList<mucore.Parameter> Clone(IList<mucore.Parameter> item)
        {
            // The method group Clone resolves to the Parameter overload because the element type
            // is Parameter.
            return VectorCloneHelpers.Clone(item, Clone);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static mucore.Parameter Clone(mucore.Parameter item)
        {
            return item == null ? null : new mucore.Parameter(item);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int Clone(int item)
        {
            // An int is a value type, so returning it already hands back a copy.
            return item;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IList<mucore.ParameterValue> Clone(IList<mucore.ParameterValue> item)
        {
            return VectorCloneHelpers.Clone(item, Clone);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static mucore.ParameterValue Clone(mucore.ParameterValue item)
        {
            return item == null ? null : new mucore.ParameterValue(item);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string Clone(string item)
        {
            // Strings are immutable in .NET, so returning the same reference works as a copy.
            return item;
        }
    }
}
