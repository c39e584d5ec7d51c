/*
 * A command that, beyond what the base Command takes, stores a text encoding, an optional
 * predicate over a reply's lines and an enabled flag, all set once at construction; Filter and
 * IsEnabled expose the last two read-only.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ion.Sdk.Ici.Communication;

internal class FilteredCommand : Command
{
    /// <summary>
    /// The text a reply holds when the instrument accepted the command.
    /// </summary>
    public const string OkString = "OK";

    private Encoding encoding = Encoding.UTF8;

    /// <summary>
    /// Null unless a predicate was passed, since both constructors default the filter argument to
    /// null.
    /// </summary>
    public Func<IEnumerable<string>, bool> Filter
    {
        get => this.filter;
    }

    public bool IsEnabled
    {
        get => this.isEnabled;
    }

    private bool isEnabled = true;

    private Func<IEnumerable<string>, bool> filter;

    /// <summary>
    /// Keeps the encoding exactly as passed, null included, whereas the other constructor always
    /// uses UTF-8.
    /// </summary>
    public FilteredCommand(string command, Encoding encoding, string parameter = null, Func<IEnumerable<string>, bool> filter = null, bool isEnabled = true) : base(command, parameter)
    {
        this.encoding = encoding;
        this.filter = filter;
        this.isEnabled = isEnabled;
    }

    public FilteredCommand(string command, string parameter = null, Func<IEnumerable<string>, bool> filter = null, bool isEnabled = true) : base(command, parameter)
    {
        this.encoding = Encoding.UTF8;
        this.filter = filter;
        this.isEnabled = isEnabled;
    }
}
