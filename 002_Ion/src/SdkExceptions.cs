/*
 * Three parameterless exception types, each taking its fixed message from ResourceTextDecoder, so
 * code throwing them supplies no text.
 */
using System;

internal class SdkLookupException : Exception
{
    public SdkLookupException() : base(ResourceTextDecoder.DecodeText("!অ", 59962))
    {
    }
}

internal class SdkStateException : Exception
{
    public SdkStateException() : base(ResourceTextDecoder.DecodeText("!ক", 62804))
    {
    }
}

internal class SdkFailureException : Exception
{
    internal SdkFailureException() : base(ResourceTextDecoder.DecodeText("!ঐ", 61742))
    {
    }
}
