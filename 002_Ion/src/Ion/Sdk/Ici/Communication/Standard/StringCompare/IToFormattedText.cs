/*
 * Lets a type render itself as formatted text for a given mType, with an optional prependix.
 */
using Ion.Sdk.Common.Text.Extensions;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Text;

namespace Ion.Sdk.Ici.Communication.Standard.StringCompare
{
    internal interface IToFormattedText
    {
        string ToFormattedText(string mType, string prependix = null);
    }
}
