/*
 * Declares the PvModule channel's private unique identifier constant, 470.
 */
using System;

namespace Ion.Sdk.Ici
{
    public static partial class Channel
    {
        public static partial class PvModule
        {
            private const Int32 PvModuleUniqueId = 470;
        }
    }
}
