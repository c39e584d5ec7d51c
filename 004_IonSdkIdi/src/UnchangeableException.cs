/*
 * Exception type whose optional message text is passed unchanged to Exception.
 */
using System;

namespace Ion.Sdk.Idi
{
    public class UnchangeableException : Exception
    {
        public UnchangeableException(string text = null) : base(text) { }
    }
}
