// Instrument stand-in: the textual commands (one line each, "NAME" or "NAME PARAMS"), answered with lines that end
// with a terminator line. Every instrument answers I (its info lines) and ? (presence); the older families' textual
// mode adds its commands here.
using System.Collections.Generic;
using System.Text;

namespace InstrumentStandIn;

internal sealed class TextCommands
{
    private readonly Instrument instrument;

    public TextCommands(Instrument instrument)
    {
        this.instrument = instrument;
    }

    // The host sends I in code page 1250; the stand-in answers in the same code page.
    public static Encoding Encoding => Encoding.GetEncoding(1250);

    public List<string> Handle(string request)
    {
        var space = request.IndexOf(' ');
        var name = space < 0 ? request : request.Substring(0, space);
        var replies = new List<string>();
        switch (name)
        {
            case "I":
                replies.AddRange(instrument.InfoLines());
                break;
            case "?":
                break;
            default:
                replies.Add(Replies.TextEndError);
                return replies;
        }
        replies.Add(Replies.TextEndOk);
        return replies;
    }
}
