using System.Collections.Generic;

namespace Ion.Sdk.Ici.Data.CustomList
{
// ReSharper disable once InconsistentNaming
    internal class IciCustomList : List<IciCustomListParameter>
    {
    }
}
