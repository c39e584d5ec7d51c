/*
 * Declares the internal debugger contract: Info for text messages, and Emmit overloads for a
 * directory, a file or a list of IppFileInfo entries, each tagged with a scope.
 */
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Communication.Ipp;
using System.Collections.Generic;

namespace Ion.Sdk.Ici
{
    public static partial class Channel
    {
        internal interface IDebugger
        {
            void Info(string message);
            void Emmit(System.IO.DirectoryInfo directory, string scope);
            void Emmit(System.IO.FileInfo file, string scope);
            void Emmit(List<IppFileInfo> files, string scope);
        }
    }
}
