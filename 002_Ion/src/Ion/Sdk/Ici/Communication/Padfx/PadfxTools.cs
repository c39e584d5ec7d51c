/*
 * Forwards Padfx file copies unchanged to CommunicationTools.CopyFile, passing through the cancel
 * check and progress callback and returning its result.
 */
using System;
using System.Security.Cryptography;

using Ion.Sdk.Logging;

namespace Ion.Sdk.Ici.Communication.Padfx
{
    static class PadfxTools
    {
        public static bool CopyFile(System.IO.Stream inputStream, long inputLength, System.IO.Stream outputStream, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod)
        {
            return CommunicationTools.CopyFile(inputStream, inputLength, outputStream, shouldCancelMethod, reportProgressMethod);
        }
    }
}
