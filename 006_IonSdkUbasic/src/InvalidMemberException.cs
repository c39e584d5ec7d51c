/*
 * Carries an optional member name alongside the message; Member stays null under the one-argument
 * constructor.
 */
using System;

namespace Ion.Sdk.Ubasic
{
  internal class InvalidMemberException : InvalidOperationException
  {
    public string Member { get; }

    public InvalidMemberException(string a) : base(a)
    {
      //nothing to do.
    }

    public InvalidMemberException(string a, string b):this(a)
    {
      this.Member = b;
    }
  }
}
